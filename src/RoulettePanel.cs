using UnityEngine;

/// <summary>
/// Roulette of the map. RouletteButton counts down its cool time from the last spin.
/// </summary>
public class RoulettePanel : MonoBehaviour {
	// hours between two spins
	public static int ROULETTE_COOL_TIME = 24;
}
