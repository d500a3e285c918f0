/*
 * Tones a texture sepia in steps: Begin copies its pixels into a float buffer, each Update
 * recolors one row and returns true once no rows remain, and End writes the buffer into the output
 * texture.
 */
using UnityEngine;

namespace BRIVIMEX.TextureTools.Workers {
	public class SepiaPhotoFilter : TextureWorker {

		/// <summary>
		/// Luma weights that sum to 1, so a grey pixel keeps its level as the intensity.
		/// </summary>
		private Float4Color sepiaIntensity = 
			new Float4Color(0.299f, 0.587f, 0.114f, 0f);
		private Float4Color sepiaConvert = 
			new Float4Color(0.191f, -0.054f, -0.221f, 0f);
		private int x;
		private int y;
		private float intensity;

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
			// Starts at -1 because Update pre-increments, so the first call handles row 0.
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
					Float4Color tcolor = workColors[x+y*twidth];

					Float4Color.Dot(ref tcolor, ref sepiaIntensity, out intensity);

					// Example: intensity 0.5 gives R 0.691, G 0.446, B 0.279, and alpha is then
					// restored from the source pixel.
					workColors[x+y*twidth] = Float4Color.Add(ref sepiaConvert, ref intensity);
					workColors[x+y*twidth].A = tcolor.A;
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
