/*
 * Turns a texture gray one column per Update call. Begin copies the source pixels into a working
 * array, reads channel weights from the thresholds and resets the column cursor. Each Update
 * weights the red, green and blue of every pixel in the next column, averages them into one gray
 * level and leaves alpha alone. Once the cursor passes the last column, Update returns true, and
 * End writes the array into the output texture. Begin must run first, because Update and End use
 * the state it sets up.
 */
using System;
using UnityEngine;

namespace BRIVIMEX.TextureTools.Workers {

    /// <summary>
    /// Class GrayscaleTextureWorker, converts a texture to grayscale step by step.
    /// </summary>
    public class GrayscaleTextureWorker : TextureWorker {
        /// <summary>
        /// Per-channel weights taken from ThresholdAYUV. A weight of 127 leaves a channel unchanged
        /// and 254 doubles it.
        /// </summary>
        protected UIntARGBColor cWeights;
        protected UIntARGBColor[] workPixels;
        protected int workWidth;
        protected int workHeight;
        protected int workX;
        protected int workY;
        protected UIntARGBColor workColor;
        protected uint workA;
        protected uint workR;
        protected uint workG;
        protected uint workB;
        protected uint workGray;

        /// <summary>
        /// Initializes a new instance of the <see cref="BRIVIMEX.TextureTools.Workers.GrayscaleTextureWorker" /> class.
        /// </summary>
        public GrayscaleTextureWorker() : base() {

        }

        /// <summary>
        /// Prepeares worker for operation.
        /// </summary>
        /// <param name="target">Target.</param>
        /// <param name="info">Info.</param>
        public override void Begin(Texture2D target, TextureInfo info) {
            tinfo = info;
            output = new Texture2D(target.width, target.height, info.ForceARGB ? TextureFormat.ARGB32 : target.format, target.mipmapCount > 1);

            cWeights = new UIntARGBColor();
            cWeights.A = info.ThresholdAYUV[0];
            cWeights.R = info.ThresholdAYUV[1];
            cWeights.G = info.ThresholdAYUV[2];
            cWeights.B = info.ThresholdAYUV[3];

            // A zero packed value is replaced by a fixed default weight set.
            if (cWeights.Value == 0) {
                cWeights.Value = 4286545791;
            }

            workPixels = ColorConverter.ColorArrayToUIntARGBColorArray(target.GetPixels());
            workWidth = target.width;
            workHeight = target.height;

            // Starts at -1 because Update increments before use, so the first call works on column
            // 0.
            workX = -1;
            workY = 0;
        }

        /// <summary>
        /// Updates worker for operation.
        /// </summary>
        /// <returns><c>true</c>, if update was finished, <c>false</c> otherwise.</returns>
        public override bool Update() {

            // Each call advances one column. Once all columns are done, every later call returns
            // true without touching pixels.
            if (++workX >= workWidth) {
                return true;
            }

            for (workY = 0; workY < workHeight; ++workY) {
                workColor = workPixels[workX + workY * workWidth];

                workA = workColor.A;
                workR = (uint)(workColor.R * ((float)cWeights.R / 127f));
                workG = (uint)(workColor.G * ((float)cWeights.G / 127f));
                workB = (uint)(workColor.B * ((float)cWeights.B / 127f));

                // Averages the weighted channels and clamps to 0..255. With all weights at 127, R
                // 200, G 100 and B 30 give 330 / 3 = 110 for all three channels; doubled weights
                // on a bright pixel can exceed 255 and get clamped.
                workGray = (uint)Math.Max(Math.Min((workR + workG + workB) / 3d, 255d), 0d);

                workColor.R = workGray;
                workColor.G = workGray;
                workColor.B = workGray;

                workPixels[workX + workY * workWidth] = workColor;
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
