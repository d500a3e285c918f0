// NGUI stand-in (UIButtonColor): base of UIButton; colours nothing, since nothing is drawn.

public class UIButtonColor : UIWidgetContainer
{
	public virtual bool isEnabled { get { return enabled; } set { enabled = value; } }
}
