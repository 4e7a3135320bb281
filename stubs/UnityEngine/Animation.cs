// Stand-in for the Unity engine's Animator: parameters are kept; the state follows the bools (and a skill index) and its
// time advances with frames; the clips' animation events reach the animator's object as the clips would send them.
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

		// the clips' events: state, time in the play (0..1), method, argument; an attack loops, the others play once
		private static readonly object[][] s_events =
		{
			new object[] { "Attack01", 0.5f, "OnAttack", null },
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
			int nSkill;
			if (m_ints.TryGetValue("SkillIdx", out nSkill) && nSkill >= 0 && !(m_bools.ContainsKey("IsDead") && m_bools["IsDead"]))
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

		/// One frame: a state lasts one second at speed 1; normalizedTime counts its plays.
		internal static void Step()
		{
			List<object[]> sends = new List<object[]>();
			foreach (Object o in Engine.AllObjects(typeof(Animator)))
			{
				Animator a = (Animator)o;
				if (!a.enabled)
					continue;
				string sState = a.State();
				float fPrev = a.m_fTime;
				if (sState != a.m_sState)
				{
					a.m_sState = sState;
					a.m_fTime = 0f;
					continue;
				}
				a.m_fTime += Time.deltaTime * a.speed;
				foreach (object[] e in s_events)
				{
					float t = (float)e[1];
					bool bLoop = (string)e[0] == "Attack01";
					if ((string)e[0] == sState && (bLoop ? Mathf.Floor(a.m_fTime - t) > Mathf.Floor(fPrev - t) : fPrev < t && a.m_fTime >= t))
						sends.Add(new object[] { a, e[2], e[3] });
				}
			}
			// after the step, as the clips' events come in the frame
			foreach (object[] s in sends)
			{
				Animator a = (Animator)s[0];
				if (a.enabled && !a.m_bDestroyed && a.gameObject != null)
				{
					if (s[2] == null)
						a.gameObject.SendMessage((string)s[1], SendMessageOptions.DontRequireReceiver);
					else
						a.gameObject.SendMessage((string)s[1], s[2], SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}

	public struct AnimatorStateInfo
	{
		public int nameHash { get; internal set; }
		public float normalizedTime { get; internal set; }
	}
}
