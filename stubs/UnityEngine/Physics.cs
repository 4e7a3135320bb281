// Stand-in for the Unity engine's physics: rigidbodies move by velocity, triggers within reach send OnTriggerEnter, rays hit nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }

		/// Half the collider's extent, for the reach test.
		internal virtual float Reach { get { return 0.5f; } }

		internal virtual Vector3 Center { get { return transform.position; } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 size { get; set; } = Vector3.one;
		public Vector3 center { get; set; }

		internal override float Reach
		{
			get
			{
				Vector3 s = Vector3.Scale(size, transform.lossyScale);
				return Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))) * 0.5f;
			}
		}

		internal override Vector3 Center { get { return transform.position + center; } }
	}

	public class CharacterController : Collider
	{
		public float radius { get; set; } = 0.5f;

		internal override float Reach { get { return radius; } }
	}

	public enum ForceMode
	{
		Force = 0,
		Impulse = 1,
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }

		public void AddForce(Vector3 force)
		{
			AddForce(force, ForceMode.Force);
		}

		public void AddForce(float x, float y, float z, ForceMode mode)
		{
			AddForce(new Vector3(x, y, z), mode);
		}

		public void AddForce(Vector3 force, ForceMode mode)
		{
			// of a mass of 1: a force acts over one physics step, an impulse at once
			velocity += mode == ForceMode.Impulse ? force : force * Time.fixedDeltaTime;
		}
	}

	// nothing reads a ray back: Raycast has no scene geometry to hit
	public struct Ray
	{
		public Ray(Vector3 origin, Vector3 direction)
		{
		}
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public Vector3 point { get; internal set; }
	}

	public struct LayerMask
	{
		private static readonly List<string> s_layers = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };

		/// Built-in layers by their number; the game's own layers from 8 on, in the order first asked.
		public static int NameToLayer(string sName)
		{
			int n = s_layers.IndexOf(sName);
			if (n < 0 && !string.IsNullOrEmpty(sName) && s_layers.Count < 32)
			{
				s_layers.Add(sName);
				n = s_layers.Count - 1;
			}
			return n;
		}
	}

	public static class Physics
	{
		private static HashSet<int> s_ignored = new HashSet<int>();
		private static HashSet<KeyValuePair<Collider, Collider>> s_touching = new HashSet<KeyValuePair<Collider, Collider>>();

		/// Nothing is there to hit: no scene geometry is loaded.
		public static bool Raycast(Ray ray, out RaycastHit hit, float fDistance)
		{
			hit = new RaycastHit();
			return false;
		}

		public static RaycastHit[] RaycastAll(Ray ray, float fDistance)
		{
			return new RaycastHit[0];
		}

		public static void IgnoreLayerCollision(int nLayer1, int nLayer2, bool bIgnore)
		{
			int nKey = Mathf.Min(nLayer1, nLayer2) * 32 + Mathf.Max(nLayer1, nLayer2);
			if (bIgnore)
				s_ignored.Add(nKey);
			else
				s_ignored.Remove(nKey);
		}

		private static bool Ignored(Collider a, Collider b)
		{
			int n1 = a.gameObject.layer, n2 = b.gameObject.layer;
			return s_ignored.Contains(Mathf.Min(n1, n2) * 32 + Mathf.Max(n1, n2));
		}

		/// One frame: rigidbodies move; pairs that come within reach with a trigger among them send OnTriggerEnter.
		internal static void Step()
		{
			foreach (Object o in Engine.AllObjects(typeof(Rigidbody)))
			{
				Rigidbody rb = (Rigidbody)o;
				if (rb.velocity != Vector3.zero)
					rb.transform.position += rb.velocity * Time.deltaTime;
			}
			List<Collider> list = new List<Collider>();
			foreach (Object o in Engine.AllObjects(typeof(Collider)))
				if (((Collider)o).enabled)
					list.Add((Collider)o);
			HashSet<KeyValuePair<Collider, Collider>> touching = new HashSet<KeyValuePair<Collider, Collider>>();
			List<KeyValuePair<Collider, Collider>> entered = new List<KeyValuePair<Collider, Collider>>();
			for (int i = 0; i < list.Count; i++)
			{
				for (int j = i + 1; j < list.Count; j++)
				{
					Collider a = list[i], b = list[j];
					if (!a.isTrigger && !b.isTrigger)
						continue;
					if (a.transform.root == b.transform.root || Ignored(a, b))
						continue;
					if (Vector3.Distance(a.Center, b.Center) >= a.Reach + b.Reach)
						continue;
					KeyValuePair<Collider, Collider> pair = new KeyValuePair<Collider, Collider>(a, b);
					touching.Add(pair);
					if (!s_touching.Contains(pair))
						entered.Add(pair);
				}
			}
			s_touching = touching;
			foreach (KeyValuePair<Collider, Collider> pair in entered)
			{
				if (pair.Key.m_bDestroyed || pair.Value.m_bDestroyed)
					continue;
				Engine.Send(pair.Key.gameObject, "OnTriggerEnter", new object[] { pair.Value });
				if (!pair.Value.m_bDestroyed && !pair.Key.m_bDestroyed)
					Engine.Send(pair.Value.gameObject, "OnTriggerEnter", new object[] { pair.Key });
			}
		}
	}
}
