/*
 * Holds the drag duration in a lazily created shared instance and gives static delays used around
 * bomb blasts and scoring, which depend on whether the stage has a move limit.
 */
using UnityEngine;

// 시간제어
public class TimeManager {
    static TimeManager singletonInstance;
    float mDragTime;

    public TimeManager() {
        setDragTime(EDragTimeType.NormalDrag);
    }
    public static TimeManager sharedManager {
        get {
            if (singletonInstance == null) {
                singletonInstance = new TimeManager();
                if (singletonInstance == null) {
                    CGLog.Normal("TimeManager make FAIL.");
                }
            }
            return singletonInstance;
        }
    }

    // 드래그 소요시간
    public float dragTime {
        get {
            return mDragTime;
        }
    }
    public void setDragTime(EDragTimeType _type) {	   
        // Every type other than AIDrag, including NormalDrag set by the constructor, gets 0.18.
        float dragTime = 0.18f;
        switch (_type) {
            case EDragTimeType.AIDrag:
            dragTime = 0.54f;
            break;
        }
        mDragTime = dragTime;
    }

    /// <summary> 폭탄 폭파 후 타일 이동까지 타임. </summary>
    public static float afterBombTimeValue {
        get {
            MapData mapData = GameManager.mapData;
            if (mapData == null) {
                return 1f;
            }
            // With no map data or a positive move limit the delay is 1; otherwise the shorter
            // value is used, the same rule as scoringTimeValue.
            if (GameManager.Instance.getMoveCountLimit() > 0) {
                return 1f;
            }
            return 0.4f;
        }
    }

    /// <summary> 타일 이동 후 스코어 계산 체크까지 타임. </summary>
    public static float scoringTimeValue {
        get {
            MapData mapData = GameManager.mapData;
            if (mapData == null) {
                return 1;
            }
            if (GameManager.Instance.getMoveCountLimit() > 0) {
                return 1f;
            }
            return 0.54f;
        }
    }
}
