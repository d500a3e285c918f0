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

	public class Texture2D
	{
		Color[] pixels;

		public int width { get; private set; }
		public int height { get; private set; }
		public TextureFormat format { get; private set; }
		public int mipmapCount { get; private set; }

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width;
			this.height = height;
			this.format = format;
			mipmapCount = mipmap ? 2 : 1;
			pixels = new Color[width * height];
		}

		public Color[] GetPixels() { return (Color[])pixels.Clone(); }

		public void SetPixels(Color[] colors) { pixels = (Color[])colors.Clone(); }

		public Color GetPixel(int x, int y) { return pixels[x + y * width]; }

		public void SetPixel(int x, int y, Color color) { pixels[x + y * width] = color; }

		public void Apply() { }
	}
}
