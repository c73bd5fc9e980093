/*
 * Shows the characters of the current cafe area as buttons on a HUD. A press opens either an
 * interaction scene or, in the festival mode, a festival scene. _InitializeScene picks the mode
 * from the parameter count, moves every character hierarchy onto the UI layer, hides their props,
 * attaches a button below each character and adds sparkles to some. _DisposeScene restores the
 * layers and prop renderers and destroys the buttons. The static blush helpers keep their
 * collections across scene instances: AddBlush fills a list that _OnSenpaiPress hides and
 * _UnpauseScene shows again, and AddBlushForCoin keys a fading blush by identifier for
 * RemoveBlushForCoin.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;

public class InteractionHUD : Scene
{
	/// <summary>
	/// Filled by AddBlush in pairs, a blush followed by its sparkle object, so toggling every entry
	/// toggles both halves.
	/// </summary>
	static List<GameObject> m_blushList;

	/// <summary>
	/// Prop renderers gathered from all characters during initialization; they stay disabled while
	/// the HUD is up and _DisposeScene enables them again.
	/// </summary>
	SVGImporter.SVGRenderer[] m_propRend;
	SVGImporter.SVGRenderer[] m_propRend2;

	/// <summary>
	/// Maps an identifier to its coin blush root; while a key is present, a second AddBlushForCoin
	/// call with that identifier does nothing.
	/// </summary>
	static Dictionary<string, GameObject> m_blushListCoin;

		#region Internal Variables
		GameObject        m_rootObj;
		Transform[]       m_buttonObjs;
        GameObject[]      m_senpaiObjs;

		/// <summary>
		/// True when _InitializeScene received any parameter count other than 21; it selects the
		/// festival labels, the heart rule for sparkles and the scene a press opens.
		/// </summary>
		bool              m_isTanabata;

		GameObject        m_upperCenter;
		GameObject        m_sparkleBaseObj;
		TextMeshPro       m_starFestivalText;
		TextMeshPro       m_wishesCollectedText;
		TextMeshPro       m_wishCountText;

		Transform         m_backButton;
		List<TextMeshPro> m_tmpList = new List<TextMeshPro>();
		#endregion

	/// <summary>
	/// Loaded on the first call of either blush method and cached; if the load yields null, the
	/// next call tries again because the field is still null.
	/// </summary>
	static GameObject m_blushObj = null;

    public static void AddBlush(GameObject charObj, int charIndex)
    {	
        if (m_blushObj == null)
        {
            m_blushObj = Resources.Load<GameObject>("Prefabs/blush root");
        }

		// The prefab load above runs even when the character is null; every check here just
		// returns without adding anything.
		if (charObj == null)
			return;

		Transform headTran = charObj.transform.FindChild("torso/head");
		Transform torsoTran = charObj.transform.FindChild("torso");

		if (headTran == null || torsoTran == null)
			return;

		if (m_blushObj == null)
			return;

		if (m_blushList == null)
			m_blushList = new List<GameObject>();

		// Put a blush onto her head
		GameObject blush = Object.Instantiate(m_blushObj) as GameObject;
		Transform sparkles = blush.transform.GetChild(0);
		blush.transform.parent = headTran;
		blush.transform.localPosition = new Vector3(-6.11f, 20.71f, 0f);
		blush.transform.localScale = Vector3.one * 0.2f;
		blush.transform.localRotation = Quaternion.Euler(Vector3.zero);

		// Moving the sparkles under the character root detaches them from the blush, so the
		// blush's active state no longer covers them; that is why both objects are stored
		// separately below.
		sparkles.transform.parent = charObj.transform;

		blush.transform.parent = headTran;

		Vector3 pos1 = blush.transform.localPosition;
		// Example: charIndex 25 gives localPosition (-17.5, 20.71, 0), charIndex 19 gives (-11.79,
		// 20.71, 0), and any other index keeps x at -6.11.
		if (charIndex == 25)
			pos1.x = -17.5f;
		else if (charIndex == 19)
			pos1.x = -11.79f;
		blush.transform.localPosition = pos1;

		// One above the head's sorting order so the blush draws over the face; without a head
		// renderer the blush keeps the prefab's order.
		SVGImporter.SVGRenderer rend = headTran.GetComponent<SVGImporter.SVGRenderer>();
		if (rend != null)
		{
			SVGImporter.SVGRenderer rend2 = blush.GetComponent<SVGImporter.SVGRenderer>();
			if (rend2 != null)
				rend2.sortingOrder = rend.sortingOrder + 1;
		}	

		m_blushList.Add(blush);
		m_blushList.Add(sparkles.gameObject);

		AnimationLib.AddSparkleAnimations(sparkles.gameObject, 2f,2.5f);
    }

	/// <summary>
	/// Unlike AddBlush, the sparkles stay a child of the blush and are hidden, and the blush is
	/// tinted red and faded out. When the fade ends it removes itself. If the head or blush lacks a
	/// renderer, no fade runs and the blush stays until RemoveBlushForCoin is called with its
	/// identifier.
	/// </summary>
	public static void AddBlushForCoin(GameObject charObj, int charIndex, string identifier)
	{	
		if (m_blushObj == null)
		{
			m_blushObj = Resources.Load<GameObject>("Prefabs/blush root");
		}
		
		if (charObj == null)
			return;
		
		Transform headTran = charObj.transform.FindChild("torso/head");
		Transform torsoTran = charObj.transform.FindChild("torso");
		
		if (headTran == null || torsoTran == null)
			return;
		
		if (m_blushObj == null)
			return;
		
		// The duplicate check only matters once the dictionary exists; a fresh dictionary cannot
		// hold the key yet.
		if (m_blushListCoin == null)
			m_blushListCoin = new Dictionary<string, GameObject>();
		else if (m_blushListCoin.ContainsKey(identifier))
			return;
		
		// Put a blush onto her head
		GameObject blush = Object.Instantiate(m_blushObj) as GameObject;
		Transform sparkles = blush.transform.GetChild(0);
		blush.transform.parent = headTran;
		blush.transform.localPosition = new Vector3(-6.11f, 20.71f, 0f);
		blush.transform.localScale = Vector3.one * 0.2f;
		blush.transform.localRotation = Quaternion.Euler(Vector3.zero);
		
		sparkles.transform.parent = blush.transform;
		sparkles.gameObject.SetActive(false);
		
		blush.transform.parent = headTran;
		
		Vector3 pos1 = blush.transform.localPosition;
		if (charIndex == 25)
			pos1.x = -17.5f;
		else if (charIndex == 19)
			pos1.x = -11.79f;
		blush.transform.localPosition = pos1;
		
		SVGImporter.SVGRenderer rend = headTran.GetComponent<SVGImporter.SVGRenderer>();
		if (rend != null)
		{
			SVGImporter.SVGRenderer rend2 = blush.GetComponent<SVGImporter.SVGRenderer>();
			if (rend2 != null)
			{
				rend2.sortingOrder = rend.sortingOrder + 1;
				
				rend2.color = new Color(1f,0f,0f,1f);

				// Alpha goes from 1 to 0 with a duration argument of 1.5; the callback captures
				// the identifier so the finished fade removes exactly this entry.
				PRIRORA.Animation.AnimationBehavior aB = AnimationLib.LerpAlphaColorChange(rend2, 1f,0f, 1.5f, false);
				aB.onEnd = () => {
					RemoveBlushForCoin(identifier);
				};
			}
		}	
		
		// The blush is stored with its sparkles as a child, so RemoveBlushForCoin destroys both.
		m_blushListCoin.Add(identifier, blush);
	}

	/// <summary>
	/// A missing dictionary or an unknown identifier makes this a no-op. The key is removed before
	/// Destroy, so AddBlushForCoin can accept the same identifier again right away.
	/// </summary>
	public static void RemoveBlushForCoin(string identifier)
	{
		if (m_blushListCoin != null)
		{
			if (m_blushListCoin.ContainsKey(identifier))
			{
				GameObject blushObj = m_blushListCoin[identifier];
				m_blushListCoin.Remove(identifier);

				Object.Destroy(blushObj);
			}
		}
	}

    /// <summary>
    /// A null param returns before m_rootObj is set, so _HasInitializeScene reports false.
    /// </summary>
    protected override void _InitializeScene(params object[] param)
    {
		if (param == null)
			return;

		/////////////////////////////////////////
		/// INITIALIZE BASIC PIECES
		/////////////////////////////////////////
        m_rootObj = Resources.Load<GameObject>("Prefabs/interact hud root");
        if (m_rootObj != null)
        {
            // The loaded prefab reference is replaced by its instance, scaled by the aspect and
            // parented under Root, so hiding Root hides the whole HUD.
            m_rootObj                       = Object.Instantiate(m_rootObj) as GameObject;
			m_rootObj.transform.localScale  = Main.Instance.AspectScale;
			m_rootObj.transform.parent      = Root.transform;

			UILib.AutoPositionOnScreen(m_rootObj);
        }


		/////////////////////////////////////////
		/// INITIALIZE Misc. SET-UP
		/////////////////////////////////////////
		m_sparkleBaseObj = m_rootObj.transform.FindChild("sparkle root").gameObject;
		m_sparkleBaseObj.SetActive(false);

		// Sets the world scale of the background to the screen size in pixels.
		UtilityLib.SetLossyScale(m_rootObj.transform.FindChild("bg"), new Vector3(Screen.width, Screen.height, 1f));


		/////////////////////////////////////////
		/// INITIALIZE HUD APPEARANCE
		/////////////////////////////////////////
		m_upperCenter = m_rootObj.transform.FindChild("UPPER_CENTER").gameObject;
		// With exactly 21 parameters the params array itself is cast to GameObject[], which works
		// only when the caller passed a GameObject[] as that array. Otherwise the first element
		// must be that array and the festival mode is used.
		if (param.Length == 21)
		{
			m_senpaiObjs = (GameObject[])param;
			m_isTanabata = false;

			m_upperCenter.SetActive(false);
		}
		else
		{
			m_senpaiObjs = (GameObject[])param[0];
			m_isTanabata = true;

			// Counts characters whose special outfit state at slot 0 is above zero. For example, 5
			// such characters show "5/28", and a count of 28 swaps the board background below.
			int acquiredCount = 0;
			for (int a = 0; a < DataManager.MAN_NUMBER; a++)
			{
				if (DataManager.Instance.GetSpecialOutfitState(a, 0) > 0)
					acquiredCount++;
			}

			m_starFestivalText = m_upperCenter.transform.FindChild("ribbon/title").GetComponent<TextMeshPro>();

			m_wishesCollectedText = m_upperCenter.transform.FindChild("wishCountBoard/wishCountLabel").GetComponent<TextMeshPro>();

			Transform countTextTr = m_upperCenter.transform.FindChild("wishCountBoard/wishCountText");
			if (countTextTr != null)
			{
				m_wishCountText = countTextTr.GetComponent<TextMeshPro>();
				m_tmpList.Add(m_wishCountText);

				if (m_wishCountText != null)
				{
					m_wishCountText.text = acquiredCount.ToString() + "/28";
				}
			}

			if (m_starFestivalText != null)
			{
				m_tmpList.Add(m_starFestivalText);
				m_starFestivalText.text = Translator.Translate(Translator.WordType.TANABATA1);
			}
			if (m_wishesCollectedText != null)
			{
				m_tmpList.Add(m_wishesCollectedText);
				m_wishesCollectedText.text = Translator.Translate(Translator.WordType.TANABATA6);
			}

			// Magenta-fy the wish count background
			bool isComplete = (acquiredCount == 28);
			if (isComplete)
			{
				Transform countColor = m_upperCenter.transform.FindChild("wishCountBoard/countColor");
				if (countColor != null)
				{

					SVGImporter.SVGRenderer render = countColor.GetComponent<SVGImporter.SVGRenderer>();
					if (render != null)
					{
						render.vectorGraphics = ResourceLoader.GetResource(SVGAssetID.PurpleCountBGForTanabata);
					}
				}
			}
		}
		

		/////////////////////////////////////////
		/// INITIALIZE SENPAI LIST BUTTONS
		/////////////////////////////////////////
		m_buttonObjs = new Transform[21];
		if (m_senpaiObjs != null)
		{
			// Put all characters from the scene onto the UI layer
			foreach (GameObject obj in m_senpaiObjs)
			{
				if (obj != null)
				{
					// The true argument includes inactive children, so hidden parts also move to
					// the UI layer and back again in _DisposeScene.
					Transform[] childrenTrans = obj.GetComponentsInChildren<Transform>(true);
					if (childrenTrans != null)
					{
						foreach (Transform child in childrenTrans)
						{
							child.gameObject.layer = LayerMask.NameToLayer("UI");
						}
					}
				}
			}
		}
		for (int a = 0; a < GameManager.Instance.GetCafe.CurrentAreaArray.Length; a++)
        {
			// A per-iteration copy for the button lambda; capturing the loop variable a would make
			// every button see its final value.
			int index               = a;
			m_buttonObjs[a]         = m_rootObj.transform.FindChild(a.ToString());
            int charIndex           = GameManager.Instance.GetCafe.CurrentAreaArray[a].CharacterIndexInArea;

			if (m_senpaiObjs[a] != null)
			{
				// Play the character's idle animation
				Character character = CharacterManager.Instance.CharacterList[charIndex];
				Animator animator = m_senpaiObjs[a].GetComponent<Animator>();

				if (animator != null)
				{
					// If she is a maid, move her behind the counter 
					if (animator.GetCurrentAnimatorStateInfo(0).IsName("MaidCafeMaid"))
					{
						m_senpaiObjs[a].transform.parent.localPosition = new Vector3(100f, 0f, 0f);
					}

					animator.Play(CharacterManager.m_characterIdleAnimation[charIndex]);
				}

				Transform getProp = m_senpaiObjs[a].transform.FindChild("prop");
				if (getProp != null)
				{
					// m_propRend collects the props of every character that has one, so
					// _DisposeScene re-enables all of them.
					m_propRend = UtilityLib.AppendRenderers(m_propRend, getProp.GetComponentsInChildren<SVGImporter.SVGRenderer>(true));
					Debug.Log (m_propRend.Length);
					if (m_propRend != null)
					{
						// Every renderer gathered so far is disabled, including those of earlier
						// characters.
						for (int i = 0; i < m_propRend.Length; i++)
						{
							m_propRend[i].enabled = false;
						}
					}
				}

				getProp = m_senpaiObjs[a].transform.FindChild("Inflatable mini pool");
				if (getProp != null)
				{
					m_propRend2 = UtilityLib.AppendRenderers(m_propRend2, getProp.GetComponentsInChildren<SVGImporter.SVGRenderer>(true));
					Debug.Log (m_propRend2.Length);
					if (m_propRend2 != null)
					{
						for (int i = 0; i < m_propRend2.Length; i++)
						{
							m_propRend2[i].enabled = false;
						}
					}
				}
				
				// As a child of the character, the button follows her 230 units below and is
				// outside the HUD root, which is why _DisposeScene destroys it explicitly.
				m_buttonObjs[a].transform.parent = m_senpaiObjs[a].transform;
				m_buttonObjs[a].transform.localPosition = Vector3.down * 230f;
				
				SVGImporter.SVGRenderer renderer = m_buttonObjs[a].transform.GetComponent<SVGImporter.SVGRenderer>();
				Color tempColor = renderer.color;
				// Full alpha only above LIKE_4, otherwise 0.3; the button stays pressable either
				// way and _OnSenpaiPress decides what happens.
				if (character.InterestLevel > (int)DataManager.InterestGroups.LIKE_4)
				{
					tempColor.a = 1f;
				}
				else
				{
					tempColor.a = 0.3f;
				}
				renderer.color = tempColor;
				
				UILib.AddDefaultButton(m_buttonObjs[a], () => {
					_OnSenpaiPress(index, charIndex);
				}, true);


				// Add sparkle effects on a character at full love whose hearts are not collected yet
				int hearts = -1;
				// hearts stays -1, meaning no sparkles, unless a rule sets it. The normal mode
				// reads the second heart set when the current outfit is the festival one. The
				// festival mode yields 0 only while the outfit state is 0. For example, a festival
				// character at LOVE_5 with state 0 sparkles, and one with state 1 does not.
				if (!m_isTanabata)
				{
					if (character.CurrentBody.IsTanabataOutfit)
					{
						hearts = DataManager.Instance.GetSecondSenpaiHeartSegments(charIndex);
					}
					else
					{
						hearts = DataManager.Instance.GetSenpaiHeartSegments(charIndex);
					}
				}
				else
				{
					if (DataManager.Instance.GetSpecialOutfitState(charIndex, 0) == 0)
						hearts = 0;
				}

				if (hearts == 0 && character.InterestLevel == (int)DataManager.InterestGroups.LOVE_5)
				{
					GameObject sparks = Object.Instantiate(m_sparkleBaseObj) as GameObject;
					sparks.SetActive(true);
					sparks.transform.parent = m_buttonObjs[a].transform;
					sparks.transform.localPosition = Vector3.zero;
					sparks.transform.localScale = Vector3.one;

					AnimationLib.AddSparkleAnimations(sparks, 1f, 3f);
				}
            }
            else
            {
				// A missing character object leaves its button hidden rather than destroyed until
				// dispose.
				m_buttonObjs[a].gameObject.SetActive(false);
            }
		}

		/////////////////////////////////////////
		/// INITIALIZE BACK BUTTON
		/////////////////////////////////////////
		m_backButton = m_rootObj.transform.FindChild("UPPER_LEFT/back button");
		if (m_backButton != null)
		{
			// Shares the handler with the device back button; the press sprite swaps in while
			// held.
			PRIRORA.UI.UIButton uiButton = UILib.AddDefaultButton(m_backButton, OnDeviceBackButtonPress, true);
			uiButton.SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BackButtonPress), null);
		}
    }

	protected override bool _HasInitializeScene()
	{
        if (m_rootObj == null)
        {
            return false;
        }

        return true;
	}

    /// <summary>
    /// Undoes what _OnSenpaiPress hid before opening a child scene: the Root, the back button and
    /// the stored blushes.
    /// </summary>
    protected override void _UnpauseScene()
    {
		Root.SetActive(true);
		UIManager.IsActive = true;

		UtilityLib.SafeSetActive(m_backButton, true);

		if (m_blushList != null)
		{
			foreach (GameObject blush in m_blushList)
			{
				UtilityLib.SafeSetActive(blush, true);
			}
		}
    }

    /// <summary>
    /// Reverses the layer change, destroys the buttons parented under characters, and re-enables
    /// the prop renderers disabled in initialization.
    /// </summary>
    protected override void _DisposeScene()
    {
        // Change layers back to default
        if (m_senpaiObjs != null)
        {
			foreach (GameObject obj in m_senpaiObjs)
			{
				if (obj != null)
				{
					Transform[] childrenTrans = obj.GetComponentsInChildren<Transform>(true);
					if (childrenTrans != null)
					{
						foreach (Transform child in childrenTrans)
						{
							child.gameObject.layer = LayerMask.NameToLayer("Default");
						}
					}
				}
			}
        }
		if (m_buttonObjs != null)
		{
			foreach (Transform tran in m_buttonObjs)
			{
				if (tran != null)
				{
					UtilityLib.SafeDestroy(tran.gameObject);
				}
			}
		}

		if (m_propRend != null)
		{
			for (int i = 0; i < m_propRend.Length; i++)
			{
				m_propRend[i].enabled = true;
			}
		}
		if (m_propRend2 != null)
		{
			for (int i = 0; i < m_propRend2.Length; i++)
			{
				m_propRend2[i].enabled = true;
			}
		}
    }

    protected override void _UpdateScene(float dt)
    {
		if (GameScene.Instance != null)
		{
			// Keeps the map scrolling while the HUD is shown.
			GameScene.Instance.UpdateMapScroll();
        }
    }

    public override void OnDeviceBackButtonPress()
    {
		if (SceneManager.Instance != null)
		{
			SceneManager.Instance.ExitCurrentScene();
		}
    }

	/// <summary>
	/// In the normal mode, below LOVE_5 a message opens with "(name)" replaced by the character
	/// name. At LOVE_5 or above, the HUD and blushes are hidden and InteractionsScene opens. The
	/// festival mode always opens TanabataScene and passes whether the outfit state is nonzero.
	/// </summary>
	private void _OnSenpaiPress(int index, int charIndex)
	{
		if (SceneManager.Instance == null ||
		   GameManager.Instance == null ||
		   CharacterManager.Instance == null)
			return;

		Character character = CharacterManager.Instance.CharacterList[charIndex];
		if (!m_isTanabata)
		{
			if (character.InterestLevel < (int)DataManager.InterestGroups.LOVE_5)
			{
				SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.GENERIC_ONE, Translator.Translate(Translator.WordType.EXTRA113),
					Translator.Translate(Translator.WordType.EXTRA114).Replace("(name)",character.CharacterName));
			}
			else
			{
				UtilityLib.SafeSetActive(m_backButton, false);

				// The tutorial flag is true when the key is missing or stored as 0; it is then set
				// to 1, so only the first such press gets the tutorial.
				bool hasLoveTutorial = false;
				if (!PlayerPrefs.HasKey("hasLoveTutorial"))
				{
					hasLoveTutorial = true;
				}
				else
				{
					hasLoveTutorial = PlayerPrefs.GetInt("hasLoveTutorial") == 0;
				}
				if (hasLoveTutorial)
				{
					PlayerPrefs.SetInt("hasLoveTutorial", 1);
					PlayerPrefs.Save();
				}

				if (m_blushList != null)
				{
					foreach (GameObject blush in m_blushList)
					{
						UtilityLib.SafeSetActive(blush, false);
					}
				}
				
				Root.SetActive(false);
				SceneManager.Instance.SetCurrentSceneChild<InteractionsScene>(hasLoveTutorial, false, GameManager.Instance.GetCafe.CurrentAreaArray[index].CharacterIndexInArea);
			}
		}
		else
		{
			UtilityLib.SafeSetActive(m_backButton, false);
			
			Root.SetActive(false);
			SceneManager.Instance.SetCurrentSceneChild<TanabataScene>(DataManager.Instance.GetSpecialOutfitState(charIndex, 0) != 0, false, GameManager.Instance.GetCafe.CurrentAreaArray[index].CharacterIndexInArea);
		}
	}
}
