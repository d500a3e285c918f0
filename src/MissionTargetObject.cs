/*
 * Displays one mission goal: an icon for a tile color or a tile type, a count label and a check
 * mark. A color other than Invalid shows a colored block; a target type shows an obstacle or tile
 * sprite. enableMisssion dims icon and label to 25% when off, and hiddenMission can swap in a gray
 * block. count switches between the number and the check. Awake starts it as a red-color target
 * with count 0.
 */
using UnityEngine;

public class MissionTargetObject : MonoBehaviour {

	public UISprite colorSprite;	//!< 색상 스프라이트
	public UISprite checkSprite;	//!< 체크 표시 스프라이트
	public UILabel countLabel;		//!< 수량 레이블
	
	private ETileColor mTargetColor;	//!< 목표의 색상 타입
	private ETileType mTargetType;		//!< 목표의 기물 타입
	
	private bool mEnableMission;	//!< 진행 중인 미션
	private bool mHiddenMission;	//!< 숨겨진 미션
	
	private int mCount;	//!< 수량
	
	private int blockWidth;	//!< 블록 가로 길이
	private int blockHeight;//!< 블록 세로 길이
	
	public ETileColor targetColor
	{
		get{ return mTargetColor; }
		set{
			mTargetColor = value;
			if( mTargetColor != ETileColor.Invalid )
			{
				resetColorSprite();
			}
		}
	}
	
	private void resetColorSprite()
	{
		int colorValue = (int)mTargetColor;
		
		string newSpriteName = string.Empty;
		
		// An enabled mission always shows its colored block. The gray block appears only when the
		// mission is both disabled and hidden.
		if( mEnableMission )
		{
			newSpriteName = "block_" + colorValue;
		}
		else if( mHiddenMission )
		{
			newSpriteName = "gray_block_2";
		}
		else
		{
			newSpriteName = "block_" + colorValue;
		}
		
		colorSprite.spriteName = newSpriteName;
		colorSprite.width = blockWidth;
		colorSprite.height = blockHeight;
	}
	
	public ETileType targetType
	{
		get{ return mTargetType; }
		set{
			mTargetType = value;
			if( mTargetType != ETileType.Normal )
			{
				resetTargetSprite();
			}
		}
	}
	
	private void resetTargetSprite()
	{
		string spriteName = null;
		
		// Types strictly between Normal_Max and Booster_Min take their sprite from the obstacle
		// source; all others use the tile sprite source.
		if( mTargetType > ETileType.Normal_Max && mTargetType < ETileType.Booster_Min )
		{
			spriteName = TileObsSprite.obsSrc(mTargetType);
		}
		else
		{
			spriteName = TileSprite.GetTileSpriteName(mTargetType);
		}
		
		colorSprite.spriteName = spriteName;
		colorSprite.width = blockWidth;
		colorSprite.height = blockHeight;
	}
	
	
	public bool enableMisssion
	{
		get{ return mEnableMission; }
		set{
			mEnableMission = value;
			
			if( mEnableMission )
			{
				colorSprite.alpha = 1;
				countLabel.alpha = 1;
			}
			else
			{
				colorSprite.alpha = 0.25f;
				countLabel.alpha = 0.25f;
			}
			
			if( mTargetColor != ETileColor.Invalid )
			{
				resetColorSprite();
			}
			else
			{
				resetTargetSprite();
			}
			
		}
	}
	
	
	public bool hiddenMission
	{
		set
		{
			mHiddenMission = value;
			
			if( mTargetColor != ETileColor.Invalid )
			{
				resetColorSprite();
			}
			else
			{
				resetTargetSprite();
			}
		}
	}
	
	public int count
	{
		get{ return mCount; }
		set
		{
			mCount = value;
			// For a color target, zero or less shows the check and hides the label. For a type
			// target the check stays hidden, the count is clamped to 0 and "0" is shown.
			if( value <= 0 )
			{
				if( mTargetColor != ETileColor.Invalid )
				{
					checkSprite.alpha = 1;
					countLabel.alpha = 0;
				}
				else
				{
					checkSprite.alpha = 0;
					countLabel.alpha = 1;
					
					mCount = 0;
					countLabel.text = mCount.ToString();
				}
			}
			else
			{
				checkSprite.alpha = 0;
				countLabel.alpha = 1;
				
				countLabel.text = mCount.ToString();
			}
		}
	}
	
	void Awake()
	{
		targetColor = ETileColor.Red;
		blockWidth = 32;
		blockHeight = 35;
		
		count = 0;
	}
	
	/// <summary>
	/// All three widgets shift by the same amount, so their layering relative to each other is
	/// kept.
	/// </summary>
	public void addDepth( int _addedValue )
	{
		colorSprite.depth += _addedValue;
		checkSprite.depth += _addedValue;
		countLabel.depth += _addedValue;
	}
	
}
