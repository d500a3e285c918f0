/*
 * Holds the data for one chapter on the mini map: index, episode name, earned and total stars,
 * unlock flag, and first and last stage. Its values line up with the parameters of
 * MiniMapItemCell.initItem, and every field has a read-write property.
 */
using UnityEngine;

public class MiniMapItem
{
	public MiniMapItem( int chapter, string episode_name, int total_star_count, int current_star_count, bool unlock, int min_stage, int max_stage )
	{
		_chapter           = chapter;
		_episode_name      = episode_name;
		_total_star_count  = total_star_count;
		_current_star_count =  current_star_count;
		_unlock      		=  unlock;
		_minStage           = min_stage;
		_maxStage           = max_stage;
	}
	
	// class member
	private int    _chapter;
	private string _episode_name;
	private int    _total_star_count;
	private int    _current_star_count;
	private bool   _unlock;
	
	/// <summary>
	/// Stored as given; MiniMapItemCell.initItem adds one to each bound before display.
	/// </summary>
	private int    _minStage;
	private int    _maxStage;
	
	// Chapter Index
	public int chapter 
	{
       get { return _chapter; }
	   set { _chapter = value; }
    }
	
	// Episode Name
	public string episode_name 
	{
       get { return _episode_name; }
	   set { _episode_name = value; }
    }
	
	// Total Star Count
	public int total_star_count
	{
		get { return _total_star_count; }
		set { _total_star_count = value; }
	}
	
	// Current Star Count
	public int current_star_count
	{
		get { return _current_star_count; }
		set { _current_star_count = value; }
	}
	
	// Unlock
	public bool unlock
	{
		get { return _unlock; }
		set { _unlock = value; }
	}
	
	// stage Min
	// miniMap 增加關卡Function
	public int min_stage
	{
		get { return _minStage; }
		set { _minStage = value; }
	}
	
	// stage Max
	// miniMap 增加關卡Function
	public int max_stage
	{
		get { return _maxStage; }
		set { _maxStage = value; }
	}
}
