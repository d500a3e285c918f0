/*
 * Lazily created shared holder for the stop-motion timing: 15 frames per second, exposed as the
 * length of one frame.
 */
using UnityEngine;

public class StopMotionManager
{
    private static StopMotionManager singletonInstance = null;

    public static StopMotionManager sharedManager
    {
        get
        {
            // The instance is created on first access. There is no locking, so first use is
            // expected to happen from a single thread such as Unity's main thread.
            if (StopMotionManager.singletonInstance == null)
            {
                StopMotionManager.singletonInstance = new StopMotionManager();
                if (null == StopMotionManager.singletonInstance)
                {
                    CGLog.Normal("StopMotionManager make FAIL.");
                }
            }
            
            return singletonInstance;
        }
    }
    
    private int frame;
    public float frameTime
    {
        get
        {
            return mFrameTime;
        }
    }
    
    private float mFrameTime;
    
	public StopMotionManager()
	{
        frame = 15;
        // Fifteen frames give a frame time of 1 / 15, about 0.0667 seconds.
        mFrameTime = 1f / frame;
    }
}
