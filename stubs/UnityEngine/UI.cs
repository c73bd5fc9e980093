// Stand-in for the Unity engine: the namespace UnityEngine.UI, which the game imports but whose types it
// never uses.
namespace UnityEngine.UI
{
	internal static class Empty
	{
	}
}
