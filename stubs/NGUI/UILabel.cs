// NGUI stand-in (UILabel): a text widget; keeps text, font, font size and effect, draws nothing.
using UnityEngine;

public class UILabel : UIWidget
{
	public enum Effect { None }

	[SerializeField] string mText = "";
	[SerializeField] UIFont mFont;
	[SerializeField] int mFontSize = 16;
	[SerializeField] Effect mEffectStyle = Effect.None;

	// A null text reads back as "", as in NGUI.
	public string text { get { return mText; } set { mText = value ?? ""; } }

	public UIFont font { get { return mFont; } set { mFont = value; } }

	public int fontSize { get { return mFontSize; } set { mFontSize = value; } }

	public Effect effectStyle { get { return mEffectStyle; } set { mEffectStyle = value; } }
}
