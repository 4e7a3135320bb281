/*
 * Stands in for UnityEngine.Debug across the project, because this class sits in the global
 * namespace and so unqualified Debug calls bind to it. Each method carries
 * Conditional("UNITY_EDITOR"), so the compiler drops every call to it, argument evaluation
 * included, whenever that symbol is undefined. isDebugBuild is a property and is never dropped.
 * Every method passes through to its UnityEngine.Debug counterpart, except Assert, which throws
 * instead.
 */
using UnityEngine;

public static class Debug
{
	#region Properties

	public static bool isDebugBuild
	{
		get { return UnityEngine.Debug.isDebugBuild; }
	}

	#endregion Properties

	#region Methods

	/// <summary>
	/// Argument expressions are skipped along with the call in stripped builds, so any side effects
	/// in them are lost there.
	/// </summary>
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	public static void Log(object message)
	{
		UnityEngine.Debug.Log(message);
	}

	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	public static void Log(object message, Object context)
	{
		UnityEngine.Debug.Log(message, context);
	}

	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	public static void LogError(object message)
	{
		UnityEngine.Debug.LogError(message);
	}

	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	public static void LogError(object message, Object context)
	{
		UnityEngine.Debug.LogError(message, context);
	}

	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	public static void LogWarning(object message)
	{
		// Here ToString is called on the message before forwarding, so a null message raises
		// NullReferenceException.
		UnityEngine.Debug.LogWarning(message.ToString());
	}

	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	public static void LogWarning(object message, Object context)
	{
		UnityEngine.Debug.LogWarning(message.ToString(), context);
	}

	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	public static void Break()
	{
		UnityEngine.Debug.Break();
	}

	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	public static void DrawLine(Vector3 start, Vector3 end, Color color = new Color(), float duration = 0.0f, bool depthTest = true)
	{
		UnityEngine.Debug.DrawLine(start, end, color, duration, depthTest);
	}

	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	public static void DrawRay(Vector3 start, Vector3 dir, Color color = new Color(), float duration = 0.0f, bool depthTest = true)
	{
		UnityEngine.Debug.DrawRay(start, dir, color, duration, depthTest);
	}

	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	public static void Assert(bool condition)
	{
		// A false condition throws a plain System.Exception with no message, and only where
		// UNITY_EDITOR is defined.
		if (condition == false)
		{
			throw new System.Exception();
		}
	}

	#endregion Methods
}
