using UnityEngine;

/// <summary>
/// Loading picture of a scene change. The scene transform managers move it to the middle of the
/// screen when the fade to the next scene begins.
/// </summary>
public class SceneLoadingObject : MonoBehaviour
{
}
