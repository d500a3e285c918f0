// NGUI stand-in (UIWidgetContainer): common base of containers such as UIGrid and UIButtonColor.
using UnityEngine;

public abstract class UIWidgetContainer : MonoBehaviour
{
}
