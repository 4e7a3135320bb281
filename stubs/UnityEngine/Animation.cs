// Stand-in for the Unity engine's Animator: parameters are kept; the state follows the bools (and SkillIdx), its time advances with frames and its clips send their events.
using System;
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

		// the events the game's clips carry (state, time in the play, message, argument), sent as Unity
		// sends animation events: to the components of the Animator's object, each play of the state
		private static readonly object[][] s_events =
		{
			new object[] { "Attack01", 0.4f, "OnAnimationEffect", 1 },
			new object[] { "Attack01", 0.5f, "OnAttack", null },
			new object[] { "Attack01", 1f, "OnAnimationEnd", "atk" },
			new object[] { "Skill", 0.3f, "OnAnimationEffect", 2 },
			new object[] { "Skill", 0.5f, "OnSkillAttack", null },
			new object[] { "Skill", 1f, "OnAnimationEnd", "skill" },
			new object[] { "Damage", 1f, "OnAnimationEnd", "dmg" },
			new object[] { "Dead", 1f, "OnAnimationEnd", "dead" },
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
			return info;
		}

		// The state the controller's transitions lead to: the bool set true last.
		private string State()
		{
			int nSkill;
			bool bDead;
			// a skill (SkillIdx 0..) is entered from any state but death
			if (m_ints.TryGetValue("SkillIdx", out nSkill) && nSkill > -1 && !(m_bools.TryGetValue("IsDead", out bDead) && bDead))
				return "Skill";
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

		/// One frame: a state lasts one second at speed 1.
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
				{
					float fFrom = a.m_fTime;
					a.m_fTime += Time.deltaTime * a.speed;
					a.SendEvents(sState, fFrom, a.m_fTime);
				}
			}
		}

		// the clip's events whose time passed in (fFrom, fTo]; death plays once, the others loop
		private void SendEvents(string sState, float fFrom, float fTo)
		{
			foreach (object[] e in s_events)
			{
				if ((string)e[0] != sState || !gameObject.activeInHierarchy)
					continue;
				float fAt = (float)e[1];
				int nLast = sState == "Dead" ? 0 : (int)Math.Floor(fTo - fAt);
				for (int k = Math.Max(0, (int)Math.Floor(fFrom - fAt)); k <= nLast; k++)
				{
					if (fFrom < k + fAt && k + fAt <= fTo && State() == sState)
					{
						if (e[3] == null)
							gameObject.SendMessage((string)e[2], SendMessageOptions.DontRequireReceiver);
						else
							gameObject.SendMessage((string)e[2], e[3], SendMessageOptions.DontRequireReceiver);
					}
				}
			}
		}
	}

	public struct AnimatorStateInfo
	{
		public int nameHash { get; internal set; }
	}
}
