using System;
using UnityEngine;

namespace BRIVIMEX.TextureTools.Workers {
    public class NoisePhotoFilter : TextureWorker {
        private int x;
        private int nx;
        private int y;
        private int ny;
        private Float4Color[] workColors;
        private Float4Color[] workColors2; // For noise we need a temp backup of the original.

        private Float4Color fc0 = new Float4Color(0f, 0f, 0f, 0f);
        private Float4Color fc1 = new Float4Color(0f, 0f, 0f, 0f);

        private Float4Color ft1 = Float4Color.Clear;
        private Float4Color ft0 = Float4Color.Clear;


        /// <summary>
        /// Initializes a new instance of the <see cref="BRIVIMEX.TextureTools.Workers.NoisePhotoFilter" /> class.
        /// </summary>
        public NoisePhotoFilter() : base() {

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
            y = -1;
            // Results go to a separate array so noise lookups always read the unmodified source.
            workColors = new Float4Color[target.width * target.height];
            workColors2 = ColorConverter.ColorArrayToFloat4ColorArray(target.GetPixels());

            // CONSTANTS:

            // Offsets. NX and NY
            fc0.X = 0.001f + UnityEngine.Random.value * (target.width);
            fc0.Y = 0.001f + UnityEngine.Random.value * (target.height);
            // Ratio.
            fc0.Z = 0.001f + UnityEngine.Random.value * (1.0f/target.width);
            fc0.W = 0.001f + UnityEngine.Random.value * (1.0f/target.height);
            // Intensity 
            fc1.X = 0.333f;
            fc1.Y = 1.0f;
        }

        /// <summary>
        /// Updates worker for operation.
        /// </summary>
        /// <returns><c>true</c>, if update was finished, <c>false</c> otherwise.</returns>
        public override bool Update() {
            Float4Color workColor;

            if (++y < output.height) {
                x = -1; 
                while (++x < output.width) {
                    workColor = workColors2[x + y * output.width];

                    ft0.X = ((float)x / (float)output.width); //Normalized
                    ft0.Y = ((float)y / (float)output.height); //Normalized
                    ft0.ZW = ft0.XY - fc0.XY; // XY-NXNY
                    ft0.XY = ft0.XY / fc0.ZW; // (XY-NXNY)/(B)

                    //(float(x*x + y*y) - floor(float(x * x + y * y)))
                    ft1.X = ft0.X * ft0.X; // x * x
                    ft1.Y = ft0.Y * ft0.Y; // y * y
                    ft1.X = ft1.X + ft1.Y; // x2 + y2
                    // Only the fractional part of x²+y² is kept.
                    ft1.X = ft1.X - (float)Math.Floor(ft1.X);

                    //cos(x)/(y*y) * sin(z) * y*y/z*z
                    ft0.X = (float)Math.Cos(ft0.X);
                    // ft0.Y is set here but overwritten before use below.
                    ft0.Y = 1/ft1.Y;
                    ft0.X *= ft1.Y;

                    ft0.Y = (float)Math.Sin(ft0.Z);
                    ft0.Z = ft1.X != 0f ? ft1.Y/ft1.X : 0f;
                    ft0.Y *= ft0.Z;

                    // Combine: (cos()/(y*y) * sin() * y*y/z*z)*B + NXNY
                    ft0.XY = ft0.XY * fc0.ZW;
                    ft0.XY = ft0.XY + fc0.XY; // (cos()/(y*y) * sin() * y*y/z*z)*B + NXNY

                    // Convert back to Int32:
                    nx = (int)(ft0.X * output.width);
                    nx %= output.width;
                    while (nx < 0) nx += output.width;
                    ny = (int)(ft0.Y * output.height);
                    ny %= output.height;
                    while (ny < 0) ny += output.height;


                    // Logs twice per pixel, which slows large textures heavily.
                    Debug.Log("NX " + nx);
                    Debug.Log("NY" + ny);
                    ft0.XYZ = workColors2[nx + ny * output.width].XYZ;
                    ft0.XYZ = ft0.XYZ * fc1.XXX;

                    ft1 = workColors2[x + y * output.width];
                    // Squares each channel by its green channel, a per-pixel darkening term.
                    ft1.XYZ = ft1.XYZ * ft1.YYY;

                    // The sampled channels are rotated (B, R, G) before being added, which shifts
                    // the noise colour.
                    ft0.XYZ = new Float3Color(ft0.Z, ft0.X, ft0.Y) + ft1.XYZ;
                    ft0.XYZ = ft0.XYZ * ft1.XYZ;

                    // FINAL RESULT
                    workColor.R = ft0.X;
                    workColor.G = ft0.Y;
                    workColor.B = ft0.Z;

                    workColors[x + y * output.width] = workColor;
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
            // Drops the source copy only after the results have been written to output.
            workColors2 = null; // free up memory.
            output.Apply();
            return base.End();
        }

    }
}
