using UnityEngine;

/// <summary>
/// The crown (dwarf) state of a tile: its ID and how many hits it still takes, shown by a
/// count label on the tile. The tile sprite itself is drawn by TileSprite.
/// </summary>
public class TileDwarfComponent : MonoBehaviour {

	private int mDwarfID;
	private int mDwarfCount;
	private UILabel countLabel;

	public int dwarfID {
		get { return mDwarfID; }
		set { mDwarfID = value; }
	}

	/// <summary>
	/// The first set creates the label; later sets only change its text.
	/// </summary>
	public int dwarfCount {
		get { return mDwarfCount; }
		set {
			mDwarfCount = value;
			if(countLabel == null) {
				countLabel = NGUITools.AddWidget<UILabel>(gameObject);
				countLabel.font = AtlasLoader.Loader.forText;
				countLabel.fontSize = 30;
				countLabel.color = Color.white;
				countLabel.depth = 14;
				countLabel.transform.localPosition = new Vector3(17, 20, 0);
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

	/// <summary>
	/// Moves the label with the tile's sprites, never below its starting depth.
	/// </summary>
	public void addDepth(int _depth) {
		if(countLabel == null) {
			return;
		}
		countLabel.depth += _depth;
		if(countLabel.depth < 14) {
			countLabel.depth = 14;
		}
	}

	void OnDestroy() {
		if(countLabel != null) {
			Destroy(countLabel.gameObject);
		}
	}
}
