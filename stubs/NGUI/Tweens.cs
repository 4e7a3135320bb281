// Stand-in for NGUI: UITweener and its tweens (position, alpha, scale, rotation, camera FOV and ortho size), run on simulated time.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Style
	{
		Once,
		PingPong,
	}

	/// The tween whose onFinished runs now.
	public static UITweener current;

	private bool m_bStarted;
	private float m_fStartTime;
	private float m_fFactor;
	private float m_fAmountPerDelta = 1000f;
	private float m_fDuration;
	private List<EventDelegate> m_lnRunning;

	public Style style = Style.Once;
	public float delay;
	public float duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();
	/// Kept as set (NGUI sends it callWhenFinished, which the game never names).
	public GameObject eventReceiver;

	private float amountPerDelta
	{
		get
		{
			if (m_fDuration != duration)
			{
				m_fDuration = duration;
				m_fAmountPerDelta = Mathf.Abs(duration > 0f ? 1f / duration : 1000f) * Mathf.Sign(m_fAmountPerDelta);
			}
			return m_fAmountPerDelta;
		}
	}

	private void Start()
	{
		Update();
	}

	private void Update()
	{
		if (!m_bStarted)
		{
			m_bStarted = true;
			m_fStartTime = Time.time + delay;
		}
		if (Time.time < m_fStartTime)
			return;
		m_fFactor += amountPerDelta * Time.deltaTime;
		if (style == Style.PingPong)
		{
			if (m_fFactor > 1f)
			{
				m_fFactor = 1f - (m_fFactor - Mathf.Floor(m_fFactor));
				m_fAmountPerDelta = -m_fAmountPerDelta;
			}
			else if (m_fFactor < 0f)
			{
				m_fFactor = -m_fFactor;
				m_fFactor -= Mathf.Floor(m_fFactor);
				m_fAmountPerDelta = -m_fAmountPerDelta;
			}
		}
		if (style == Style.Once && (duration == 0f || m_fFactor > 1f || m_fFactor < 0f))
		{
			m_fFactor = Mathf.Clamp01(m_fFactor);
			OnUpdate(m_fFactor, true);
			enabled = false;
			Finish();
		}
		else
			OnUpdate(Mathf.Clamp01(m_fFactor), false);
	}

	/// Runs onFinished with current set; one-shot delegates leave, the rest stay for the next run.
	private void Finish()
	{
		UITweener before = current;
		current = this;
		m_lnRunning = onFinished;
		onFinished = new List<EventDelegate>();
		EventDelegate.Execute(m_lnRunning);
		foreach (EventDelegate del in m_lnRunning)
			if (del != null && !del.oneShot)
				EventDelegate.Add(onFinished, del);
		m_lnRunning = null;
		current = before;
	}

	public void AddOnFinished(EventDelegate del)
	{
		EventDelegate.Add(onFinished, del);
	}

	public void RemoveOnFinished(EventDelegate del)
	{
		EventDelegate.Remove(onFinished, del);
		// a delegate that removes itself while onFinished runs does not come back
		EventDelegate.Remove(m_lnRunning, del);
	}

	public void SetOnFinished(EventDelegate.Callback del)
	{
		EventDelegate.Set(onFinished, del);
	}

	public void Play()
	{
		Play(true);
	}

	public void Play(bool bForward)
	{
		m_fAmountPerDelta = Mathf.Abs(amountPerDelta);
		if (!bForward)
			m_fAmountPerDelta = -m_fAmountPerDelta;
		enabled = true;
		Update();
	}

	public void PlayForward()
	{
		Play(true);
	}

	public void PlayReverse()
	{
		Play(false);
	}

	/// Back to the start of the current direction, waiting for the delay again.
	public void ResetToBeginning()
	{
		m_bStarted = false;
		m_fFactor = amountPerDelta < 0f ? 1f : 0f;
		OnUpdate(m_fFactor, false);
	}

	/// Sets the target at the given factor (0 = from, 1 = to).
	protected abstract void OnUpdate(float fFactor, bool bFinished);
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;
	public bool worldSpace;

	public Vector3 value
	{
		get { return worldSpace ? transform.position : transform.localPosition; }
		set
		{
			if (worldSpace)
				transform.position = value;
			else
				transform.localPosition = value;
		}
	}

	protected override void OnUpdate(float fFactor, bool bFinished)
	{
		value = from * (1f - fFactor) + to * fFactor;
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected override void OnUpdate(float fFactor, bool bFinished)
	{
		transform.localScale = from * (1f - fFactor) + to * fFactor;
	}
}

public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float fFactor, bool bFinished)
	{
		transform.localRotation = Quaternion.Euler(new Vector3(
			Mathf.Lerp(from.x, to.x, fFactor),
			Mathf.Lerp(from.y, to.y, fFactor),
			Mathf.Lerp(from.z, to.z, fFactor)));
	}
}

public class TweenAlpha : UITweener
{
	private float m_fValue = 1f;

	public float from = 1f;
	public float to = 1f;

	/// The widget or panel whose alpha moves.
	private UIRect Target()
	{
		UIRect rect = GetComponent<UIRect>();
		return rect != null ? rect : GetComponentInChildren<UIRect>();
	}

	public float value
	{
		get
		{
			UIRect rect = Target();
			return rect != null ? rect.alpha : m_fValue;
		}
		set
		{
			m_fValue = value;
			UIRect rect = Target();
			if (rect != null)
				rect.alpha = value;
		}
	}

	protected override void OnUpdate(float fFactor, bool bFinished)
	{
		value = Mathf.Lerp(from, to, fFactor);
	}
}

public class TweenFOV : UITweener
{
	public float from = 45f;
	public float to = 45f;

	// the field of view of the camera on this object
	protected override void OnUpdate(float fFactor, bool bFinished)
	{
		Camera cam = GetComponent<Camera>();
		if (cam != null)
			cam.fieldOfView = from * (1f - fFactor) + to * fFactor;
	}
}

public class TweenOrthoSize : UITweener
{
	public float from = 1f;
	public float to = 1f;

	// the orthographic size of the camera on this object
	protected override void OnUpdate(float fFactor, bool bFinished)
	{
		Camera cam = GetComponent<Camera>();
		if (cam != null)
			cam.orthographicSize = from * (1f - fFactor) + to * fFactor;
	}
}
