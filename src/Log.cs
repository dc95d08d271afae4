/*
 * Static logging gate: nothing is written until SetDebug(true). E and M append the current stack
 * trace, and W does not.
 */
using UnityEngine;
using System;

public class Log {
	static bool isShow = false;
	public static void E(string log)
	{
		if (isShow) {
			UnityEngine.Debug.LogError (log	+ "\n" + Environment.StackTrace);
		}
	}

	public static void M(string log)
	{
		if (isShow) {
			UnityEngine.Debug.LogWarning (log	+ "\n" + Environment.StackTrace);
		}
	}

	public static void W(string log)
	{
		if (isShow) {
			UnityEngine.Debug.LogWarning (log);
		}
	}

	public static void SetDebug(bool isDebug)
	{
		isShow = isDebug;
	}
	
}
