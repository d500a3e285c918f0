/*
 * Turns per-stage score settings read from an XML node into a table keyed by score type, then
 * answers score queries from that table. setData must run before any query; it clears the table
 * and re-reads every key, so a later call replaces the settings. A query with no count returns the
 * table value. A positive count adds that many bomb hits, of the hit type chosen by bombHitType,
 * to the type's own value. Both results are scaled by the bonus rate and truncated to int.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Random = UnityEngine.Random;

public class ScoreManager {
	/// <summary>
	/// Node the keys are read from; setData sets it and addScoreOnDic reads it.
	/// </summary>
	XmlNode node;

	Dictionary<EScoreAddType, int> scoreDic;

	/// <summary>
	/// Multiplier on every score; it stays 1 until SetBonusScoreRate changes it.
	/// </summary>
	private float bonusScoreRate = 1;

	public ScoreManager(){
		scoreDic = new Dictionary<EScoreAddType, int>();
	}


	/// <summary>
	/// Clearing first keeps Add from throwing on keys left over from an earlier call.
	/// </summary>
	public void setData(XmlNode _n){
		node = _n;
		scoreDic.Clear();

		addScoreOnDic( "match3" , EScoreAddType.Match3 );
		addScoreOnDic( "match4" , EScoreAddType.Match4 );
		addScoreOnDic( "match5" , EScoreAddType.Match5 );
		addScoreOnDic( "match6" , EScoreAddType.Match6 );
		addScoreOnDic( "match6big" , EScoreAddType.Match6Big );

		addScoreOnDic( "m4shoot" , EScoreAddType.ShootM4 );
		addScoreOnDic( "m5shoot" , EScoreAddType.ShootM5 );
		addScoreOnDic( "m6shoot" , EScoreAddType.ShootM6 );
		addScoreOnDic( "m6big_shoot" , EScoreAddType.ShootM6Big );

		addScoreOnDic( "bomb_hit" , EScoreAddType.BombHit );
		addScoreOnDic( "m5_hit" , EScoreAddType.BombM5Hit );
		addScoreOnDic( "m6big_hit" , EScoreAddType.BombM6BigHit );

		addScoreOnDic("exp_line_shoot" , EScoreAddType.ExpLineShoot);
		addScoreOnDic("exp_cross_shoot" , EScoreAddType.ExpCrossShoot);
		addScoreOnDic("exp_diag_shoot" , EScoreAddType.ExpDiagShoot);
		addScoreOnDic("exp_check_shoot" , EScoreAddType.ExpCheckShoot);
		addScoreOnDic( "explosive_hit" , EScoreAddType.BombExplosiveHit );

		addScoreOnDic( "ending" , EScoreAddType.Ending_Star_Normal );
		addScoreOnDic( "ending_m4", EScoreAddType.Ending_M4);
		addScoreOnDic( "ending_m5", EScoreAddType.Ending_M5);
		addScoreOnDic( "ending_m6", EScoreAddType.Ending_M6);
		addScoreOnDic( "ending_nuke" , EScoreAddType.Ending_Nuke );
		addScoreOnDic( "ending_exp_line" , EScoreAddType.Ending_Line );
		addScoreOnDic( "ending_exp_cross" , EScoreAddType.Ending_Cross );
		addScoreOnDic( "ending_exp_diag" , EScoreAddType.Ending_CrossDiagonal );
		addScoreOnDic( "ending_exp_check" , EScoreAddType.Ending_Check );

		addScoreOnDic("jelly" , EScoreAddType.MonsterAttack );
		addScoreOnDic("basket" , EScoreAddType.BasketIn );
		addScoreOnDic("dwarf" , EScoreAddType.HitDwarf);
		addScoreOnDic("oil" , EScoreAddType.RemoveOil );
		addScoreOnDic("stone" , EScoreAddType.RemoveStone );
		addScoreOnDic("wire" , EScoreAddType.RemoveWire );
		addScoreOnDic("timebomb_hit", EScoreAddType.TimeBomb);
		addScoreOnDic("lizard" , EScoreAddType.Make_Lizard);
		addScoreOnDic("egg_lizard" , EScoreAddType.Make_EggLizard);
	}

	/// <summary>
	/// Maps a special tile remaining at the end of a stage to its ending score type. Tile types
	/// with no ending score give Invalid. Horizontal and vertical lines share one type, and so does
	/// each pair of explosives listed together.
	/// </summary>
	public static EScoreAddType endingScoreType( ETileType _removingType )
	{
		EScoreAddType result = EScoreAddType.Invalid;
		switch (_removingType) {
			case ETileType.Bomb_M4:              result = EScoreAddType.Ending_M4; break;
			case ETileType.Bomb_M5:              result = EScoreAddType.Ending_M5; break;
			case ETileType.Bomb_M6:              result = EScoreAddType.Ending_M6; break;
			case ETileType.Bomb_Clear:           result = EScoreAddType.Ending_Nuke; break;
			case ETileType.Explosive_Hor:          
			case ETileType.Explosive_Ver:          result = EScoreAddType.Ending_Line; break;   
			case ETileType.Explosive_3COMBO:       result = EScoreAddType.Ending_Cross; break;    
			case ETileType.Explosive_CrossDiagonal:
			case ETileType.Explosive_5COMBO:       result = EScoreAddType.Ending_CrossDiagonal; break;    
			case ETileType.Explosive_Chess:
			case ETileType.Explosive_7COMBO:       result = EScoreAddType.Ending_Check; break;         
			default: break;
		}
		return result;
	}

	/// <summary>
	/// A negative value leaves the type out of the table, so later queries for it log a warning and
	/// score 0.
	/// </summary>
	void addScoreOnDic( string _key , EScoreAddType _dicKey ){
		int score = Utility.XmlParseInt(node, _key);
		if ( score >= 0) {
			scoreDic.Add( _dicKey, score );
		}
	}

	public int score(EScoreAddType _type){
		return score(_type, 0);
	}

	public int score(EScoreAddType _type, int _count){
		// Example: match3 set to 61 with a rate of 1.5 gives 91.5, which is truncated to 91.
		if (_count <= 0 ) {
			if(!scoreDic.ContainsKey(_type)){
				CGLog.Warning( _type + " isn't exist in dictionary." );
				return 0;
			}
			return (int)(scoreDic[_type] * this.bonusScoreRate);
		}else{
			return (int)(scoreWithBomb( _type, _count ) * this.bonusScoreRate);
		}
	}

	/// <summary>
	/// ShootM5 uses BombM5Hit, the four explosive shots use BombExplosiveHit, and ShootM6Big uses
	/// BombM6BigHit. Every other type, including ShootM4 and ShootM6, uses BombHit.
	/// </summary>
	public EScoreAddType bombHitType(EScoreAddType _type)
	{
		EScoreAddType result = EScoreAddType.Invalid;
		switch (_type) {
			case EScoreAddType.ShootM5 :                 result = EScoreAddType.BombM5Hit; break;
			case EScoreAddType.ExpLineShoot :            
			case EScoreAddType.ExpCrossShoot:            
			case EScoreAddType.ExpDiagShoot:             
			case EScoreAddType.ExpCheckShoot:            result = EScoreAddType.BombExplosiveHit; break;
			case EScoreAddType.ShootM6Big :              result = EScoreAddType.BombM6BigHit; break;
			default : result = EScoreAddType.BombHit; break;
		}
		return result;
	}

	int scoreWithBomb( EScoreAddType _type, int _count ){
		EScoreAddType bombType = bombHitType(_type);

		// The bomb-hit entry is indexed directly, so it must be in the table whenever a positive
		// count is passed.
		int bombScore = scoreDic[bombType];

		int goalScore = scoreDic.ContainsKey(_type) ? scoreDic[_type] : 0;

		// Example: m5_hit 50, m5shoot 200 and a count of 3 give 50 × 3 + 200 = 350, which score
		// then scales by the bonus rate.
		int resultScore = bombScore*_count + goalScore;
		return resultScore;
	}
	
	public void SetBonusScoreRate(float value)
	{
		this.bonusScoreRate = value;
	}
}
