/*
 * Fills a goal display for a stage: when the stage is about gathering marbles, it shows up to two
 * marble icons with counts. For other stages it shows a single "count/required" text from
 * GameManager's counters.
 */
using UnityEngine;

public class OutGameTargetObject : MonoBehaviour {
	public UILabel countLabel;
	
	public UISprite[] marbleSprites;
	public UILabel[] marbleLabels;
	
	public void setMapData( MapData _mData ) {
		EGameSuccessType successType = _mData.firstSuccessType;
		if(successType == EGameSuccessType.GatherMarble) {
			// The marble list comes from GameManager.mapData, not from the _mData argument.
			var indexes = GameManager.mapData.allMarbleIndex;
			
			// There are two fixed slots. When the stage has fewer marbles, the slots left over are
			// destroyed instead of left blank.
			for(int i=0; i<2; i++) {
				var marbleSprite = marbleSprites[i];
				var marbleLabel = marbleLabels[i];
				
				if(i<indexes.Count) {
					MarbleData temp = GameDataManager.Instance.getMarbleData(indexes[i]);
					// Shows what is still needed over the total: with 10 required and 3 gathered,
					// the label reads "7/10".
					int marbleRequireCount = temp.requireCount - GameManager.Instance.gatheredMarbleCount(temp.marbleID);
					marbleSprite.spriteName = "ingredient_"+(temp.marbleID+1).ToString();
					marbleLabel.text = marbleRequireCount.ToString()+"/"+temp.requireCount.ToString();
				} else {
					GameObjectPool.Destroy(marbleSprite.gameObject);
					GameObjectPool.Destroy(marbleLabel.gameObject);
				}
			}
			
		} else {
			// Success types outside the two cases keep -1, so the label reads "-1/-1".
			int count = -1;
			int requireCount = -1;
			switch( _mData.firstSuccessType ) {
			case EGameSuccessType.RemoveShadow:
				count = GameManager.Instance.getAlienCount();
				requireCount = GameManager.Instance.getMaxAlienCount();
				break;
			case EGameSuccessType.ShootDwarf:
				count = GameManager.Instance.dwarfCount;
				requireCount = GameManager.Instance.reqDwarfCount;
				break;
			}
			
			countLabel.text = count.ToString()+"/"+requireCount.ToString();
		}
	}
}
