/*
 * Exposes the shared SceneEffectManager singleton cast to this map-scene type, plus inspector
 * slots for map effects and the ticket-unlock prefab.
 */
using UnityEngine;

public class MapSceneEffectManager : SceneEffectManager 
{
    public static new MapSceneEffectManager Instance
    {
        get { return (MapSceneEffectManager)SceneEffectManager.Instance; }
    }

    public ParticleSystem levelUp;
    public ParticleSystem unlockMap;
    public ParticleSystem mapHere;
    public GameObject objTicketUnlocked;
    public ParticleSystem bossOpenEffect;
    public ParticleSystem starGetEffect;
}
