using UnityEngine;

namespace BRIVIMEX.TextureTools.Workers {
	/// <summary>
	/// Base of the step-by-step texture workers: Begin prepares, Update is called until it returns
	/// true, End applies the work and hands back the output texture.
	/// </summary>
	public abstract class TextureWorker {
		protected Texture2D output;
		protected TextureInfo tinfo;
		protected float progress;

		public abstract void Begin(Texture2D target, TextureInfo info);

		public abstract bool Update();

		public virtual Texture2D End() {
			progress = 1f;
			return output;
		}
	}
}
