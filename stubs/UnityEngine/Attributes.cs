// Stand-in for the Unity engine's script attributes: editor hints, with no effect in the player.
using System;

namespace UnityEngine
{
	public class HideInInspector : Attribute
	{
	}

	public class SerializeField : Attribute
	{
	}

	public class RequireComponent : Attribute
	{
		public RequireComponent(Type type)
		{
		}
	}

	public class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string sMenu)
		{
		}
	}
}
