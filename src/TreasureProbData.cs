using UnityEngine;
using System.Xml;
using System.Collections.Generic;
using System.Linq;

/**
 * @brief	이벤트 타입별 확률 정의
 */
public class TreasureProbData
{
	#region 멤버 변수
	/// <summary>
	/// Weighted random picker for treasure rewards: each tile type gets an integer weight read from
	/// XML.
	/// </summary>
	private int mIndex;
	
	// Random 할 때 각 타일 타입별로 이 합계의 범위 안의 특정 숫자를 발생시켜 해당 타일을 정한다
	private Dictionary<ETileType, int> probDic;

	// 각 타일의 확률 합계 : Random.Range 시 최대값(max exclusive) 
	private int summary;

	// 생성 가능한 타일 종류 리스트 ( 바깥에서 필요해서 만든 프로퍼티 )
	public List<ETileType> possibleTypes
	{
		get
		{
			return probDic.Keys.ToList();
		}
	}
	#endregion

	/**
	 * @brief	xml 로 생성자 호출
	 */
	public TreasureProbData(XmlNode _n)
	{
		mIndex = Utility.XmlParseInt(_n, "index");

		probDic = new Dictionary<ETileType, int>();

		// 각 특수 타일별로 확률을 딕셔너리에 집어넣는다
		setValueInList(ETileType.Explosive_Line_ForTreasure, _n, "exp_line");  
		setValueInList(ETileType.Explosive_3COMBO, _n, "exp_cross");
		setValueInList(ETileType.Explosive_CrossDiagonal, _n, "exp_diag");
		setValueInList(ETileType.Explosive_Chess, _n, "exp_check");
		setValueInList(ETileType.Explosive_5COMBO, _n, "exp_bigbomb");
		setValueInList(ETileType.Explosive_7COMBO, _n, "exp_bigcross");

		setValueInList(ETileType.Wire, _n, "wire");
		setValueInList(ETileType.Crystal, _n, "bush_wire");
		setValueInList(ETileType.Rock, _n, "rock");
		
		setValueInList(ETileType.Virus, _n, "flower");
		setValueInList(ETileType.WeakVirus, _n, "flower_weak");
		setValueInList(ETileType.CrystalVirus, _n, "bush_flower");
		setValueInList(ETileType.CrystalWeakVirus, _n, "bush_flower_weak");

		// Sum of all weights, e.g. weights 10, 30 and 60 give 100.
		summary = 0;
		foreach (var aType in probDic.Values)
		{			
			summary += aType;
		}
	}

	private void setValueInList(ETileType _type, XmlNode _n, string _key)
	{
		int val = Utility.XmlParseInt(_n, _key);
		
		// Zero or negative weights are left out, so a type can never be picked unless its weight
		// is positive.
		if( val > 0 ) {
			probDic.Add(_type, val);
		}
	}

	#region 프로퍼티
	/**
	 * @brief	확률에 따라 렌덤한 타일 타입을 리턴
	 */
	public ETileType randomTileType
	{
		get
		{
			// 0~summary 의 값을 구한다
			int r = Random.Range(0, summary);
			int sum = 0;
			
			// Stays Invalid only when there are no weights, since Range(0, 0) returns 0 and the
			// loop runs zero times.
			ETileType result = ETileType.Invalid;
			
			foreach(ETileType type in probDic.Keys)
			{
				int prob = probDic[type];
				sum += prob;
				
				if( r < sum )	// 여기서 일단 걸려서 튕겨나가더라도 계속 sum 이 쌓이므로 이전에 해당하는 타입들은 안 걸리게 된다
				{
					result = type;
					break;
				}
			}

			// 트레져에서만 특별하게 특수타일 종류의 타일을 생성하도록 한다
			if (result == ETileType.Explosive_Line_ForTreasure)
			{
				// The int overload of Random.Range excludes the maximum, so this gives 0 or 1.
				int num = Random.Range(0, 2);                       // 0 or 1 random binary number
				result = (num == 0) ? 
								ETileType.Explosive_Hor : ETileType.Explosive_Ver;
			}

			return result;
		}
	}

	// 성공 시 보상에 들어가는 인덱스 값
	public int index
	{
		get{return mIndex;}
	}

	#endregion
}
