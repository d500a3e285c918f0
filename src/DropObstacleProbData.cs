/*
 * Reads one XML entry of obstacle drop weights and picks tile types from it at random in
 * proportion to those weights. The constructor keeps only positive weights and sums them.
 * randomTileType then walks the weights, keeping a running total, until it passes a random number
 * below that sum.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using System.Linq;

public class DropObstacleProbData  {
	private int mIndex;
	public int index {
		get{return mIndex;}
	}

	private int mFrequency;
	public int frequency {
		get{return mFrequency;}
	}

	Dictionary<ETileType, int> probDic;
	int summary;

	public DropObstacleProbData (XmlNode _n) {
		mIndex	 		= Utility.XmlParseInt		(_n, "index");
		mFrequency		= Utility.XmlParseInt		(_n, "frequency");

		probDic = new Dictionary<ETileType, int>();
		setValueInList(ETileType.Crystal, _n, "bush_wire");
		setValueInList(ETileType.Stone, _n, "stone");
		setValueInList(ETileType.CrystalVirus, _n, "bush_flower");
		setValueInList(ETileType.CrystalWeakVirus, _n, "bush_flower_weak");
		setValueInList(ETileType.Egg, _n, "egg");
		setValueInList(ETileType.EggLizard, _n, "egg_lizard");
		
		summary = 0;
		foreach (int v in probDic.Values) {
			summary += v;
		}
	}
	
	void setValueInList (ETileType _type, XmlNode _n, string _key) {
		int res = Utility.XmlParseInt(_n, _key);
		// Types with zero or negative weight are left out, so they never drop and possibleTypes
		// does not list them.
		if (res > 0) {
			probDic.Add(_type, res);
		}
	}




	public ETileType randomTileType {
		get {
			// Example: Stone 30 then Egg 10 give summary 40; rnd 0–29 picks Stone and 30–39 picks
			// Egg. With no weights, the loop has nothing to walk and Invalid is returned.
			int rnd = Random.Range(0, summary);
			int accumulated = 0;
			ETileType res = ETileType.Invalid;
			foreach (ETileType t in probDic.Keys) {
				int interestValue = probDic[t];
				accumulated += interestValue;
				if (rnd < accumulated) {
					res = t;
					break;
				}
			}
			return res;
		}
	}

	public List<ETileType> possibleTypes {
		get {
			return probDic.Keys.ToList();
		}
	}
}
