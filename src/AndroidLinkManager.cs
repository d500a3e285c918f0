/*
 * Gives static access to the current Android activity through a lazily created shared instance:
 * the constructor fetches UnityPlayer.currentActivity once, Call forwards a method name and
 * arguments to it, and context asks it for the application context.
 */
using UnityEngine;
using System;

public class AndroidLinkManager {

    static AndroidLinkManager singletonInstance;
    AndroidJavaObject androidObject;

    public AndroidLinkManager() {
        androidObject = null;

        // avoid manager is not running on debug.
        AndroidJavaClass javaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        if( javaClass != null ) {
            androidObject = javaClass.GetStatic<AndroidJavaObject>("currentActivity");
        }
    }

    public static AndroidLinkManager sharedManager {
        get {
            if( singletonInstance == null ) {
                singletonInstance = new AndroidLinkManager();
                if( singletonInstance == null ) { CGLog.Normal("AndroidLinkManager make FAIL."); }
            }
            return singletonInstance;
        }
    }

    public bool _call( String _method ,params System.Object[] _args ) {
        // Returns false without calling when no activity was obtained.
        if( androidObject == null ) { return false; }

        try {
            androidObject.Call(_method, _args);
            return true;
        } catch ( Exception e ) {
            CGLog.Warning("CANNOT FIND METHOD, " + e);
        }

        return false;
    }

    public static bool Call(String _method, params System.Object[] _args) {
        return sharedManager._call(_method, _args);
    }

    public AndroidJavaObject context 
    {
        get
        {
            // Null when no activity was obtained, so callers must check before use.
            if (androidObject == null)
                return null;
            return androidObject.Call<AndroidJavaObject>("getApplicationContext");
        }
    }
}
