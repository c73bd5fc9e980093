using UnityEngine;

/// <summary>
/// Owns the start-up while the expansion file is fetched: it holds the download screen's root
/// and loads the game's level once the download has been asked for.
/// </summary>
public class OBBMainManager : MonoBehaviour
{
	private const int GAME_LEVEL_INDEX = 1;

	private static OBBMainManager s_instance = null;

	public Transform m_downloadObjectRoot;

	public static OBBMainManager Instance { get { return s_instance; } }

	private void Awake()
	{
		s_instance = this;
	}

	public void StartLoadLevel()
	{
		Application.LoadLevel(GAME_LEVEL_INDEX);
	}
}
