// Stand-in for the Unity engine's navigation: no baked mesh, so paths are straight lines walked at the agent's speed each frame.
namespace UnityEngine
{
	public enum NavMeshPathStatus
	{
		PathComplete = 0,
		PathPartial = 1,
		PathInvalid = 2,
	}

	public class NavMeshPath
	{
		public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;
	}

	public class NavMeshAgent : Behaviour
	{
		private Vector3 m_v3Destination;
		private bool m_bMoving;

		public float speed { get; set; } = 3.5f;
		public float stoppingDistance { get; set; }
		public float radius { get; set; } = 0.5f;
		public Vector3 velocity { get; private set; }

		public Vector3 destination
		{
			get { return m_v3Destination; }
			set { SetDestination(value); }
		}

		public bool SetDestination(Vector3 target)
		{
			m_v3Destination = target;
			m_bMoving = true;
			return true;
		}

		public void Stop(bool bStopUpdates)
		{
			m_bMoving = false;
			velocity = Vector3.zero;
		}

		/// <summary>
		/// Every path reports complete and true here; Unity's result depends on the baked NavMesh
		/// and can be partial or invalid.
		/// </summary>
		public bool CalculatePath(Vector3 target, NavMeshPath path)
		{
			path.status = NavMeshPathStatus.PathComplete;
			return true;
		}

		/// One frame: each moving agent steps toward its destination and stops within stoppingDistance.
		internal static void Step()
		{
			foreach (Object o in Engine.AllObjects(typeof(NavMeshAgent)))
			{
				NavMeshAgent a = (NavMeshAgent)o;
				if (!a.enabled)
					a.m_bMoving = false;
				if (!a.m_bMoving)
				{
					a.velocity = Vector3.zero;
					continue;
				}
				Vector3 pos = a.transform.position;
				Vector3 way = a.m_v3Destination - pos;
				float fLeft = way.magnitude - a.stoppingDistance;
				if (fLeft <= 0f)
				{
					a.velocity = Vector3.zero;
					continue;
				}
				float fStep = Mathf.Min(a.speed * Time.deltaTime, fLeft);
				Vector3 dir = way.normalized;
				a.transform.position = pos + dir * fStep;
				a.velocity = Time.deltaTime > 0f ? dir * (fStep / Time.deltaTime) : Vector3.zero;
				Vector3 flat = new Vector3(dir.x, 0f, dir.z);
				if (flat.sqrMagnitude > 0f)
					a.transform.rotation = Quaternion.LookRotation(flat);
			}
		}
	}
}
