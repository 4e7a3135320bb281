// Stand-in for the Unity engine's rendering side: nothing is drawn; what the code sets is kept to read back.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		private static Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();

		/// The same shader object for the same name, as Unity gives.
		public static Shader Find(string sName)
		{
			// Any name gives a shader here, where Unity returns null for a shader it cannot find.
			Shader s;
			if (!s_shaders.TryGetValue(sName, out s))
			{
				s = new Shader();
				s.name = sName;
				s_shaders[sName] = s;
			}
			return s;
		}
	}

	public class Material : Object
	{
		private Dictionary<string, Color> m_colors = new Dictionary<string, Color>();

		public Material()
		{
			shader = Shader.Find("Diffuse");
			m_colors["_Color"] = Color.white;
		}

		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			mainTexture = source.mainTexture;
			renderQueue = source.renderQueue;
			m_colors = new Dictionary<string, Color>(source.m_colors);
		}

		public Shader shader { get; set; }
		public Texture mainTexture { get; set; }
		public int renderQueue { get; set; } = 2000;

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		/// <summary>
		/// Only colors that were set and _MainTex count here; Unity answers from the shader's
		/// properties.
		/// </summary>
		public bool HasProperty(string sName)
		{
			return m_colors.ContainsKey(sName) || sName == "_MainTex";
		}

		public Color GetColor(string sName)
		{
			Color c;
			return m_colors.TryGetValue(sName, out c) ? c : Color.clear;
		}

		public void SetColor(string sName, Color c)
		{
			m_colors[sName] = c;
		}
	}

	public class Texture : Object
	{
	}

	public class Texture2D : Texture
	{
	}

	public class Renderer : Component
	{
		private Material[] m_materials;

		// a copied renderer has its own copies of the materials, as Unity's renderer.material gives
		internal override Component Copy()
		{
			Renderer r = (Renderer)base.Copy();
			if (m_materials != null)
			{
				r.m_materials = new Material[m_materials.Length];
				for (int i = 0; i < m_materials.Length; i++)
					r.m_materials[i] = new Material(m_materials[i]);
			}
			return r;
		}

		public Material[] materials
		{
			get
			{
				if (m_materials == null)
					m_materials = new[] { new Material() };
				return m_materials;
			}
			set { m_materials = value; }
		}

		/// <summary>
		/// The getter hands back the stored material itself; Unity's renderer.material gives the
		/// renderer its own copy on first access.
		/// </summary>
		public Material material
		{
			get { return materials[0]; }
			set { materials[0] = value; }
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
	}

	public class ParticleRenderer : Renderer
	{
	}

	public class Camera : Behaviour
	{
		public float fieldOfView { get; set; } = 60f;
		public float orthographicSize { get; set; } = 5f;
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

		/// The enabled camera tagged MainCamera; a placeholder one when the scene has none.
		public static Camera main
		{
			// Unity returns null when no enabled camera is tagged MainCamera.
			get
			{
				foreach (Object o in Engine.AllObjects(typeof(Camera)))
				{
					Camera c = (Camera)o;
					if (c.enabled && c.CompareTag("MainCamera"))
						return c;
				}
				GameObject go = GameObject.FindWithTag("MainCamera");
				return go.GetComponent<Camera>() ?? go.AddComponent<Camera>();
			}
		}

		/// An orthographic mapping of the fixed screen onto the camera's view.
		public Vector3 ScreenToWorldPoint(Vector3 v)
		{
			float fHalf = Screen.height * 0.5f;
			Vector3 offset = new Vector3((v.x - Screen.width * 0.5f) / fHalf * orthographicSize, (v.y - fHalf) / fHalf * orthographicSize, v.z);
			return transform.position + transform.rotation * offset;
		}

		public Ray ScreenPointToRay(Vector3 v)
		{
			return new Ray(ScreenToWorldPoint(new Vector3(v.x, v.y, 0f)), transform.forward);
		}
	}

	public class GUIText : Behaviour
	{
		public string text { get; set; }
		public Material material { get; set; } = new Material();
	}
}
