/*
 * Static helpers that create a new GameObject carrying a given component, named after the type or
 * a given name, and turn an exception into text with its type, message and stack trace, optionally
 * following inner exceptions.
 */
using System;
using UnityEngine;

public static class Util 
{
	/// <summary>
	/// 型名のGameObjectを作成し、コンポーネントを追加する
	/// </summary>
	/// <returns>
	/// The component.
	/// </returns>
	public static T CreateComponent<T> ()
		where T : Component
	{
		// Uses the short type name, so CreateComponent<StoreKit>() makes an object named
		// "StoreKit".
		return	CreateComponent<T> (typeof (T).Name) ;
	}
	
	/// <summary>
	/// 指定名のGameObjectを作成し、コンポーネントを追加する
	/// </summary>
	public static T CreateComponent<T> (string sName)
		where T : Component
	{
		GameObject	go = new GameObject () ;
		go.name = sName ;
		
		return	go.AddComponent<T> () ;
	}
	
	/// <summary>
	/// Exceptionを、文字列にして返却する
	/// </summary>
	/// <param name="ex">Ex.</param>
	/// <returns>変換された文字列</returns>
	public static string ToString (Exception ex, bool bRecursive) 
	{
		if (null == ex)
		{
			return	null ;
		}
		
		// Format is "[Type: message]", a newline, then the stack trace; a null stack trace leaves
		// that part empty.
		string	sException = string.Format ("[{0}: {1}]{2}{3}", ex.GetType ().ToString (), ex.Message, Environment.NewLine, ex.StackTrace) ;
		if (bRecursive  &&  (null != ex.InnerException))
		{
			// Recursion appends each inner exception after a newline, outermost first, until
			// InnerException is null.
			sException += Environment.NewLine + ToString (ex.InnerException, bRecursive) ;
		}
		
		return	sException ;
	}
}
