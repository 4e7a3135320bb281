// Stand-in for NGUI: EventDelegate, a callback that a widget calls, and the lists widgets keep of them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Holds either a direct callback or a component with a method name, and its static helpers run,
/// set, add and remove such entries in widget lists, skipping duplicates. Running a list calls each
/// entry in order and drops one-shot entries after they run.
/// </summary>
public class EventDelegate
{
	public delegate void Callback();

	private Callback m_callback;
	private MonoBehaviour m_target;
	private string m_sMethodName;

	/// Removed from its list after it has run once.
	public bool oneShot;

	public EventDelegate(Callback callback)
	{
		m_callback = callback;
	}

	/// A method of a component, by name (as set in the inspector).
	public EventDelegate(MonoBehaviour target, string sMethodName)
	{
		m_target = target;
		m_sMethodName = sMethodName;
	}

	public void Execute()
	{
		if (m_callback != null)
		{
			m_callback();
			return;
		}
		if (m_target == null || string.IsNullOrEmpty(m_sMethodName))
			return;
		for (Type t = m_target.GetType(); t != null; t = t.BaseType)
		{
			// Only methods with no parameters are found here, unlike NGUI, whose delegates can
			// also pass parameters.
			MethodInfo m = t.GetMethod(m_sMethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
			if (m == null)
				continue;
			object result;
			try
			{
				result = m.Invoke(m_target, null);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return;
			}
			// a coroutine handler starts as a coroutine, as NGUI does
			if (result is IEnumerator)
				m_target.StartCoroutine((IEnumerator)result);
			return;
		}
		Debug.LogWarning("EventDelegate: no method " + m_target.GetType().Name + "." + m_sMethodName);
	}

	private bool Same(Callback callback)
	{
		return m_callback != null && m_callback == callback;
	}

	private bool Same(EventDelegate other)
	{
		if (other == null)
			return false;
		if (m_callback != null || other.m_callback != null)
			return m_callback == other.m_callback;
		return m_target == other.m_target && m_sMethodName == other.m_sMethodName;
	}

	#region Lists

	/// Runs every delegate of the list; one-shot ones leave it.
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null)
			return;
		for (int i = 0; i < list.Count;)
		{
			EventDelegate del = list[i];
			if (del != null)
			{
				del.Execute();
				if (i >= list.Count)
					break;
				if (list[i] != del)
					continue;
				if (del.oneShot)
				{
					list.RemoveAt(i);
					continue;
				}
			}
			++i;
		}
	}

	public static EventDelegate Set(List<EventDelegate> list, Callback callback)
	{
		if (list == null)
			return null;
		EventDelegate del = new EventDelegate(callback);
		list.Clear();
		list.Add(del);
		return del;
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		return Add(list, callback, false);
	}

	/// Adds the callback unless the list holds it already.
	public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool bOneShot)
	{
		if (list == null)
		{
			Debug.LogWarning("Attempting to add a callback to a list that's null");
			return null;
		}
		foreach (EventDelegate del in list)
			if (del != null && del.Same(callback))
				return del;
		EventDelegate added = new EventDelegate(callback);
		added.oneShot = bOneShot;
		list.Add(added);
		return added;
	}

	public static void Add(List<EventDelegate> list, EventDelegate ev)
	{
		if (list == null || ev == null)
			return;
		foreach (EventDelegate del in list)
			if (del != null && del.Same(ev))
				return;
		EventDelegate copy = ev.m_callback != null ? new EventDelegate(ev.m_callback) : new EventDelegate(ev.m_target, ev.m_sMethodName);
		copy.oneShot = ev.oneShot;
		list.Add(copy);
	}

	public static bool Remove(List<EventDelegate> list, Callback callback)
	{
		if (list == null)
			return false;
		for (int i = 0; i < list.Count; ++i)
			if (list[i] != null && list[i].Same(callback))
			{
				list.RemoveAt(i);
				return true;
			}
		return false;
	}

	public static bool Remove(List<EventDelegate> list, EventDelegate ev)
	{
		if (list == null)
			return false;
		for (int i = 0; i < list.Count; ++i)
			if (list[i] != null && list[i].Same(ev))
			{
				list.RemoveAt(i);
				return true;
			}
		return false;
	}

	#endregion
}
