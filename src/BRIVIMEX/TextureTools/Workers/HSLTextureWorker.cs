/*
 * Shifts hue and changes saturation and lightness of a texture, one column per Update call. Begin
 * copies the pixels into a working array and turns the TextureInfo hue, saturation and lightness
 * into offsets. Each Update converts every pixel of the next column from RGB to HSL, adds the
 * offsets, clamps, and converts back to RGB in place. Update returns true after the last column,
 * and End writes the array to the output texture. The double fields are per-pixel scratch shared
 * between these steps.
 */
using System;
using UnityEngine;

namespace BRIVIMEX.TextureTools.Workers {

    /// <summary>
    /// Class HSLTextureWorker, adjusts hue, saturation and lightness of a texture step by step.
    /// </summary>
    public class HSLTextureWorker : TextureWorker {
        protected UIntARGBColor[] workPixels;
        protected UIntARGBColor workColor;
        protected int workWidth;
        protected int workHeight;
        protected int workX;
        protected int workY;
        protected Double4Color workColor2 = Double4Color.Clear;
        private double h;
        private double s;
        private double l;
        private double h1;
        private double min;
        private double max;
        private double q;
        private double p;
        private double v1;
        private double v2;
        private double v3;
        private double sat;
        private double lum;
        private double hue;
        const double c1o60 = 1.0 / 60.0;
        const double c1o255 = 1.0 / 255.0;
        const double c1o360 = 1.0 / 360.0;

        /// <summary>
        /// Initializes a new instance of the <see cref="BRIVIMEX.TextureTools.Workers.HSLTextureWorker" /> class.
        /// </summary>
        public HSLTextureWorker() : base() {

        }

        /// <summary>
        /// Prepeares worker for operation.
        /// </summary>
        /// <param name="target">Target.</param>
        /// <param name="info">Info.</param>
        public override void Begin(Texture2D target, TextureInfo info) {
            tinfo = info;
            output = new Texture2D(target.width, target.height, info.ForceARGB ? TextureFormat.ARGB32 : target.format, target.mipmapCount > 1);

            workPixels = ColorConverter.ColorArrayToUIntARGBColorArray(target.GetPixels());
            workWidth = target.width;
            workHeight = target.height;

            // Saturation is clamped to -100..100 and mapped to an offset of -1..1; lightness maps
            // to -0.5..0.5. For example, TargetSaturation 150 gives 1.0 and TargetLightness 50
            // gives 0.25.
            sat = (1.0d * Math.Max(Math.Min((double)info.TargetSaturation, 100d), -100d) / 100d);
            lum = (0.5d * Math.Max(Math.Min((double)info.TargetLightness, 100d), -100d) / 100d);
            // The loops that follow wrap the hue into 0..360, so -30 becomes 330 and 720 becomes
            // 0.
            hue = info.TargetHue;

            while (hue < 0) hue += 360;
            while (hue >= 360) hue -= 360;

            workX = -1;
            workY = 0;
        }

        /// <summary>
        /// Updates worker for operation.
        /// </summary>
        /// <returns><c>true</c>, if update was finished, <c>false</c> otherwise.</returns>
        public override bool Update() {

            // Pre-incrementing from -1 makes the first call handle column 0. Calls after the last
            // column keep returning true.
            if(++workX >= workWidth) {
                return true;
            }

            for (workY = 0; workY < workHeight; ++workY) {
                workColor = workPixels[workX + workY * workWidth];

                workColor2 = ColorConverter.UIntARGBColorToDouble4Color(workColor);

                // Hue follows the sector of the largest channel: red gives 0..60 or 300..360,
                // green 60..180 and blue 180..300. A gray pixel, whose max equals its min, gets
                // hue 0.
                max = Math.Max(workColor2.R, Math.Max(workColor2.G, workColor2.B));
                min = Math.Min(workColor2.R, Math.Min(workColor2.G, workColor2.B));

                if (max == min) {
                    h = 0;
                }
                else if (max == workColor2.R && workColor2.G >= workColor2.B) {
                    h = 60d * (workColor2.G - workColor2.B) / (max - min);
                }
                else if (max == workColor2.R && workColor2.G < workColor2.B) {
                    h = 60d * (workColor2.G - workColor2.B) / (max - min) + 360d;
                }
                else if (max == workColor2.G) {
                    h = 60d * (workColor2.B - workColor2.R) / (max - min) + 120d;
                }
                else if (max == workColor2.B) {
                    h = 60d * (workColor2.R - workColor2.G) / (max - min) + 240d;
                }

                // Lightness is the midpoint of max and min. Saturation uses the lower or upper
                // formula depending on which side of 0.5 the lightness falls, and is 0 for gray or
                // black pixels.
                l = (max + min) / 2d;

                if (l == 0 || max == min) {
                    s = 0;
                }
                else if (0 < l && l <= 0.5) {
                    s = (max - min) / (max + min);
                }
                else if (l > 0.5) {
                    s = (max - min) / (2d - (max + min));
                }

                // Adds the hue shift and wraps the result back into 0..360, so 300 + 90 = 390
                // becomes 30.
                h += hue;

                while (h < 0) h += 360;
                while (h >= 360) h -= 360;

                // Offsets are added and the results clamped to 0..1. Saturation +100 drives any
                // colored pixel to full saturation, and lightness +100 (offset 0.5) lifts mid gray
                // 0.5 to 1.
                s = Math.Max(0, s + sat);
                s = Math.Min(1, s);
                l = Math.Max(0, l + lum);
                l = Math.Min(1, l);

                // Zero saturation means gray, so all three channels take the lightness.
                if (s == 0) {
                    workColor2.R = l;
                    workColor2.G = l;
                    workColor2.B = l;
                }
                else {
                    // HSL to RGB: q and p bound the channel range, and each channel samples the
                    // hue at h + 1/3 for red, h for green and h - 1/3 for blue, wrapped into 0..1.
                    // Example: pure red shifted by 120 gives h1 = 1/3, l = 0.5 and s = 1, so q = 1
                    // and p = 0. The piecewise tests then return 0, 1 and 0, which is green.
                    q = (l < 0.5) ? (l * (1 + s)) : (l + s - (l * s));
                    p = (2 * l) - q;
                    h1 = h / 360d;

                    v1 = h1 + (1.0d / 3.0d);
                    v2 = h1;
                    v3 = h1 - (1.0d / 3.0d);

                    if (v1 < 0) v1 += 1;
                    if (v1 > 1) v1 -= 1;
                    // Piecewise ramp: it rises from p to q over the first sixth, stays at q up to
                    // one half, falls back to p by two thirds, and stays at p after that.
                    if ((v1 * 6d) < 1)
                        v1 = p + ((q - p) * 6 * v1);
                    else if ((v1 * 2d) < 1)
                        v1 = q;
                    else if ((v1 * 3d) < 2)
                        v1 = p + ((q - p) * ((2.0d / 3.0d) - v1) * 6d);
                    else
                        v1 = p;

                    if (v3 < 0) v3 += 1;
                    if (v3 > 1) v3 -= 1;
                    if ((v3 * 6d) < 1)
                        v3 = p + ((q - p) * 6 * v3);
                    else if ((v3 * 2d) < 1)
                        v3 = q;
                    else if ((v3 * 3d) < 2)
                        v3 = p + ((q - p) * ((2.0d / 3.0d) - v3) * 6d);
                    else
                        v3 = p;

                    if (v2 < 0) v2 += 1;
                    if (v2 > 1) v2 -= 1;
                    if ((v2 * 6d) < 1)
                        v2 = p + ((q - p) * 6 * v2);
                    else if ((v2 * 2d) < 1)
                        v2 = q;
                    else if ((v2 * 3d) < 2)
                        v2 = p + ((q - p) * ((2.0d / 3.0d) - v2) * 6d);
                    else
                        v2 = p;

                    workColor2.R = v1;
                    workColor2.G = v2;
                    workColor2.B = v3;
                }


                // Written back in place. Each pixel is visited exactly once per pass over the
                // columns.
                workPixels[workX + workY * workWidth] = ColorConverter.Double4ColorToUIntARGBColor(workColor2);
            }

            return false;
        }

        /// <summary>
        /// Ends worker and applies changes.
        /// </summary>
        /// <returns>The end.</returns>
        public override Texture2D End() {
            output.SetPixels(ColorConverter.UIntARGBColorArrayToColorArray(workPixels));
            output.Apply();
            return base.End();
        }
    }
}
