using UnityEngine;

/// <summary>
/// Keeps the stack of scenes. The bottom scene is held here; every other scene is a Manager child
/// of the scene below it. Only the current (top) scene is updated each frame; the scenes below it
/// stay paused until it exits. Push, exit and replace take effect at once.
/// </summary>
public class SceneManager : Manager
{
	private static SceneManager s_instance = null;

	private Scene m_rootScene = null;
	private Scene m_currentScene = null;
	private bool m_hasInitialized = false;

	public SceneManager()
	{
	}

	public static SceneManager Instance { get { return s_instance; } }

	public Scene CurrentScene { get { return m_currentScene; } }

	#region MANAGER FUNCTIONS
	/// <summary>
	/// The event settings are read afresh at each start. The splash scene is the first scene; it
	/// gives way to the café once resources are ready.
	/// </summary>
	protected override void _Initialize(params object[] param)
	{
		s_instance = this;

		GameParam.LoadSettings();

		SetCurrentSceneChild<SplashScene>();

		m_hasInitialized = true;
	}

	protected override bool _HasInitialized()
	{
		return m_hasInitialized;
	}

	/// <summary>
	/// Updates the current scene once, then hands the device back key to the scene that is on top
	/// after that update, when it has finished initialising and its input is on.
	/// </summary>
	protected override void _Update(float dt)
	{
		Scene scene = m_currentScene;
		if (scene == null) return;

		scene.UpdateScene(dt);

		scene = m_currentScene;
		if (scene == null) return;

		if (Input.GetKeyDown(KeyCode.Escape) && scene.IsSceneInitialized && scene.UIManager.IsActive)
		{
			scene.OnDeviceBackButtonPress();
		}
	}
	#endregion

	#region SCENE STACK
	/// <summary>
	/// Creates T over the current scene, which is paused, makes T current, loads its resources and
	/// initialises it with args before returning it.
	/// </summary>
	public T SetCurrentSceneChild<T>(params object[] args) where T : Scene, new()
	{
		T scene = new T();
		scene.Prepare();

		Scene parent = m_currentScene;
		if (parent != null)
		{
			parent.Pause();
			parent.AddChild(scene);
		}
		else
		{
			m_rootScene = scene;
		}

		m_currentScene = scene;
		scene.Initialize(args);

		return scene;
	}

	/// <summary>
	/// Disposes the current scene and makes the scene below it current again, unpausing it.
	/// </summary>
	public void ExitCurrentScene()
	{
		Scene scene = m_currentScene;
		if (scene == null) return;

		Scene parent = _RemoveCurrentScene();

		scene.Dispose();

		// A scene pushed while the exiting one disposed itself stays on top, with the parent
		// paused under it.
		if (parent != null && m_currentScene == parent)
		{
			parent.Unpause();
		}
	}

	/// <summary>
	/// Disposes the current scene and puts a new T in its place, over the same (still paused)
	/// parent.
	/// </summary>
	public T ReplaceCurrentScene<T>() where T : Scene, new()
	{
		Scene scene = m_currentScene;
		if (scene != null)
		{
			_RemoveCurrentScene();
			scene.Dispose();
		}

		Scene parent = m_currentScene;

		T newScene = new T();
		newScene.Prepare();

		if (parent != null)
		{
			parent.AddChild(newScene);
		}
		else
		{
			m_rootScene = newScene;
		}

		m_currentScene = newScene;
		newScene.Initialize();

		return newScene;
	}

	/// <summary>
	/// Takes the current scene off the stack and returns its parent, now current. The parent is
	/// never in the middle of its own child loop here, since only the current scene is updated.
	/// </summary>
	private Scene _RemoveCurrentScene()
	{
		Scene scene = m_currentScene;
		Scene parent = scene.Parent as Scene;

		if (parent != null)
		{
			parent.RemoveChild(scene);
		}
		else if (scene == m_rootScene)
		{
			m_rootScene = null;
		}

		m_currentScene = parent;

		return parent;
	}
	#endregion
}
