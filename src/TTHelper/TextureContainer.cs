using System.Collections.Generic;
using UnityEngine;

namespace TTHelper {
	/// <summary>
	/// Class TextureContainer.
	/// </summary>
	public class TextureContainer {

		private Dictionary<string, Texture> textureDic;

		/// <summary>
		/// Initializes a new instance of the <see cref="TTHelper.TextureContainer"/> class.
		/// </summary>
		public TextureContainer() {
			textureDic = new Dictionary<string, Texture>();
		}

		/// <summary>
		/// Add the specified name and texture.
		/// </summary>
		/// <param name="name">Name.</param>
		/// <param name="texture">Texture.</param>
		public void Add(string name, Texture texture) {
			// Dictionary.Add throws on a duplicate name; it does not replace the existing entry.
			textureDic.Add(name, texture);
		}

		/// <summary>
		/// Gets the texture.
		/// </summary>
		/// <returns>The texture.</returns>
		/// <param name="name">Name.</param>
		public Texture GetTexture(string name) {
			// A missing name returns null instead of throwing.
			if(!textureDic.ContainsKey(name))
				return null;
			return textureDic [name];
		}
	}
}
