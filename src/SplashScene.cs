using UnityEngine;

/// <summary>
/// The first scene. It opens the loading screen, whose bar the café waits for, stands until the
/// resource loader has nothing left to load and then replaces itself with the café.
/// </summary>
public class SplashScene : Scene
{
	private bool m_hasReplaced = false;

	public SplashScene()
	{
	}

	protected override void _UpdateScene(float dt)
	{
		if (m_hasReplaced) return;

		if (!TransitionAnimationManager.IsLoadingScreenActive)
		{
			TransitionAnimationManager.CreateLoadingScreen();
		}

		if (ResourceLoader.HasFinishedLoading && SceneManager.Instance != null)
		{
			m_hasReplaced = true;
			SceneManager.Instance.ReplaceCurrentScene<GameScene>();
		}
	}
}
