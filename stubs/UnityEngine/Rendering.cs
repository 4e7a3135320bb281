// Stand-in for the Unity engine's rendering side: nothing is drawn; what the code sets is kept to read back.
namespace UnityEngine
{
	public class Material : Object
	{
		public Color color { get; set; } = Color.white;
	}

	public class GUIText : Behaviour
	{
		public string text { get; set; }
		public Material material { get; set; } = new Material();
	}
}
