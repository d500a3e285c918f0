/*
 * Applies a warm color grade one row per Update, like the sepia worker: each pixel is lifted
 * toward white, given contrast around mid-grey, capped at 1, passed through green and blue curves
 * and tinted, with alpha left as it was.
 */
using UnityEngine;
using System;

namespace BRIVIMEX.TextureTools.Workers {
	public class Warm70PhotoFilter : TextureWorker {

		/// <summary>
		/// X is the lift amount, Y the contrast factor, Z the mid-grey pivot and W the white cap.
		/// </summary>
		private Float4Color fc0 = new Float4Color(0.2362f, (float)Math.Tan(1.03272004505130482), 0.5f, 1f);
		private Float4Color fc1 = new Float4Color(0.87f, 33f/255f, 0.439f, 143f/255f);
		private Float4Color fc2 = new Float4Color(250f/255f, 220f/255f, 175f/255f, 0f);

		private Float3Color ft1 = Float3Color.Clear;
		private Float3Color ft0 = Float3Color.Clear;
		private int x;
		private int y;

		private Float4Color[] workColors;
		private int twidth;
		private int theight;

		public override void Begin(Texture2D target, TextureInfo info) {
			tinfo = info;

			output = new Texture2D(
				target.width, target.height,
				(!info.ForceARGB) ? target.format : TextureFormat.ARGB32,
				(target.mipmapCount > 1));

			progress = 0f;
			y = -1;
			workColors = ColorConverter.ColorArrayToFloat4ColorArray(
				target.GetPixels()); 
			twidth = target.width;
			theight = target.height;
		}

		public override bool Update() {
			if((++y) < theight) {
				x = -1;
				while((++x) < twidth) {
					Float4Color tcol = workColors[x+y*twidth];

					ft0 = tcol.XYZ;
					// Lift: c + 0.2362·(1 − c), so 0 becomes 0.2362 while 1 stays 1.
					ft1 = fc0.WWW - ft0;
					ft1 *= fc0.XXX;

					ft0 += ft1;
					ft0 -= fc0.ZZZ;
					ft0 *= fc0.YYY;
					ft0 += fc0.ZZZ;

					// Only the top is clamped, so values below 0 pass through.
					ft0 = Float3Color.Min(ft0, fc0.WWW);

					// A channel at 1 maps to about 1 for both G (0.87 + 33/255) and B (0.439 +
					// 143/255), so these curves mostly raise darker values.
					ft0.Y *= fc1.X;
					ft0.Y += fc1.Y;

					ft0.Z *= fc1.Z;
					ft0.Z += fc1.W;

					ft0 *= fc2.XYZ;


					tcol.R = ft0.X;
					tcol.G = ft0.Y;
					tcol.B = ft0.Z;

					workColors[x+y*twidth] = tcol;
				}

				return false;
			} else {
				return true;
			}
		}

		public override Texture2D End() {
			output.SetPixels(
				ColorConverter.Float4ColorArrayToColorArray(workColors));

			output.Apply();
			return base.End();
		}
	}
}
