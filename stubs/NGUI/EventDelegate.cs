// Stand-in for NGUI: EventDelegate, a callback that a widget calls.
using System.Collections.Generic;

public class EventDelegate
{
	public delegate void Callback();

	private Callback m_callback;

	public EventDelegate(Callback callback)
	{
		m_callback = callback;
	}

	public void Execute()
	{
		if (m_callback != null)
			m_callback();
	}
}
