using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Resource util.
/// </summary>
public static class ResourceUtil
{
	/// <summary>
	/// Folder_root
	/// </summary>
	public const string		kFolder_Root = "AllStars" ;

	
	/// <summary>
	/// Load the specified resource.
	/// </summary>
	/// <returns>
	/// The T.
	/// </returns>
	/// <param name='sPath'>
	/// Path.
	/// </param>
	public static T Load<T> (string sPath)
		where T : UnityEngine.Object
	{
		// Paths are relative to Resources/AllStars, e.g. "Config/Config-System" loads
		// AllStars/Config/Config-System.
		return	Resources.Load<T> (string.Format ("{0}/{1}", kFolder_Root, sPath)) ;
	}

	/// <summary>
	/// Load the specified sName.
	/// </summary>
	public static TextAsset LoadConfig (string sName)
	{
		// Returns null when the asset is missing.
		return	Load<TextAsset> (string.Format ("{0}/{1}", "Config", sName)) ;
	}
}
