/*
 * Forwards Java method calls to the current Android activity, which is fetched from the
 * UnityPlayer class once and then reused from a static cache.
 */
using UnityEngine;

class AndroidInterface
{
	private static AndroidJavaObject MainAndroidActivity = null;
	
	public static void Call(string methodName, params object[] args)
	{
		CacheAndroidActivity();
		MainAndroidActivity.Call(methodName,args);
	}
	
	private static void CacheAndroidActivity()
	{
		if( MainAndroidActivity != null )
			return;
		
		AndroidJavaClass jclass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		MainAndroidActivity = jclass.GetStatic<AndroidJavaObject>("currentActivity");	
	}
}
