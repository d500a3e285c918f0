// Engine stand-in (UnityEngine.Texture2D): keeps a real pixel array; draws nothing.
namespace UnityEngine
{
	public enum TextureFormat
	{
		RGBA32 = 4,
		ARGB32 = 5
	}

	public class Texture2D : Texture
	{
		Color[] pixels;
		int w, h;

		public override int width { get { return w; } set { } }
		public override int height { get { return h; } set { } }
		public TextureFormat format { get; private set; }
		public int mipmapCount { get; private set; }

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			w = width;
			h = height;
			this.format = format;
			// This gives two levels for any size, unlike Unity, which counts levels down to 1x1,
			// so a 256-pixel texture has nine.
			mipmapCount = mipmap ? 2 : 1;
			pixels = new Color[width * height];
		}

		public Color[] GetPixels() { return (Color[])pixels.Clone(); }

		public void SetPixels(Color[] colors) { pixels = (Color[])colors.Clone(); }

		public void Apply() { }

		internal override Object Duplicate()
		{
			Texture2D copy = (Texture2D)base.Duplicate();
			copy.pixels = (Color[])pixels.Clone();
			return copy;
		}
	}
}
