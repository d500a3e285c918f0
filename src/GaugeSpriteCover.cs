/*
 * Right-anchored cover whose width follows one minus the value, so 0.3 leaves 70% covered.
 */
using UnityEngine;

public class GaugeSpriteCover : GaugeSprite {

	protected override void initSprite(){
		base.initSprite();
		sprite.pivot = UIWidget.Pivot.Right;
	}

	public override void setPercent(float _percent, bool _animated){
		base.setPercent(1 - _percent, _animated);
	}
}
