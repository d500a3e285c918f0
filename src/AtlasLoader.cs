/*
 * Holds two atlas references and a font set on a scene object; Loader finds that object by
 * searching the scene on each access, returning null if none exists.
 */
using UnityEngine;

public class AtlasLoader : MonoBehaviour
{

    public UIAtlas atlas;
    public UIAtlas commonAtlas;
    public UIFont forText;

    public static AtlasLoader Loader
    {
        get
        {
            return UnityEngine.Object.FindObjectOfType(typeof(AtlasLoader)) as AtlasLoader;
        }
    }
}
