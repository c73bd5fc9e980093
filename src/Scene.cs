using UnityEngine;

/// <summary>
/// One screen of the game. SceneManager creates it, gives it its own root object, button manager
/// and animation manager, and keeps it on a stack: a scene pushed over another pauses it, and the
/// paused scene neither updates nor takes input until the scene above it exits.
/// </summary>
public abstract class Scene : Manager
{
	private GameObject m_root = null;
	private PRIRORA.UI.UIManager m_uiManager = null;
	private PRIRORA.Animation.AnimationManager m_animationManager = null;

	private bool m_isPaused = false;
	private bool m_isDisposed = false;
	private bool m_hasLoadedResources = false;
	private bool m_hasInitializedScene = false;

	public Scene()
	{
	}

	#region SCENE HOOKS
	protected virtual void _InitializeScene(params object[] param) { }
	protected virtual bool _HasInitializeScene() { return true; }
	protected virtual void _UpdateScene(float dt) { }
	protected virtual void _PauseScene() { }
	protected virtual void _UnpauseScene() { }
	protected virtual void _DisposeScene() { }

	public virtual void OnDeviceBackButtonPress() { }
	public virtual void LoadResources() { }
	public virtual bool HasLoadedResources() { return true; }
	#endregion

	#region PROPERTIES
	public GameObject Root { get { return m_root; } }
	public PRIRORA.UI.UIManager UIManager { get { return m_uiManager; } }
	public PRIRORA.Animation.AnimationManager AnimationManager { get { return m_animationManager; } }

	/// <summary>
	/// True once the resources are loaded and _HasInitializeScene has answered true.
	/// </summary>
	internal bool IsSceneInitialized { get { return m_hasInitializedScene; } }
	#endregion

	#region MANAGER FUNCTIONS
	/// <summary>
	/// Builds the scene's root object, button manager and animation manager. Called by
	/// SceneManager right after construction, before the scene becomes current.
	/// </summary>
	internal void Prepare()
	{
		string sceneName = GetType().Name;

		m_root = new GameObject(sceneName);

		m_uiManager = new PRIRORA.UI.UIManager();
		m_uiManager.Initialize();

		m_animationManager = new PRIRORA.Animation.AnimationManager();
		m_animationManager.Initialize(sceneName);
	}

	/// <summary>
	/// Runs once the scene is current: its resources are requested, then the scene sets itself up
	/// with the parameters it was pushed with, passed on as they are.
	/// </summary>
	protected override void _Initialize(params object[] param)
	{
		LoadResources();
		_InitializeScene(param);
	}

	protected override bool _HasInitialized()
	{
		return m_hasInitializedScene;
	}

	/// <summary>
	/// One frame of the scene: waits for its resources, then polls _HasInitializeScene until it is
	/// true, then routes input, runs the scene and steps its animations. Stops as soon as the scene
	/// is paused (a scene was pushed over it) or disposed (it exited).
	/// </summary>
	protected override void _Update(float dt)
	{
		if (m_isPaused || m_isDisposed) return;

		if (!m_hasLoadedResources)
		{
			if (!HasLoadedResources()) return;
			m_hasLoadedResources = true;
		}

		if (!m_hasInitializedScene)
		{
			if (!_HasInitializeScene()) return;
			m_hasInitializedScene = true;
			if (m_isPaused || m_isDisposed) return;
		}

		m_uiManager.Update(dt);
		if (m_isPaused || m_isDisposed) return;

		_UpdateScene(dt);
		if (m_isPaused || m_isDisposed) return;

		m_animationManager.Update(dt);
	}

	/// <summary>
	/// Updates the scene and then the managers it owns that are not scenes (a scene above it is
	/// updated by SceneManager only). The list is copied, so a child may leave during the loop.
	/// </summary>
	internal void UpdateScene(float dt)
	{
		_Update(dt);

		if (m_children == null) return;
		Manager[] children = m_children.ToArray();
		for (int i = 0; i < children.Length; ++i)
		{
			if (children[i] is Scene) continue;
			if (children[i].Parent != this) continue;
			children[i].Update(dt);
		}
	}

	protected override void _Pause()
	{
		m_isPaused = true;

		m_uiManager.Pause();
		m_animationManager.Pause();

		_PauseScene();
	}

	/// <summary>
	/// The paused flag is cleared before _UnpauseScene, so a scene that pushes another one from
	/// there is paused again correctly.
	/// </summary>
	protected override void _Unpause()
	{
		m_isPaused = false;

		m_uiManager.Unpause();
		m_animationManager.Unpause();

		_UnpauseScene();
	}

	/// <summary>
	/// Animations are terminated first, so their last values land on objects that still exist;
	/// then the scene disposes itself and its root object is destroyed.
	/// </summary>
	protected override void _Dispose()
	{
		m_isDisposed = true;

		m_animationManager.Dispose();

		_DisposeScene();

		m_uiManager.Dispose();

		if (m_root != null)
		{
			Object.Destroy(m_root);
		}
	}
	#endregion

	#region HELPERS
	protected static Object Instantiate(Object original)
	{
		return Object.Instantiate(original);
	}

	protected static void Destroy(Object obj)
	{
		Object.Destroy(obj);
	}
	#endregion
}
