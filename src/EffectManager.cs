/*
 * Creates and tracks the game's effects; Instance finds the scene's EffectManager lazily and is
 * cleared on destroy. Start pre-builds one hidden score text for each existing map tile, so
 * repeated scores on a tile reuse one label. The other play methods build a fresh effect through
 * EffectFactory each time, start it and list it as playing. Effects report back through
 * effectPlayEnded, which hides them and drops them from the list.
 */
using UnityEngine;
using System.Collections.Generic;

public class EffectManager : MonoBehaviour {

	private static EffectManager __instance;
	public static EffectManager Instance {
		get {
			if (__instance == null) {
				__instance = GameObject.FindObjectOfType<EffectManager>();
			}

			return __instance;
		}
	}

	public UIAtlas atlas;
	public UIFont font;

	// score effect
	List<Effect> playingEffectList;
	Dictionary<int, EffectText> scoreEffectDic;
	int maxRow;

	void Awake () {
		playingEffectList = new List<Effect>();
		scoreEffectDic = new Dictionary<int, EffectText>();
		maxRow = GameManager.mapData.getRow();
	}
	
	void Start () {
		int maxCol = GameManager.mapData.getCol();
		for (int col = 0; col < maxCol; col++) {
			for (int row = 0; row < maxRow; row++) {
				if (Utility.IsTileExist(row, col, true)) {
					EffectText et = EffectFactory.MakeEffect(this.gameObject, EEffectType.Text, atlas, font) as EffectText;
					et.gameObject.SetActive(false);
					et.setScore(0, ETileColor.Gold);
					scoreEffectDic.Add(indexOf(row, col), et);
				}
			}
		}
	}

	/// <summary>
	/// The key is column-major: with 9 rows, row 2 of column 3 maps to 3*9+2 = 29.
	/// </summary>
	int indexOf (int _row, int _col) {
		return _col*maxRow + _row;
	}

	public Effect playScoreEffect (int _score, ETileColor _color, Vector3 _pos) {
		EffectText effect = EffectFactory.MakeEffect(this.gameObject, EEffectType.Text, atlas, font) as EffectText;
		effect.setScore(_score, _color);
		effect.playEffect(_pos);
		playingEffectList.Add(effect);

	    return effect;
	}

	public Effect playCachedScoreEffect(int _score, ETileColor _color, int _row, int _col)
	{
		int index = indexOf (_row, _col);
		// A tile that did not exist when Start ran has no cached label, so null is returned.
		if (!scoreEffectDic.ContainsKey(index))
		{
			return null;
		}
		
		EffectText effect = scoreEffectDic[index];
		if (!effect.gameObject.activeSelf)
		{
			effect.playEffect(Utility.PositionWithRowNCol(_row, _col));
			effect.gameObject.SetActive(true);
			effect.setScore(_score, _color);
		}
		else
		{
			int score = _score;
			
			// While the label is still showing, the new score is added to the number on screen,
			// e.g. 50 shown plus 30 restarts the effect showing 80.
			if (int.TryParse(effect.text, out score))
			{
				score += _score;
			}
			
			effect.restartEffect ();
			effect.setScore(score, _color);
		}

        return effect;
	}

	public Effect playComboEffect(int _comboCount, ETileColor _color, Vector3 _pos) {
		EffectText effect = EffectFactory.MakeEffect(this.gameObject, EEffectType.Text, atlas, font) as EffectText;
		effect.setCombo(_comboCount, _color);
		effect.playEffect(_pos);
		playingEffectList.Add(effect);
	    return effect;
	}	

	public Effect playAfterMatchAnimation (EEffectAfterMatchType _type) {
		EffectSprite effect = EffectFactory.MakeEffect(this.gameObject, EEffectType.Sprite, atlas, font) as EffectSprite;
		effect.setAfterMatch(_type);
		effect.playEffect(new Vector3(0, 20, 0));
		playingEffectList.Add(effect);
		
		return effect;
	}

	public Effect playManualEffect (Vector3 _pos, string _src) {
		EffectSprite effect = EffectFactory.MakeEffect(this.gameObject, EEffectType.Sprite, atlas, font) as EffectSprite;
		effect.setManual(_src);
		effect.playEffect(_pos);
		playingEffectList.Add(effect);

		return effect;
	}
	
	public Effect playMissEffect(Vector3 _pos) {
		EffectText effect = EffectFactory.MakeEffect(this.gameObject, EEffectType.Text, atlas, font) as EffectText;
		effect.setMissEffect();
		effect.playEffect(_pos);
		playingEffectList.Add(effect);
		return effect;
	}

	/// <summary>
	/// Called by name from Effect.endEffect through SendMessage; the effect is hidden even when it
	/// was never listed, as with cached score labels.
	/// </summary>
	void effectPlayEnded (Effect _e) {
		_e.gameObject.SetActive(false);
		if (playingEffectList.Contains(_e)) {
			playingEffectList.Remove(_e);
		}
	}

	void OnDestroy () {
		__instance = null;
	}


}
