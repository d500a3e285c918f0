using UnityEngine;

/// <summary>
/// Cross-promotion banner of the stamina popup, which shows or hides its object.
/// </summary>
public class CrossPromotionAd : MonoBehaviour {
}
