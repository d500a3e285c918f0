using UnityEngine;

/// <summary>
/// Marks a bomb tile that was bought with an item. The tile drops the mark whenever its
/// sprites are rebuilt.
/// </summary>
public class TilePurchased : MonoBehaviour {
}
