using UnityEngine;

/// <summary>
/// Receives a texture loaded by WebTextureCacheManager.
/// </summary>
public delegate void WebTextureCacheCallback(Texture2D _texture);
