/*
 * Base for timed visual effects. playEffect places the object, resets the timer and calls the
 * effectBegan hook, where subclasses set effectTime and start their animation. Update counts frame
 * time while the effect plays. Once effectTime has passed, endEffect stops the effect, tells
 * EffectManager through SendMessage and, unless destroyAuto is off, destroys the object.
 */
using UnityEngine;

public class Effect : MonoBehaviour {
	protected EEffectStatus status;
	protected float timer;
	protected float effectTime;

	protected float destOpacity;
	protected Vector2 destPosition;
	protected Vector2 destScale;

	protected Vector3 effectPosition;

	protected UIAtlas atlas;
	public UIFont font;

	protected bool destroyAuto;
	public float effectPlayTime {
		get{return effectTime;}
	}

	public void playEffect (Vector3 _pos) {
		this.gameObject.transform.localPosition = _pos;																																										
		effectPosition = _pos;
		timer = 0f;
		status = EEffectStatus.Playing;

		effectBegan();
	}

	public virtual void setAtlasAndFont (UIAtlas _atlas, UIFont _font) {
		atlas			= _atlas;
		font			= _font;
	}

	protected virtual void effectBegan () {

	}

	protected void Awake () {
		status = EEffectStatus.Stopped;
		destroyAuto = true;
	}

	// Update is called once per frame
	void Update () {
		if (status == EEffectStatus.Stopped) {
			return;
		}
		timer += Time.deltaTime;

		if (timer > effectTime) {
			endEffect ();
		}
	}

	/// <summary>
	/// Rewinds every child UITweener before replaying at the stored position, so an effect still
	/// running starts over instead of continuing.
	/// </summary>
	public virtual void restartEffect () {
		UITweener[] tweenList = gameObject.GetComponentsInChildren<UITweener>();
		if (tweenList != null) {
			foreach(UITweener t in tweenList) {
				t.ResetToBeginning();
			}
		}
		//이펙트의 동작을 다시 실행
		playEffect(effectPosition);
	}

	protected virtual void endEffect () {
		status = EEffectStatus.Stopped;
		EffectManager.Instance.SendMessage("effectPlayEnded", this);

		if (destroyAuto)
			Destroy(this.gameObject);
	}
}
