// NGUI stand-in (UIFont): a blank placeholder; labels only keep the font reference.
using UnityEngine;

public class UIFont : MonoBehaviour
{
}
