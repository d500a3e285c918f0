/*
 * Exposes the shared SceneEffectManager instance cast to this subclass, with three scene object
 * references.
 */
using UnityEngine;

public class IntroSceneEffectManager : SceneEffectManager
{
	public GameObject objSnow;
	public GameObject objSnow2;
	public GameObject objCastleBack;

	public static new IntroSceneEffectManager Instance
	{
		get { return (IntroSceneEffectManager)SceneEffectManager.Instance; }
	}
}
