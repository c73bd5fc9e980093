// Stand-in for the Unity engine's value types: pixel formats of a texture (Unity's values).
namespace UnityEngine
{
	public enum TextureFormat
	{
		RGB24 = 3,
		ARGB32 = 5,
	}
}
