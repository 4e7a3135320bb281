using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

public class Config 
{
	private static Config									s_instance									= null;    

	/// <summary>
	/// These defaults stay in effect when Config-System is missing.
	/// </summary>
	private bool											m_bIsNativeBuild											= false ;
	private string											m_sMode											=  "STUDIO";
	private List<string>									m_chatForbiddenWords									= new List<string>();


	private Config() 
	{
	}
	
	/// <summary>
	/// Gets or sets the mode.
	/// </summary>
	/// <value>
	/// The mode.
	/// </value>
	public string mode 
	{
		get 
		{
			return m_sMode;
		}
		set 
		{
			m_sMode = value;
		}
	}
	
	/// <summary>
	/// Gets or sets a value indicating whether this <see cref="Config"/> is native build.
	/// </summary>
	/// <value>
	/// <c>true</c> if is native build; otherwise, <c>false</c>.
	/// </value>
	public bool isNativeBuild 
	{
		get 
		{
			return m_bIsNativeBuild;
		}
		set 
		{
			m_bIsNativeBuild = value;
		}
	}
	
	// チャットの禁止ワード配列の要素数
	public int chatForbiddenWordCount
	{
		get
		{
			return	m_chatForbiddenWords.Count ;
		}
	}
	
	/// <summary>
	/// チャット禁止ワード配列の要素
	/// </summary>
	/// <returns>
	/// チャット禁止ワード
	/// </returns>
	/// <param name='nIndex'>
	/// 配列内のインデックス
	/// </param>
	public string ChatForbiddenWordAt (int nIndex)
	{
		// No bounds check: an index outside 0 to chatForbiddenWordCount-1 throws
		// ArgumentOutOfRangeException.
		return	m_chatForbiddenWords [nIndex] ;
	}
	
	/// <summary>
	/// チャット禁止ワード配列の列挙
	/// </summary>
	/// <returns>
	/// The chat forbidden words.
	/// </returns>
	public IEnumerable<string> EnumerateChatForbiddenWords ()
	{
		// Returns the live list, so callers see later additions.
		return	m_chatForbiddenWords ;
	}
	
	
	/// <summary>
	/// Init this instance.
	/// </summary>
	public void Init() 
	{
		// Words are appended without clearing the list. Duplicates are skipped, so calling Init
		// again adds nothing already loaded.
		LoadConfigSystem () ;
		
		LoadConfigChatForbiddenWorrds () ;
	}


	/// <summary>
	/// ロード：サーバ情報
	/// </summary>
	private void LoadConfigSystem ()
	{
		XElement	xeXml = LoadConfigXml ("Config-System") ;
		if (null == xeXml)
		{
			return ;
		}
		
		LoadConfigSystem_Config (xeXml) ;
	}
	/// <summary>
	/// ロード：サーバ情報
	/// </summary>
	private void LoadConfigSystem_Config (XElement xeConfig)
	{
		// A missing mode attribute sets mode to null. A missing isNativeBuild makes bool.Parse
		// throw after mode has already been overwritten.
		m_sMode = (string) xeConfig.Attribute ("mode") ;
		m_bIsNativeBuild = bool.Parse ((string) xeConfig.Attribute ("isNativeBuild")) ;
	}

	/// <summary>
	/// ロード：チャット禁止ワードリスト
	/// </summary>
	private void LoadConfigChatForbiddenWorrds ()
	{
		XElement	xeXml = LoadConfigXml ("Config-ChatForbiddenWords") ;
		if (null == xeXml)
		{
			return ;
		}
		
		LoadConfigChatForbiddenWorrds_Config (xeXml) ;
	}
	
	/// <summary>
	/// ロード：チャット禁止ワードリスト
	/// </summary>
	/// <param name='xeConfig'>
	/// Xe config.
	/// </param>
	private void LoadConfigChatForbiddenWorrds_Config (XElement xeConfig)
	{
		// Only direct children named chatForbiddenWord are read; other elements are ignored.
		foreach (XElement xeWord in xeConfig.Elements ("chatForbiddenWord"))
		{
			LoadConfigChatForbiddenWorrds_ChatForbiddenWorrd (xeWord) ;
		}
	}
	
	/// <summary>
	/// ロード：チャット禁止ワード
	/// </summary>
	/// <param name='xeWord'>
	/// Xe word.
	/// </param>
	private void LoadConfigChatForbiddenWorrds_ChatForbiddenWorrd (XElement xeWord)
	{
		string	sText = (string) xeWord.Attribute ("text") ;
		if (string.IsNullOrEmpty (sText))
		{
			// テキスト属性に問題がある場合は、読み込みしない。
			return ;
		}
		
		if (m_chatForbiddenWords.Contains (sText))
		{
			// 同じのがあったら、読み込みしない。
			return ;
		}
		
		m_chatForbiddenWords.Add (sText) ;
	}
	
	/// <summary>
	/// Gets the instance.
	/// </summary>
	/// <value>
	/// The instance.
	/// </value>
	public static Config instance 
	{
		get 
		{
			// Created on first access without loading anything; Init must be called before
			// settings are read.
			if(s_instance == null) 
			{
				s_instance = new Config();
			}
			
			return s_instance;
		}
	}

	/// <summary>
	/// Loads the config xml.
	/// </summary>
	public static XElement LoadConfigXml (string sName)
	{
		// Null when the resource does not exist, so each caller skips that file and keeps its
		// defaults.
		TextAsset	uta = ResourceUtil.LoadConfig (sName) ;
		if (null == uta)
		{
			return	null ;
		}
		
		StringReader	sr = new StringReader (uta.text) ;
		
		XElement	xeXml = null ;
		try
		{
			// Malformed XML throws here, and the finally block still closes the reader.
			xeXml = XElement.Load (sr) ;
		}
		finally
		{
			sr.Close () ;
			sr = null ;
		}
		
		// The root element must be named config, or InvalidDataException is thrown.
		if ("config" != xeXml.Name.LocalName)
		{
			throw new InvalidDataException () ;
		}
		
		return	xeXml ;
	}
}

/// <summary>
/// Invalid data exception.
/// </summary>
public class InvalidDataException : System.Exception
{
	/// <summary>
	/// Initializes a new instance of the <see cref="InvalidDataException"/> class.
	/// </summary>
	public InvalidDataException ()
	{
	}
	
	/// <summary>
	/// Initializes a new instance of the <see cref="InvalidDataException"/> class.
	/// </summary>
	/// <param name='sMessage'>
	/// S message.
	/// </param>
	public InvalidDataException (string sMessage) : base (sMessage)
	{
	}
	
	/// <summary>
	/// Initializes a new instance of the <see cref="InvalidDataException"/> class.
	/// </summary>
	/// <param name='sMessage'>
	/// S message.
	/// </param>
	/// <param name='innerException'>
	/// Inner exception.
	/// </param>
	public InvalidDataException (string sMessage, System.Exception innerException) : base (sMessage, innerException)
	{
	}
}
