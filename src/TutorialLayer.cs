/*
 * Base class for tutorial step layers. It keeps the step's data, dims either the game or the UI
 * with one of two shade sprites, and hands pause and advance requests to a TileTutorialManager.
 * setShade must run before setTutorialData, because choosing a shade reads both sprites.
 * setShadeHole acts only after that, once currentShade is set. Subclasses hook in through
 * initLayer, which Awake calls.
 */
using UnityEngine;

public class TutorialLayer : MonoBehaviour {
	
	// shade
	private UISprite shadeGamePanel;
	private UISprite shadeUIPanel;
	protected UISprite currentShade;
	
	// data
	protected TutorialData data;
	
	// manager class	
	private TileTutorialManager parentManager;
	public TileTutorialManager manager {
		set {
			parentManager = value;	
		}
	}
	
	
	protected float shadeAlpha;
	
	public ETutorialDataType dataType {
		get {
			return data.dataType;	
		}
	}

	
	void Awake () {
		shadeAlpha = 0.68f;
		currentShade = null;
		
		initLayer();
	}
	
	protected virtual void initLayer() {
		
	}
	
	public void setShade (UISprite _game, UISprite _ui) {
		shadeGamePanel = _game;
		shadeUIPanel = _ui;
	}
	
	protected void setShadeHole (int _left, int _bottom, int _right, int _top) {		
		
		if (currentShade != null) {
			currentShade.spriteName = "tutorial_shadow";
			
			// Each cell is 1000 units times the window scale. A span covers (|right-left|+1) by
			// (|top-bottom|+1) cells, so left 2 and right 4 give a width of 3000 times the scale.
			float width = 1000f * Utility.WindowScaleFactor;
			float height = 1000f * Utility.WindowScaleFactor;
			
			float cntRow = Mathf.Abs(_right - _left) + 1;
			float cntCol = Mathf.Abs(_top - _bottom) + 1;
			
			width = width * cntRow;
			height = height * cntCol;
			
			currentShade.width = (int)width;
			currentShade.height = (int)height;
			
			Vector3 p1 = Utility.PositionWithRowNCol(_left, _bottom);
			Vector3 p2 = Utility.PositionWithRowNCol(_right, _top);
			
			// The shade is centered at the midpoint of the two corner positions.
			Vector3 posSize = (p1 + p2) * 0.5f;
			
			currentShade.transform.localPosition = posSize;			
			
		}
	}
	
	public virtual void setTutorialData (TutorialData _data) {
		data = _data;
		setShadeWithType();
	}
	
	private void setShadeWithType () {		
		
		// Both shades go transparent first so only the chosen one shows. The UI shade gets depth
		// 99 and the game shade gets depth 200.
		shadeGamePanel.alpha = 0;
		shadeUIPanel.alpha = 0;
		
		if (data.isUsingUIPanel) {
			currentShade = shadeUIPanel;
			currentShade.depth = 99;
		} else {
			currentShade = shadeGamePanel;
			currentShade.depth = 200;
		}
		
		currentShade.alpha = shadeAlpha;
		
	}
	
	protected void tutorialEnd () {		

		// Time status is set back to false only if this step asked for a pause through stopGame;
		// the manager then moves to the next step.
		if (data.pauseGame && parentManager != null) {
			parentManager.changeTimeStatus(false);
		}
		
		if (parentManager != null) {
			parentManager.tutorialNext ();
		}
	}
	
	protected void stopGame () {
		
		if (data != null && parentManager != null)
			parentManager.changeTimeStatus(data.pauseGame);

	}
}
