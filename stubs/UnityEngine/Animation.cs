// Stand-in for the Unity engine's Animator: parameters are kept; the state follows the bools and its time advances with frames.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		// states of the game's animator controllers, by the bool that leads to them
		private static readonly Dictionary<string, string> s_states = new Dictionary<string, string>
		{
			{ "IsMove", "Run" },
			{ "IsAttack", "Attack01" },
			{ "IsDamage", "Damage" },
			{ "IsDead", "Dead" },
		};

		private Dictionary<string, bool> m_bools = new Dictionary<string, bool>();
		private Dictionary<string, int> m_ints = new Dictionary<string, int>();
		private List<string> m_order = new List<string>();
		private string m_sState = "Idle";
		private float m_fTime;

		public float speed { get; set; } = 1f;

		internal override Component Copy()
		{
			Animator a = (Animator)base.Copy();
			a.m_bools = new Dictionary<string, bool>(m_bools);
			a.m_ints = new Dictionary<string, int>(m_ints);
			a.m_order = new List<string>(m_order);
			return a;
		}

		public static int StringToHash(string sName)
		{
			// FNV-1a: the same number for the same name
			uint h = 2166136261;
			foreach (char c in sName)
				h = (h ^ c) * 16777619;
			return (int)h;
		}

		public void SetBool(string sName, bool bValue)
		{
			m_bools[sName] = bValue;
			m_order.Remove(sName);
			m_order.Add(sName);
		}

		public void SetInteger(string sName, int nValue)
		{
			m_ints[sName] = nValue;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int nLayer)
		{
			string sState = State();
			AnimatorStateInfo info = new AnimatorStateInfo();
			info.nameHash = StringToHash("Base Layer." + sState);
			info.normalizedTime = sState == m_sState ? m_fTime : 0f;
			return info;
		}

		// The state the controller's transitions lead to: the bool set true last.
		private string State()
		{
			for (int i = m_order.Count - 1; i >= 0; i--)
			{
				string sName = m_order[i];
				if (!m_bools[sName])
					continue;
				string sState;
				return s_states.TryGetValue(sName, out sState) ? sState : sName.StartsWith("Is") ? sName.Substring(2) : sName;
			}
			return "Idle";
		}

		/// One frame: a state lasts one second at speed 1; normalizedTime counts its plays.
		internal static void Step()
		{
			foreach (Object o in Engine.AllObjects(typeof(Animator)))
			{
				Animator a = (Animator)o;
				if (!a.enabled)
					continue;
				string sState = a.State();
				if (sState != a.m_sState)
				{
					a.m_sState = sState;
					a.m_fTime = 0f;
				}
				else
					a.m_fTime += Time.deltaTime * a.speed;
			}
		}
	}

	public struct AnimatorStateInfo
	{
		public int nameHash { get; internal set; }
		public float normalizedTime { get; internal set; }
	}
}
