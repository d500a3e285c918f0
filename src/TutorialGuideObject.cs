/*
 * Wraps a UISprite on the same object, cached in Awake with a warning logged when it is missing.
 * setDatas names that sprite from a tile color and type through TileSprite.GetTileSpriteName.
 */
using UnityEngine;

public class TutorialGuideObject : MonoBehaviour {

	private UISprite mSprite;
	private ETileColor mColor;
	private ETileType mType;
		
	public UISprite sprite {
		get {
			return mSprite;	
		}
	}
	
	public ETileColor color {
		get {
			return mColor;	
		}
	}
	public ETileType type {
		get {
			return mType;		
		}

	}
	
	void Awake () {
		mSprite = gameObject.GetComponent<UISprite>();
		
		if (mSprite == null) {
			CGLog.Warning ("CANNOT FIND SPRITE!");	
		}
			
	}
	
	public void setDatas(ETileColor _color, ETileType _type) {
		sprite.spriteName = TileSprite.GetTileSpriteName (_color, _type, false, false);
	}
}
