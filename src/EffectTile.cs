using UnityEngine;

/// <summary>
/// A tile-shaped effect: a tile sprite that grows and fades where it is played.
/// </summary>
public class EffectTile : Effect {

	private UISprite sprite;

	public override void setAtlasAndFont(UIAtlas _atlas, UIFont _font) {
		base.setAtlasAndFont(_atlas, _font);

		sprite = NGUITools.AddSprite(gameObject, atlas, TileSprite.GetTileSpriteName(ETileType.Normal));
		sprite.width = GameManager.Instance.tileWidth;
		sprite.height = GameManager.Instance.tileHeight;
		sprite.depth = 100;
	}

	protected override void effectBegan() {
		effectTime = 0.4f;

		sprite.alpha = 1f;
		TweenScale ts = TweenScale.Begin(gameObject, effectTime, new Vector3(1.4f, 1.4f, 1f));
		ts.method = UITweener.Method.EaseOut;
		TweenAlpha.Begin(sprite.gameObject, effectTime, 0f);
	}
}
