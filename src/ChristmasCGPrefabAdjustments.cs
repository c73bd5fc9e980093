using UnityEngine;

/// <summary>
/// Builds the pieces of the big Christmas CG.
/// </summary>
public static class ChristmasCGPrefabAdjustments
{
	private const string BG_PATH = "Prefabs/Christmas CG BG";

	/// <summary>
	/// A new instance of the big Christmas CG background, or null when it cannot be loaded.
	/// </summary>
	public static GameObject GetBG()
	{
		GameObject prefab = Resources.Load<GameObject>(BG_PATH);
		if (prefab == null) return null;

		return (GameObject)Object.Instantiate(prefab);
	}
}
