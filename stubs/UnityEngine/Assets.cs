// Engine stand-in (UnityEngine.TextAsset, Texture, Sprite, AudioClip, Material, Font): asset objects; art is blank.
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] data;

		internal TextAsset(byte[] data) { this.data = data; }

		public byte[] bytes { get { return (byte[])data.Clone(); } }

		public string text
		{
			get
			{
				int skip = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(data, skip, data.Length - skip);
			}
		}

		public override string ToString() { return text; }
	}

	public class Texture : Object
	{
		/// <summary>
		/// Textures report 2 by 2 unless set; Unity reports the image's real size.
		/// </summary>
		public virtual int width { get; set; } = 2;
		public virtual int height { get; set; } = 2;
	}

	public class Sprite : Object
	{
	}

	public class AudioClip : Object
	{
		public float length { get; set; } = 1f;
	}

	public class Material : Object
	{
	}

	public class Font : Object
	{
	}
}
