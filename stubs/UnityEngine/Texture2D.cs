// Engine stand-in (UnityEngine.Texture2D): keeps a real pixel array; draws nothing.
namespace UnityEngine
{
	public enum TextureFormat
	{
		Alpha8 = 1,
		RGB24 = 3,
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
			mipmapCount = mipmap ? 2 : 1;
			pixels = new Color[width * height];
		}

		public Color[] GetPixels() { return (Color[])pixels.Clone(); }

		public void SetPixels(Color[] colors) { pixels = (Color[])colors.Clone(); }

		public Color GetPixel(int x, int y) { return pixels[x + y * w]; }

		public void SetPixel(int x, int y, Color color) { pixels[x + y * w] = color; }

		public void Apply() { }

		public void Apply(bool updateMipmaps) { }

		public bool Resize(int width, int height)
		{
			w = width;
			h = height;
			pixels = new Color[width * height];
			return true;
		}

		public bool LoadImage(byte[] data) { return data != null && data.Length > 0; }

		internal override Object Duplicate()
		{
			Texture2D copy = (Texture2D)base.Duplicate();
			copy.pixels = (Color[])pixels.Clone();
			return copy;
		}
	}
}
