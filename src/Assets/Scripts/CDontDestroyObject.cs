/*
 * Keeps one persistent instance: a duplicate found in Awake destroys its own GameObject, while the
 * first survives scene loads.
 */
using System;
using UnityEngine;

public class CDontDestroyObject : MonoBehaviour
{
	void Awake()
	{
		UnityEngine.Object [] objs			= FindObjectsOfType (GetType ());
		if (objs.Length > 1)
		{
			DestroyObject(gameObject);
		}
		else
		{
			DontDestroyOnLoad (this);
		}
	}

	void Start()
	{
	}

	void Update()
	{
	}

	void DestroyObject(GameObject DelObject)
	{
		Destroy(DelObject);
	}
}
