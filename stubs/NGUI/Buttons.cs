// Stand-in for NGUI: UIButtonColor, UIButton, UIEventTrigger, UIToggle and UICamera (clicks run the onClick/onChange lists).
using System.Collections.Generic;
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
	// the states the game sets: no pointer hovers or presses here
	public enum State
	{
		Normal,
		Disabled,
	}

	private bool m_bDefaultColorSet;
	private Color m_defaultColor = Color.white;
	protected State m_state = State.Normal;

	public Color disabledColor = Color.grey;

	/// The colour of the widget in the normal state (taken from the widget until set).
	public Color defaultColor
	{
		get
		{
			if (!m_bDefaultColorSet)
			{
				UIWidget w = TargetWidget();
				if (w != null)
					return w.color;
			}
			return m_defaultColor;
		}
		set
		{
			m_defaultColor = value;
			m_bDefaultColorSet = true;
			SetState(m_state, true);
		}
	}

	/// The widget on this object, without making one.
	protected UIWidget TargetWidget()
	{
		foreach (UIWidget w in GetComponents<UIWidget>())
			return w;
		return null;
	}

	public virtual void SetState(State state, bool bImmediate)
	{
		UIWidget w = TargetWidget();
		if (w != null && !m_bDefaultColorSet)
		{
			m_defaultColor = w.color;
			m_bDefaultColorSet = true;
		}
		m_state = state;
		if (w == null)
			return;
		w.color = state == State.Disabled ? disabledColor : m_defaultColor;
	}
}

public class UIButton : UIButtonColor
{
	/// The button whose onClick runs now.
	public static UIButton current;

	private bool m_bColliderEnabled = true;
	private string m_sNormalSprite;

	public List<EventDelegate> onClick = new List<EventDelegate>();
	// the game sets the hover and pressed sprites too; nothing hovers or presses
	public string hoverSprite;
	public string pressedSprite;
	public string disabledSprite;

	/// Clickable: the component is enabled and its collider is on.
	public bool isEnabled
	{
		get { return enabled && m_bColliderEnabled; }
		set
		{
			if (isEnabled == value)
				return;
			m_bColliderEnabled = value;
			if (value && !enabled)
				enabled = true;
			SetState(value ? State.Normal : State.Disabled, false);
		}
	}

	public string normalSprite
	{
		get
		{
			if (m_sNormalSprite == null)
			{
				UISprite sprite = TargetSprite();
				if (sprite != null)
					return sprite.spriteName;
			}
			return m_sNormalSprite;
		}
		set
		{
			if (m_sNormalSprite == null)
			{
				UISprite sprite = TargetSprite();
				if (sprite != null)
					m_sNormalSprite = sprite.spriteName;
			}
			m_sNormalSprite = value;
			if (m_state == State.Normal)
				SetSprite(value);
		}
	}

	private UISprite TargetSprite()
	{
		return TargetWidget() as UISprite;
	}

	private void SetSprite(string sSprite)
	{
		UISprite sprite = TargetSprite();
		if (sprite != null && !string.IsNullOrEmpty(sSprite))
			sprite.spriteName = sSprite;
	}

	public override void SetState(State state, bool bImmediate)
	{
		UISprite sprite = TargetSprite();
		if (m_sNormalSprite == null && sprite != null)
			m_sNormalSprite = sprite.spriteName;
		base.SetState(state, bImmediate);
		SetSprite(state == State.Disabled ? disabledSprite : m_sNormalSprite);
	}

	/// A click, as NGUI delivers it: runs onClick with current set to this button.
	public void OnClick()
	{
		if (!isEnabled)
			return;
		UIButton before = current;
		current = this;
		EventDelegate.Execute(onClick);
		current = before;
	}
}

public class UIEventTrigger : MonoBehaviour
{
	/// The trigger whose list runs now.
	public static UIEventTrigger current;

	public List<EventDelegate> onClick = new List<EventDelegate>();
	public List<EventDelegate> onPress = new List<EventDelegate>();
	public List<EventDelegate> onRelease = new List<EventDelegate>();

	private void Run(List<EventDelegate> list)
	{
		UIEventTrigger before = current;
		current = this;
		EventDelegate.Execute(list);
		current = before;
	}

	public void OnClick()
	{
		Run(onClick);
	}

	/// A touch going down (onPress) or up (onRelease).
	public void OnPress(bool bPressed)
	{
		Run(bPressed ? onPress : onRelease);
	}
}

public class UIToggle : MonoBehaviour
{
	/// The toggle whose onChange runs now.
	public static UIToggle current;

	private bool m_bStarted;
	private bool m_bActive;
	private bool m_bStartsActive;

	public List<EventDelegate> onChange = new List<EventDelegate>();
	/// The inspector's group: one toggle of a group turned on turns the others off; a click does not turn it off.
	public int group;

	/// Set before Start, it is the starting state (onChange runs with it at Start, as NGUI does).
	public bool value
	{
		get { return m_bStarted ? m_bActive : m_bStartsActive; }
		set
		{
			if (!m_bStarted)
				m_bStartsActive = value;
			else if (group == 0 || value)
				Set(value);
		}
	}

	private void Start()
	{
		m_bActive = !m_bStartsActive;
		m_bStarted = true;
		Set(m_bStartsActive);
	}

	private void Set(bool bState)
	{
		if (m_bActive == bState)
			return;
		if (bState && group != 0)
			foreach (UIToggle other in FindObjectsOfType<UIToggle>())
				if (other != this && other.group == group)
					other.Set(false);
		m_bActive = bState;
		UIToggle before = current;
		current = this;
		EventDelegate.Execute(onChange);
		current = before;
	}

	/// A click flips the toggle.
	public void OnClick()
	{
		if (enabled)
			value = !value;
	}
}

public class UICamera : MonoBehaviour
{
	/// The UI object under the touch; none in this stand-in unless the host sets one.
	public static GameObject hoveredObject;
}
