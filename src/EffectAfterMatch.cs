/*
 * Shows the name of an EEffectAfterMatchType over a background sprite, scaled by the type's
 * numeric value. setAtlasAndFont must run before setType, which uses the widgets it creates.
 */
using UnityEngine;

public class EffectAfterMatch : Effect {
	UISprite bg;
	UILabel label;
	int typeInt;
	
	public override void setAtlasAndFont(UIAtlas _atlas, UIFont _font)
	{
		base.setAtlasAndFont(_atlas, _font);
		
		bg = NGUITools.AddSprite(this.gameObject, atlas, "fragment_0");
		bg.depth = 100;
		bg.width = 400;
		bg.height = 400;
		bg.color = new Color(0.4f, 0.40f, 0.40f, 1);
		bg.alpha = 0f;
		
		label = NGUITools.AddWidget<UILabel>(this.gameObject);
		label.font = font;
		label.depth = bg.depth+1;
		label.text = string.Empty;
		label.fontSize = 62;
		label.color = new Color(1f, 0.4f, 0.7f, 0f);
	}
	
	public void setType (EEffectAfterMatchType _type) {
		if (_type == EEffectAfterMatchType._ERROR_) 
			return;
		typeInt = (int)_type;
		// The scale grows with the enum value: value 8 gives sqrt(14/14) = 1, and value 0 gives
		// about 0.65.
		float size = Mathf.Sqrt ((typeInt + 6) / 14f);
		this.gameObject.transform.localScale = new Vector3(size, size, 1f);
		label.text = _type.ToString();
		if (_type == EEffectAfterMatchType.Magic) {
			label.text += "!!";
		}
		
		
		bg.spriteName = "jelly_map_icon";
	}
	
	protected override void effectBegan () {
		effectTime = 0.94f;
		// The label is created fully transparent and only becomes visible 0.12 s into the 0.94 s
		// effect.
		Invoke("showLabel", 0.12f);
	}
	
	void showLabel () {
		label.alpha = 1f;
	}

}
