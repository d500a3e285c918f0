using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A number drawn with one sprite per character, named font + character ("score_5"), laid
/// out in a row centred on the object.
/// </summary>
public class NumberLabel : MonoBehaviour {

	public UIAtlas atlas;
	public string font;

	public List<UISprite> allTextSprites = new List<UISprite>();

	private string mText = string.Empty;
	private Color mColor = Color.white;
	private int mDepth = 0;

	public string text {
		get {
			return mText;
		}
		set {
			mText = value;
			makeSprites();
		}
	}

	public Color color {
		get {
			return mColor;
		}
		set {
			mColor = value;
			foreach(UISprite s in allTextSprites) {
				s.color = mColor;
			}
		}
	}

	public int depth {
		get {
			return mDepth;
		}
		set {
			mDepth = value;
			foreach(UISprite s in allTextSprites) {
				s.depth = mDepth;
			}
		}
	}

	void makeSprites() {
		foreach(UISprite s in allTextSprites) {
			Destroy(s.gameObject);
		}
		allTextSprites.Clear();

		float totalWidth = 0f;
		foreach(char c in mText) {
			UISprite s = NGUITools.AddSprite(gameObject, atlas, font + c);
			s.MakePixelPerfect();
			s.color = mColor;
			s.depth = mDepth;
			allTextSprites.Add(s);
			totalWidth += s.width;
		}

		// Left to right around the centre.
		float x = -totalWidth * 0.5f;
		foreach(UISprite s in allTextSprites) {
			s.transform.localPosition = new Vector3(x + s.width * 0.5f, 0, 0);
			x += s.width;
		}
	}
}
