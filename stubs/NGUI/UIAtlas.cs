// NGUI stand-in (UIAtlas): a blank placeholder; sprites only keep the atlas reference and sprite name.
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
}
