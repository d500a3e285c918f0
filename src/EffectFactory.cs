/*
 * Builds an effect of the requested EEffectType under the given parent and passes it the atlas and
 * font. Text and Sprite effects sit on a new NGUI widget. Tile, AfterMatch and NumberLabel effects
 * each get their own child GameObject at unit scale. Line effects sit on a sprite that already
 * shows their image. An unknown type logs an error and returns null, so callers that cast the
 * result must expect null.
 */
using UnityEngine;

public class EffectFactory {

	public static Effect MakeEffect (GameObject _go, EEffectType _type, UIAtlas _atlas, UIFont _font) {
		UIWidget widget;
		GameObject go;

		Effect res = null;
		if (_type == EEffectType.Text) {
			widget = NGUITools.AddWidget<UILabel>(_go);
			res = widget.gameObject.AddComponent<EffectText>();
			res.setAtlasAndFont(_atlas, _font);
		}
		else if (_type == EEffectType.Sprite) {
			widget = NGUITools.AddWidget<UISprite>(_go);
			res = widget.gameObject.AddComponent<EffectSprite>();
			res.setAtlasAndFont(_atlas, _font);
		}
		else if (_type == EEffectType.Tile) {
			go = new GameObject("effect_tile");
			go.transform.parent = _go.transform;
			go.transform.localScale = Vector3.one;
			res = go.AddComponent<EffectTile>();
			res.setAtlasAndFont(_atlas, _font);
		}
		else if (_type == EEffectType.AfterMatch) {
			go = new GameObject("effect_aftermatch");
			go.transform.parent = _go.transform;
			go.transform.localScale = Vector3.one;
			res = go.AddComponent<EffectAfterMatch>();
			res.setAtlasAndFont(_atlas, _font);
		}
		else if (_type == EEffectType.NumberLabel) {
			go = new GameObject("effect_numberlabel");
			go.transform.parent = _go.transform;
			go.transform.localScale = Vector3.one;
			// NumberLabel must be added before EffectNumberLabel, whose Awake looks it up and logs
			// an error when it is missing.
			NumberLabel label = go.AddComponent<NumberLabel>();
			label.atlas 	= _atlas;
			label.font		= "score_";
			res = go.AddComponent<EffectNumberLabel>();
			res.setAtlasAndFont(_atlas, _font);
		}
		else if (_type == EEffectType.Line) {
			widget = NGUITools.AddSprite(_go, _atlas, "boss_crown_effect");
			res = widget.gameObject.AddComponent<EffectLine>();
			res.setAtlasAndFont(_atlas, _font);
		}

		if (res == null) {
			CGLog.Error("ERROR : CHECK TYPE / " + _type);
		}
		return res;
	}
	
}
