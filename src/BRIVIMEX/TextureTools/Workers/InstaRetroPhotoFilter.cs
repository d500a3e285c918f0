/*
 * Applies a fixed retro color grade to a texture, one row per Update call. Begin copies the pixels
 * into a Float4Color array. Each Update blends every pixel of the next row with its luminance,
 * screen-like for bright pixels and multiply-like for dark ones, then tints the result through
 * fixed color layers that also lift shadows. Alpha is left as it was. Update returns true after
 * the last row, and End writes the array to the output texture.
 */
using UnityEngine;

namespace BRIVIMEX.TextureTools.Workers {
    /// <summary>
    /// Class InstaRetroPhotoFilter.
    /// </summary>
    public class InstaRetroPhotoFilter : TextureWorker {
        private int x;
        private int y;
        private Float4Color[] workColors;
        private int twidth;
        private int theight;

        /// <summary>
        /// fc0 holds the luminance weights 0.3, 0.59 and 0.11, with W = 1 used in every 1 - x step.
        /// fc1.W of 0.5 sets the bright/dark cutoff, and fc1.XYZ, fc2.XYZ and fc3.XYZ are
        /// per-channel tint factors.
        /// </summary>
        private Float4Color fc0 = new Float4Color(0.3f, 0.59f, 0.11f, 1.0f);
        private Float4Color fc1 = new Float4Color(0.57900780f, 0.55824655f, 0.37600908f, 0.5f);
        private Float4Color fc2 = new Float4Color(0.8180392f, 0.9207843f, 0.8596078f, 0f);
        private Float4Color fc3 = new Float4Color(0.9940485f, 0.9517264f, 0.8459212f, 0f);

        private Float3Color ft2 = Float3Color.Clear;
        private Float3Color ft3 = Float3Color.Clear;
        private Float3Color ft4 = Float3Color.Clear;
        private Float3Color ft5 = Float3Color.Clear;
        private Float3Color ft1 = Float3Color.Clear;
        private Float3Color ft0 = Float3Color.Clear;

        private Float3Color F3One = new Float3Color(1.0f, 1.0f, 1.0f);

        /// <summary>
        /// Initializes a new instance of the <see cref="BRIVIMEX.TextureTools.Workers.InstaRetroPhotoFilter" /> class.
        /// </summary>
        public InstaRetroPhotoFilter() : base() {

        }

        /// <summary>
        /// Prepeares worker for operation.
        /// </summary>
        /// <param name="target">Target.</param>
        /// <param name="info">Info.</param>
        public override void Begin(Texture2D target, TextureInfo info) {
            tinfo = info;
            output = new Texture2D(target.width, target.height, info.ForceARGB ? TextureFormat.ARGB32 : target.format, target.mipmapCount > 1);

            progress = 0;
            // The row cursor starts at -1 because Update pre-increments it.
            y = -1;
            workColors = ColorConverter.ColorArrayToFloat4ColorArray(target.GetPixels());
            twidth = target.width;
            theight = target.height;
        }

        /// <summary>
        /// Updates worker for operation.
        /// </summary>
        /// <returns><c>true</c>, if update was finished, <c>false</c> otherwise.</returns>
        public override bool Update() {
            Float4Color workColor;

            // Only the current row is processed. Once y passes the last row, every call returns
            // true.
            if (++y < theight) {
                x = -1;
                while (++x < twidth) {

                    workColor = workColors[x + y * twidth];
                    
                    ft0 = workColor.XYZ;
                    // ft2.X is the luminance. Per channel c, ft3 becomes 1 - 2(1 - lum)(1 - c) and
                    // ft4 becomes 2 * lum * c.
                    ft2.X = Float3Color.Dot(ft0, fc0.XYZ);
                    ft3 = fc0.WWW - ft2.XXX;
                    ft4 = fc0.WWW - ft0;

                    ft3 *= ft4;
                    ft3 += ft3;
                    ft3 = fc0.WWW - ft3;

                    ft4 = ft2.XXX * ft0;
                    ft4 += ft4;

                    // The two masks are complementary. A pixel whose RGB length is at least that
                    // of (0.5, 0.5, 0.5), about 0.866, takes ft3; any shorter one takes ft4.
                    ft1 = (ft0.Length() >= fc1.WWW.Length()) ? F3One : Float3Color.Clear;
                    ft5 = (ft0.Length() < fc1.WWW.Length()) ? F3One : Float3Color.Clear;

                    ft1 *= ft3;
                    ft5 *= ft4;
                    ft1 += ft5;
                    ft1 *= fc1.XYZ;

                    // These six steps reduce to 1 - fc2 * fc3 * (1 - ft1) per channel. For black,
                    // ft4 is 0, so ft1 is 0 and red ends at 1 - 0.818 * 0.994, about 0.187.
                    ft1 = fc0.WWW - ft1; //(1.0f - ft1)
                    ft1 = fc2.XYZ * ft1;
                    ft1 = fc0.WWW - ft1;

                    ft1 = fc0.WWW - ft1;
                    ft1 = fc3.XYZ * ft1;
                    ft1 = fc0.WWW - ft1;

                    workColor.R = ft1.X;
                    workColor.G = ft1.Y;
                    workColor.B = ft1.Z;

                    workColors[x + y * twidth] = workColor;
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Ends worker and applies changes.
        /// </summary>
        /// <returns>The end.</returns>
        public override Texture2D End() {
            output.SetPixels(ColorConverter.Float4ColorArrayToColorArray(workColors));
            output.Apply();
            return base.End();
        }

    }
}
