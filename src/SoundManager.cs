using UnityEngine;

/// <summary>
/// A sound being played: the source it plays on and its volume.
/// </summary>
public class SoundObject
{
	private AudioSource m_source;

	public SoundObject(AudioSource source)
	{
		m_source = source;
	}

	public AudioSource Source { get { return m_source; } }

	public float Volume
	{
		set
		{
			if (m_source != null) m_source.volume = value;
		}
	}
}

/// <summary>
/// Plays the sound effects and the music. The music and sound switches are the ones DataManager
/// keeps (and saves); the clips are placeholders, so nothing is heard.
/// </summary>
public class SoundManager : Manager
{
	public enum SfxID
	{
		Confirm,
		Cancel,
		Sparkle,
		Buy,
		Error,
		TGCoinAward,
		TGGemAward,
		TGNoAward,
		Swish,
		Swipe,
		SaleCheck,
		PillowHit,
		PillowThrow,
		Shake,
		Ring,
		Knob,
		Kiss,
		Crackle,
		Bite,
		Victory,
		Defeat,
		SlideUp,
		EvilLaugh,
		DigitRoll,
		Coffee,
		Size
	}

	private static SoundManager s_instance = null;

	private GameObject m_soundRoot;
	private AudioListener m_audioListener;
	private AudioSource m_bgmSource;
	private SoundObject[] m_sfxObjects;

	private bool m_isBGMOn = true;
	private bool m_isSFXOn = true;
	private bool m_hasInitialized = false;

	public SoundManager()
	{
	}

	public static SoundManager Instance { get { return s_instance; } }

	public AudioListener GameAudioListener { get { return m_audioListener; } }

	public bool IsBGMOn
	{
		get
		{
			if (DataManager.Instance != null) return (bool)DataManager.Instance.Get(DataManager.DataID.BGM_On);
			return m_isBGMOn;
		}
	}

	public bool IsSFXOn
	{
		get
		{
			if (DataManager.Instance != null) return (bool)DataManager.Instance.Get(DataManager.DataID.SFX_On);
			return m_isSFXOn;
		}
	}

	#region MANAGER FUNCTIONS
	protected override void _Initialize(params object[] param)
	{
		s_instance = this;

		m_soundRoot = new GameObject("Sound Manager");
		m_audioListener = m_soundRoot.AddComponent<AudioListener>();

		m_bgmSource = m_soundRoot.AddComponent<AudioSource>();
		m_bgmSource.loop = true;

		// One source per effect, made when the effect is first played.
		m_sfxObjects = new SoundObject[(int)SfxID.Size];

		m_bgmSource.mute = !IsBGMOn;

		m_hasInitialized = true;
	}

	protected override bool _HasInitialized()
	{
		return m_hasInitialized;
	}
	#endregion

	/// <summary>
	/// Returns the sound played, or null when sound effects are off.
	/// </summary>
	public SoundObject PlaySFX(SfxID id)
	{
		if (!IsSFXOn) return null;
		if (id < 0 || id >= SfxID.Size) return null;

		SoundObject sound = m_sfxObjects[(int)id];
		if (sound == null)
		{
			GameObject sfxObj = new GameObject("SFX " + id.ToString());
			sfxObj.transform.parent = m_soundRoot.transform;
			sound = new SoundObject(sfxObj.AddComponent<AudioSource>());
			m_sfxObjects[(int)id] = sound;
		}

		sound.Source.volume = 1f;
		sound.Source.pitch = 1f;
		sound.Source.Play();

		return sound;
	}

	public void ToggleBGM(bool isOn)
	{
		m_isBGMOn = isOn;
		if (DataManager.Instance != null) DataManager.Instance.Save(DataManager.DataID.BGM_On, isOn);

		m_bgmSource.mute = !isOn;
		if (isOn)
		{
			m_bgmSource.Play();
		}
		else
		{
			m_bgmSource.Pause();
		}
	}

	public void ToggleSFX(bool isOn)
	{
		m_isSFXOn = isOn;
		if (DataManager.Instance != null) DataManager.Instance.Save(DataManager.DataID.SFX_On, isOn);
	}

	public void PauseBGM()
	{
		m_bgmSource.Pause();
	}
}
