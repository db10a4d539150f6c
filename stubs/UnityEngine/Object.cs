// Stand-in for the Unity engine's Object (not the engine itself).
namespace UnityEngine
{
	public class Object
	{
	}
}
