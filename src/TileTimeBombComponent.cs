using UnityEngine;

/// <summary>
/// The time bomb state of a tile: its ID and the moves left before it goes off, shown by a
/// count label on the tile. The tile sprite itself is drawn by TileSprite.
/// </summary>
public class TileTimeBombComponent : MonoBehaviour {

	private int mTimeBombID;
	private int mCountdown;
	private UILabel countLabel;

	public int timeBombID {
		get { return mTimeBombID; }
		set { mTimeBombID = value; }
	}

	/// <summary>
	/// The first set creates the label; later sets only change its text.
	/// </summary>
	public int countdown {
		get { return mCountdown; }
		set {
			mCountdown = value;
			if(countLabel == null) {
				countLabel = NGUITools.AddWidget<UILabel>(gameObject);
				countLabel.font = AtlasLoader.Loader.forText;
				countLabel.fontSize = 30;
				countLabel.color = Color.white;
				countLabel.depth = 14;
				countLabel.transform.localPosition = new Vector3(0, -10, 0);
			}
			countLabel.text = value.ToString();
		}
	}

	public float alpha {
		get {
			if(countLabel == null) {
				return 0f;
			}
			return countLabel.alpha;
		}
		set {
			if(countLabel != null) {
				countLabel.alpha = value;
			}
		}
	}

	void OnDestroy() {
		if(countLabel != null) {
			Destroy(countLabel.gameObject);
		}
	}
}
