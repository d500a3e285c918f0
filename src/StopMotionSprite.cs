/*
 * Plays a frame-by-frame animation on the UISprite of the same object by swapping its sprite name
 * on a timer. startAnimation builds an index list, in order or shuffled, and schedules
 * nextAnimation. nextAnimation then schedules itself with Invoke every frameTime seconds, taking
 * the name from currentSpriteName and resizing the sprite at each step. frameCount and
 * randomAnimation are read when the list is built, so set them before startAnimation. The optional
 * message receiver is told when playback begins and ends.
 */
using System.Collections.Generic;
using UnityEngine;

public class StopMotionSprite : MonoBehaviour
{
	private UISprite sprite;
	private List<int> indexList;
	/// <summary>
	/// Set only at the end of Awake, after a UISprite was found; startAnimation waits on it.
	/// </summary>
	private bool callAwake;
	
	// 구동 변수
	int mFrameCount;					// 총 FRAME 수
	int currentFrame;					// 현재 FRAME
	float mFrameTime;					// FRAME 간 간격
	bool mIsRepeat;						// 반복 재생
    string mNameFormat;

	int mForceWidth;
	int mForceHeight;
	
	bool mRandomAnimation;

	GameObject mMessageReceiver;		// 재생 관련 메시지를 받을 오브젝트

	void Awake()
	{
		// stopmotion을 적용할 스프라이트
		sprite = gameObject.GetComponent<UISprite>();
		
		if (sprite==null)
		{
			CGLog.Error("ATTACH THIS COMPONENT TO UISprite");
			return;
		}
		
		// 기본 프레임 레이트
		mFrameTime = ( 1.0f / 60.0f );
		
		// 초기화
		currentFrame = 0;
		mForceWidth = mForceHeight = 0;
		
		indexList = new List<int>();
		
		callAwake = true;
	}

	#region ===============================================	PROPERTY

	public int frameCount{
		get { return mFrameCount; }
		set { mFrameCount = value; }
	}
	
	public float frameTime{
		get { return mFrameTime; }
		set { mFrameTime = value; }
	}
	
	public bool isRepeat{
		get { return mIsRepeat; }
		set { mIsRepeat = value; }
	}
	
    public string nameFormat{
        set { mNameFormat = value; }
        
    }
    
    /// <summary>
    /// Builds names such as "fire_3" from format "fire" and index 3; an empty format gives just
    /// "3", and a null format gives an empty name.
    /// </summary>
    string currentSpriteName{
        get { 
            if(mNameFormat == null) return string.Empty;
            
            string spriteName = mNameFormat;
            if(!spriteName.Equals(string.Empty))
            spriteName += "_";
            spriteName += indexList[currentFrame];
            
            return spriteName; }
    }

	public int forceWidth{
		set { mForceWidth = value; }
	}
	
	public int forceHeight{
		set { mForceHeight = value; }
	}

	public bool randomAnimation{
		set { mRandomAnimation = value; }
	}

	public GameObject messageReceiver{
		get { return mMessageReceiver; }
		set { mMessageReceiver = value; }
	}
	#endregion

	public void startAnimation()
	{
		// Called before Awake has finished, it retries every 0.5 seconds; when Awake found no
		// UISprite the flag stays false and the retries go on.
		if (!callAwake)
		{
			this.Invoke("startAnimation", 0.5f);
			return;
		}
	
		if (mMessageReceiver!=null) 
		{
			// SEND START!!!
			mMessageReceiver.SendMessage("stopMotionBegan");
		}
		
		makeIndexList();
		
		this.Invoke("nextAnimation", mFrameTime);
	}
	
	void makeIndexList()
	{
	    if(indexList == null)
	    return;
	    
		indexList.Clear();
		
		int i;

		for (i = 0; i < mFrameCount; i++) {
			int index = i;
			
			indexList.Add(index);
		}
		
		if(mRandomAnimation){
			// Shuffles in place by swapping each slot, from the end, with a random slot at or
			// before it; Random.Range's integer form excludes i, so with 3 frames the last slot
			// swaps with index 0, 1 or 2.
			for(i = mFrameCount; i > 0; i--)
			{
				int tempIndex1 = indexList[i-1];
				int index = Random.Range(0, i);
				int tempIndex2 = indexList[index];
				indexList[i-1] = tempIndex2;
				indexList[index] = tempIndex1;
			}
		}
	}

	public void pauseAnimation()
	{
		// CancelInvoke with no name stops the pending nextAnimation and any startAnimation retry,
		// and keeps currentFrame and the index list as they are.
		this.CancelInvoke();
	}
	
	
	public void stopAnimation()
	{
		this.CancelInvoke();
		
		indexList.Clear();
		
		if (mMessageReceiver!=null) 
		{
			// SEND END!!!
			mMessageReceiver.SendMessage("stopMotionEnded");
		}
		
	}
	
	
	void nextAnimation()
	{
		currentFrame++;
		
		// SPRITE가 범위를 벗어나면 END
		if (currentFrame >= frameCount)
		{
		    // Repeating rebuilds the list, so a random animation gets a new order on each loop.
		    if(mIsRepeat){
		        makeIndexList();
		        currentFrame = 0;
		    }
		    else{
				stopAnimation();
				return;
			}
		}
		
        sprite.spriteName = currentSpriteName;

		// resizing
		if (mForceWidth>0 && mForceHeight>0) {
			sprite.width = mForceWidth;
			sprite.height = mForceHeight;
		}
		else {
			sprite.MakePixelPerfect();
		}
		
		// 다시 예약
		this.Invoke("nextAnimation", mFrameTime);
	}
	
	void OnDestroy()
	{
		CancelInvoke("nextAnimation");
	}
}
