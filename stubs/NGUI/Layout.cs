// Stand-in for NGUI: UIGrid, UIPanel, UIScrollView, SpringPanel and UIAnchor (layout of transforms; nothing is drawn).
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;

	private void Start()
	{
		Reposition();
	}

	/// The active children, in order.
	private List<Transform> GetChildList()
	{
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < transform.childCount; ++i)
		{
			Transform t = transform.GetChild(i);
			if (t.gameObject.activeSelf)
				list.Add(t);
		}
		return list;
	}

	public Transform GetChild(int nIndex)
	{
		List<Transform> list = GetChildList();
		return nIndex >= 0 && nIndex < list.Count ? list[nIndex] : null;
	}

	public void AddChild(Transform trans)
	{
		if (trans == null)
			return;
		trans.parent = transform;
		Reposition();
	}

	/// Lays the active children out in rows of maxPerLine cells (one row when 0), left to right, top down.
	public void Reposition()
	{
		int x = 0;
		int y = 0;
		foreach (Transform t in GetChildList())
		{
			float fDepth = t.localPosition.z;
			t.localPosition = new Vector3(cellWidth * x, -cellHeight * y, fDepth);
			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				++y;
			}
		}
	}
}

public class UIPanel : UIRect
{
	public delegate void OnClippingMoved(UIPanel panel);

	private float m_fAlpha = 1f;
	private Vector2 m_clipOffset = Vector2.zero;

	public int depth;
	public Vector4 baseClipRegion = new Vector4(0f, 0f, 300f, 200f);
	public Vector2 clipSoftness = new Vector2(4f, 4f);
	public OnClippingMoved onClipMove;

	public override float alpha
	{
		get { return m_fAlpha; }
		set { m_fAlpha = Mathf.Clamp01(value); }
	}

	/// Moving the clip region tells onClipMove.
	public Vector2 clipOffset
	{
		get { return m_clipOffset; }
		set
		{
			if (m_clipOffset == value)
				return;
			m_clipOffset = value;
			if (onClipMove != null)
				onClipMove(this);
		}
	}

	/// Rebuilds the draw calls in NGUI; nothing is drawn here.
	public void Refresh()
	{
	}
}

public class UIScrollView : MonoBehaviour
{
	public bool disableDragIfFits;
}

/// Springs a panel's position towards a target, moving its clip offset the other way.
public class SpringPanel : MonoBehaviour
{
	public Vector3 target;
	public float strength = 10f;

	public static SpringPanel Begin(GameObject go, Vector3 pos, float fStrength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null)
			sp = go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = fStrength;
		sp.enabled = true;
		return sp;
	}

	private void Update()
	{
		float fDelta = Mathf.Min(Time.deltaTime, 1f);
		int nMs = Mathf.RoundToInt(fDelta * 1000f);
		float fFactor = 1f - (float)Math.Pow(1f - Mathf.Clamp01(0.001f * strength), nMs);
		Vector3 before = transform.localPosition;
		Vector3 after = Vector3.Lerp(before, target, fFactor);
		if ((after - target).sqrMagnitude < 0.01f)
		{
			after = target;
			enabled = false;
		}
		transform.localPosition = after;
		UIPanel panel = GetComponent<UIPanel>();
		if (panel != null)
		{
			Vector3 offset = after - before;
			panel.clipOffset = new Vector2(panel.clipOffset.x - offset.x, panel.clipOffset.y - offset.y);
		}
	}
}

public class UIAnchor : MonoBehaviour
{
	/// Offset relative to the screen size (a field, as the code sets .x on it).
	public Vector2 relativeOffset = Vector2.zero;
}
