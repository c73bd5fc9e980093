/*
 * Overlays a Halloween event screen on the cafe map. _InitializeScene loads a prefab, parents one
 * button per cafe area to the matching senpai object passed in, and fills a board that counts
 * unlocked trick and treat costumes. Areas whose character has a new Halloween visit are orange
 * and clickable, and the rest stay brown with no button behaviour. Initialization moves the senpai
 * objects to the UI layer and turns off their prop renderers, and _DisposeScene reverses both and
 * destroys the buttons, so the two must pair. While the scene runs, _UpdateScene keeps the map
 * scrolling and the spider on its web, and pressing a senpai leaves this scene and opens
 * HalloweenScene for that character.
 */
using UnityEngine;

public class HalloweenHUD : Scene
{
	/// <summary>
	/// Prop renderers collected across all areas during initialization. They are disabled there and
	/// re-enabled in _DisposeScene.
	/// </summary>
	private SVGImporter.SVGRenderer[] m_propRend = null;
	/// <summary>
	/// Same as m_propRend, but for children named "Inflatable mini pool".
	/// </summary>
	private SVGImporter.SVGRenderer[] m_propRend2 = null;

	private Color m_colorBrown = new Color(127.0f/255.0f, 73.0f/255.0f, 50.0f/255.0f);
	private Color m_colorOrange = new Color(243.0f/255.0f, 154.0f/255.0f, 57.0f/255.0f);

	/// <summary>
	/// Pressed-state graphic for the senpai buttons, taken from the prefab's "doneReference"
	/// renderer. It stays null if that child or its renderer is absent.
	/// </summary>
	private SVGImporter.SVGAsset m_highlightOnSelect = null;

	private GameObject m_rootObj = null;
	private PRIRORA.UI.UIButton[] m_UIButtons = null;
	private Transform[] m_buttonObjs = null;

	/// <summary>
	/// The scene objects passed as parameters, indexed by area. This stays null unless exactly 21
	/// parameters arrive.
	/// </summary>
	private GameObject[] m_senpaiObjs = null;
	private GameObject m_upperCenter = null;
	private GameObject m_upperLeft = null;

	private System.Collections.Generic.List<TMPro.TextMeshPro> m_tmpList = new System.Collections.Generic.List<TMPro.TextMeshPro>();

	private TMPro.TextMeshPro m_eventCountDown = null;
	private TMPro.TextMeshPro m_titleText = null;
	private TMPro.TextMeshPro m_givenCountText = null;
	private TMPro.TextMeshPro m_treatCountText = null;
	private TMPro.TextMeshPro m_trickCountText = null;


	private Transform m_infoBtnTrans = null;
	private Transform m_webLine = null;
	private Transform m_spiderPosTrans = null;
	private Transform m_spiderTrans = null;

	/// <summary>
	/// Character indices whose treat costume counts toward the treat total. The list has 16
	/// entries, which matches the "/16" shown.
	/// </summary>
	private System.Collections.Generic.List<int> m_treatOutfitSenpai = new System.Collections.Generic.List<int>(){3,4,6,2,28,29,1,22,12,27,19,11,8,0,18,20};
	/// <summary>
	/// Character indices whose trick costume is counted, checked by calling IsCostumeUnlocked with
	/// its second argument set to true.
	/// </summary>
	private System.Collections.Generic.List<int> m_trickOutfitSenpai = new System.Collections.Generic.List<int>(){23,24,17,30,9,16,15,31,26,13,21,10,25,7,5,14};

	private int m_treatOutfitTotal = 0;
	private int m_trickOutfitTotal = 0;

	protected override void _InitializeScene(params object[] param)
	{
		// Null parameters leave m_rootObj unset, so _HasInitializeScene then reports false.
		if(param == null)
		{
			return;
		}

		m_rootObj = Resources.Load<GameObject>("Prefabs/HalloweenHUD");
		if(m_rootObj != null)
		{
			m_rootObj = Instantiate(m_rootObj) as GameObject;
			m_rootObj.transform.localScale = Main.Instance.AspectScale;
			m_rootObj.transform.parent = Root.transform;

			UILib.AutoPositionOnScreen(m_rootObj);
		}

		//Stretch the background mask over the whole screen.
		UtilityLib.SetLossyScale(m_rootObj.transform.FindChild("bg"), new Vector3((float)Screen.width, (float)Screen.height, 1.0f));

		m_upperCenter = m_rootObj.transform.FindChild("UPPER_CENTER").gameObject;
		// The senpai objects, the info button and the count board are set up only when exactly 21
		// parameters arrive. Otherwise every area button is hidden in the loop below.
		if(param.Length == 21)
		{
			m_senpaiObjs = param as GameObject[];
			m_infoBtnTrans = m_upperCenter.transform.FindChild("infoBtn");
			if(m_infoBtnTrans != null)
			{
				// The info button hides both HUD groups and opens a generic two-part info panel.
				// _UnpauseScene re-activates the groups.
				var button = UILib.AddDefaultButton(m_infoBtnTrans, ()=>
				{
					UtilityLib.SafeSetActive(m_upperCenter, false);
					UtilityLib.SafeSetActive(m_upperLeft, false);
					SVGAssetID[] icon = {SVGAssetID.HalloweenIconLeft, SVGAssetID.HalloweenIconCenter, SVGAssetID.HalloweenIconRight};
					string[] description = {Translator.Translate(Translator.WordType.EXTRA201) + "!"};
					// The last paragraph reuses the countdown text, with "(number)" replaced by
					// the days left, and wraps it in a red rich-text tag.
					string[] detail1 = {Translator.Translate(Translator.WordType.EXTRA255) + "\n\n" + 
										Translator.Translate(Translator.WordType.EXTRA217) + "\n\n " +
										Translator.Translate(Translator.WordType.EXTRA218) + "\n\n <color=red>" + Translator.Translate(Translator.WordType.EXTRA41).Replace("(number)", GameParam.DaysLeftHalloween.ToString()) + "</color>"};
					SceneManager.Instance.SetCurrentSceneChild<GenericScene>(new object[]{GenericScene.SetupType.GENERIC_TWO,description,detail1,null,icon,null});
				}, true);
				button.SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.SPRITE_SWAP, null, Resources.Load<SVGImporter.SVGAsset>("Source/UI/General/btn_info_pressed"));
			}

			{
				// Each label that is found is also kept in m_tmpList.
				var child = m_upperCenter.transform.FindChild("eventCountDown");
				if(child != null)
				{
					m_eventCountDown = child.GetComponent<TMPro.TextMeshPro>();
					m_tmpList.Add(m_eventCountDown);
				}
			}

			{
				var child = m_upperCenter.transform.FindChild("ribbon/title");
				if(child != null)
				{
					m_titleText = child.GetComponent<TMPro.TextMeshPro>();
					m_tmpList.Add(m_titleText);
				}
			}

			{
				var child = m_upperCenter.transform.FindChild("countBoard/countLabel");
				if(child != null)
				{
					m_givenCountText = child.GetComponent<TMPro.TextMeshPro>();
					m_tmpList.Add(m_givenCountText);
				}
			}

			{
				var child = m_upperCenter.transform.FindChild("countBoard/treat/countText");
				if(child != null)
				{
					m_treatCountText = child.GetComponent<TMPro.TextMeshPro>();
					m_tmpList.Add(m_treatCountText);
				}
			}

			{
				var child = m_upperCenter.transform.FindChild("countBoard/trick/countText");
				if(child != null)
				{
					m_trickCountText = child.GetComponent<TMPro.TextMeshPro>();
					m_tmpList.Add(m_trickCountText);
				}
			}


			// The "(number)" placeholder in the translated text is replaced with
			// GameParam.DaysLeftHalloween.
			UtilityLib.ChangeText(m_eventCountDown, Translator.Translate(Translator.WordType.EXTRA41).Replace("(number)", GameParam.DaysLeftHalloween.ToString()));
			UtilityLib.ChangeText(m_titleText, "Halloween");
			UtilityLib.ChangeText(m_givenCountText, "Costumes Unlocked");

			// Counts the unlocked costumes in each list. For example, if 5 of the trick indices
			// are unlocked, the trick label reads "5/16".
			m_trickOutfitTotal = 0;
			for(int i = 0; i < m_trickOutfitSenpai.Count; i++)
			{
				if(HalloweenData.IsCostumeUnlocked(m_trickOutfitSenpai[i],true))
				{
					m_trickOutfitTotal++;
				}
			}
			m_treatOutfitTotal = 0;
			for(int i = 0; i < m_treatOutfitSenpai.Count; i++)
			{
				if(HalloweenData.IsCostumeUnlocked(m_treatOutfitSenpai[i],false))
				{
					m_treatOutfitTotal++;
				}
			}

			UtilityLib.ChangeText(m_treatCountText, m_treatOutfitTotal.ToString() + "/16");
			UtilityLib.ChangeText(m_trickCountText, m_trickOutfitTotal.ToString() + "/16");

			// At 16 or more a list is complete, and its "doneRef" mark is shown.
			if(m_treatOutfitTotal >= 16)
			{
				UtilityLib.SafeSetActive(m_upperCenter.transform.FindChild("countBoard/treat/doneRef").gameObject, true);

			}
			if(m_trickOutfitTotal >= 16)
			{
				UtilityLib.SafeSetActive(m_upperCenter.transform.FindChild("countBoard/trick/doneRef").gameObject, true);
			}
		}
		
		Transform refObject = m_rootObj.transform.FindChild("doneReference");
		if(refObject != null)
		{
			SVGImporter.SVGRenderer renderer = refObject.GetComponent<SVGImporter.SVGRenderer>();
			if(renderer != null)
			{
				m_highlightOnSelect = renderer.vectorGraphics;
			}
		}

		// Both arrays have 21 slots and are indexed by area number below, so the cafe must not
		// have more than 21 areas.
		m_buttonObjs = new Transform[21];

		m_UIButtons = new PRIRORA.UI.UIButton[21];
		//Make the senpai objects be on the UI layer.
		if(m_senpaiObjs != null)
		{
			// Every descendant, including inactive ones, moves to the UI layer. _DisposeScene sets
			// them back to Default.
			foreach(GameObject entry in m_senpaiObjs)
			{
				if(entry != null)
				{
					Transform[] list = entry.GetComponentsInChildren<Transform>(true);
					if(list != null)
					{
						foreach(Transform trans in list)
						{
							trans.gameObject.layer = LayerMask.NameToLayer("UI");
						}
					}
				}
			}
		}

		//Adjust color and hooks of the individual characters and scenes.
		for(int i = 0; i < GameManager.Instance.GetCafe.CurrentAreaArray.Length; i++)
		{
			// These copies of the loop values give each button callback its own area index and
			// character index.
			int index = i;
			// The button objects in the prefab are named by area number: "0", "1", and so on.
			m_buttonObjs[i] = m_rootObj.transform.FindChild(i.ToString());
			int charIndex = GameManager.Instance.GetCafe.CurrentAreaArray[i].CharacterIndexInArea;

			//Disable unactive renderers for rendering performance. 
			if(m_senpaiObjs != null && m_senpaiObjs[i] != null)
			{	
				Transform prop = m_senpaiObjs[i].transform.FindChild("prop");
				if(prop != null)
				{
					// The renderers of every area that has a "prop" child are collected in this
					// field, so all of them are re-enabled on dispose.
					SVGImporter.SVGRenderer[] prevRend = m_propRend;
					m_propRend = prop.GetComponentsInChildren<SVGImporter.SVGRenderer>(true);
					if(m_propRend != null)
					{
						// Each prop renderer is disabled while its GameObject is left active.
						for(int j = 0; j < m_propRend.Length; j++)
						{
							m_propRend[j].gameObject.SetActive(false);
							m_propRend[j].gameObject.SetActive(true);
							m_propRend[j].enabled = false;
						}
					}
					m_propRend = UtilityLib.AppendRenderers(prevRend, m_propRend);
				}

				Transform prop2 = m_senpaiObjs[i].transform.FindChild("Inflatable mini pool");
				if(prop2 != null)
				{
					SVGImporter.SVGRenderer[] prevRend2 = m_propRend2;
					m_propRend2 = prop2.GetComponentsInChildren<SVGImporter.SVGRenderer>(true);
					if(m_propRend2 != null)
					{
						for(int j = 0; j < m_propRend2.Length; j++)
						{
							m_propRend2[j].gameObject.SetActive(false);
							m_propRend2[j].gameObject.SetActive(true);
							m_propRend2[j].enabled = false;
						}
					}
					m_propRend2 = UtilityLib.AppendRenderers(prevRend2, m_propRend2);
				}

				// Reparenting the button under the senpai makes it follow that character, placed
				// 230 units below the character's origin in local space.
				m_buttonObjs[i].transform.parent = m_senpaiObjs[i].transform;
				m_buttonObjs[i].transform.localPosition = Vector3.down * 230.0f;
				//We just need the gameobject. Does not need to be active. The renderer is enough
				SVGImporter.SVGRenderer button = m_buttonObjs[i].transform.GetComponent<SVGImporter.SVGRenderer>();
				// A character without a new Halloween visit gets a brown marker and no UIButton,
				// so its slot in m_UIButtons stays null.
				if(!HalloweenData.isHalloweenNewVisit(charIndex))
				{
					button.color = m_colorBrown;    
				}
				else
				{
					button.color = m_colorOrange;
					m_UIButtons[i] = UILib.AddDefaultButton(m_buttonObjs[i], ()=>
					{
						_OnSenpaiPress(index,charIndex);
					}, true);
					m_UIButtons[i].SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.SPRITE_SWAP, null, m_highlightOnSelect);
					// Hovering turns the marker white, and hover-off restores orange. The null
					// check covers a renderer that has been destroyed, because Unity objects
					// compare equal to null after destruction.
					m_UIButtons[i].HoverOffDeleg = () =>
					{
						if(button != null)
						{
							button.color = m_colorOrange;
						}
					};
					m_UIButtons[i].HoverOverDeleg = () =>
					{
						if(button != null)
						{
							button.color = Color.white;
						}
					};
				}
			}
			else
			{
				//No senpai (eg. 29 senpai 12 areas)
				m_buttonObjs[i].gameObject.SetActive(false);   
			}
		}

		//Interior Upper Left
		m_upperLeft = m_rootObj.transform.FindChild("UPPER_LEFT").gameObject;
		// The back button exits this scene through OnDeviceBackButtonPress, the same path as the
		// device back key.
		Transform backTrans = m_rootObj.transform.FindChild("UPPER_LEFT/back button");
		if(backTrans != null)
		{
			PRIRORA.UI.UIButton backButton = UILib.AddDefaultButton(backTrans, OnDeviceBackButtonPress, true);
			backButton.SetAnimation(PRIRORA.UI.UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BackButtonPress));
		}

		m_webLine = m_rootObj.transform.FindChild("UPPER_LEFT/web/webLine");
		m_spiderPosTrans = m_rootObj.transform.FindChild("UPPER_LEFT/web/webLine/spiderPos");
		m_spiderTrans = m_rootObj.transform.FindChild("UPPER_LEFT/web/spider");
		// The web line's local scale ping-pongs toward (0.3, 1, 0), and _UpdateScene moves the
		// spider onto spiderPos, a child of the line, so the spider follows the animated line.
		AnimationLib.PingPongLerpLocalScaleGameObject(m_webLine.gameObject,new Vector3(0.3f,1.0f,0.0f),1.2f);
	}

	protected override bool _HasInitializeScene()
	{
		// Initialization counts as done only once the prefab has been loaded and instantiated.
		if(m_rootObj == null)
		{
			return false;
		}

		return true;
	}

	protected override void _UnpauseScene()
	{
		// Restores the root and the two HUD groups that the info button hides before it opens its
		// panel.
		Root.SetActive(true);
		UtilityLib.SafeSetActive(m_upperCenter, true);
		UtilityLib.SafeSetActive(m_upperLeft, true);
	}

	/// <summary>
	/// Takes the buttons off the senpai objects and undoes the UI layer change and the disabled
	/// prop renderers so the senpai objects render normally on the map again.
	/// </summary>
	protected override void _DisposeScene()
	{
		if(m_buttonObjs != null)
		{
			// Destroys the button objects, which were reparented under the senpai objects and
			// would otherwise stay on them.
			for(int i = 0; i < m_buttonObjs.Length; i++)
			{
				if(m_buttonObjs[i] != null)
				{
					UtilityLib.SafeDestroy(m_buttonObjs[i].gameObject);
				}
			}
		}

		//Return the senpai objects to the default layer.
		if(m_senpaiObjs != null)
		{
			// Undoes the layer change from initialization on every descendant, including inactive
			// ones.
			foreach(GameObject entry in m_senpaiObjs)
			{
				if(entry != null)
				{
					Transform[] list = entry.GetComponentsInChildren<Transform>(true);
					if(list != null)
					{
						foreach(Transform trans in list)
						{
							trans.gameObject.layer = LayerMask.NameToLayer("Default");
						}
					}
				}
			}
		}

		// Re-enables the prop renderers that were turned off during initialization.
		if(m_propRend != null)
		{
			for(int i = 0; i < m_propRend.Length; i++)
			{
				m_propRend[i].enabled = true;
			}
		}

		if(m_propRend2 != null)
		{
			for(int i = 0; i < m_propRend2.Length; i++)
			{
				m_propRend2[i].enabled = true;
			}
		}
	}

	protected override void _UpdateScene(float dt)
	{
		//Keep updating this scene so it continues cloud animation.
		if(GameScene.Instance != null)
		{ 
			// Called every frame so the map behind this overlay keeps scrolling.
			GameScene.Instance.UpdateMapScroll();
		}

		if(m_spiderTrans != null && m_spiderPosTrans != null)
		{
			// Copies the world position each frame, so the spider tracks spiderPos as the web
			// line's scale animates.
			m_spiderTrans.position = m_spiderPosTrans.position;	
		}
	}

	public override void OnDeviceBackButtonPress ()
	{
		// ExitCurrentScene ends this HUD scene. When SceneManager is absent, the press does
		// nothing.
		if(SceneManager.Instance != null)
		{
			SceneManager.Instance.ExitCurrentScene();
		}
	}

	private void _OnSenpaiPress(int index, int charIndex)
	{
		// Acts only while all three managers exist and the character still counts as a new
		// Halloween visit.
		if(SceneManager.Instance == null || GameManager.Instance == null || CharacterManager.Instance == null)
		{
			return;
		}

		if(!HalloweenData.isHalloweenNewVisit(charIndex))
		{
			return;
		}

		//Don't play the sfx if we have not open yet. We have a custom sfx for that one.
		if(DataManager.Instance != null && DataManager.Instance.GetSpecialOutfitState(charIndex, 3) <= 0)
		{
			if(SoundManager.Instance != null)
			{
				SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
			}
		}

		//This button will no longer blink in Halloween Village. One button-press confirms the player has seen this Halloween event's outfit.
		SVGImporter.SVGRenderer button = m_buttonObjs[index].transform.GetComponent<SVGImporter.SVGRenderer>();
		// Marks the area as seen within this HUD by turning it brown and disabling its button,
		// which matches how a character with no new visit looks.
		button.color = m_colorBrown;
		// The bounds and null checks cover areas that never got a UIButton.
		if(index < m_UIButtons.Length && m_UIButtons[index] != null)
		{
			m_UIButtons[index].IsEnabled = false;
		}

		// Leaves this HUD, then opens HalloweenScene with the character index as its parameter,
		// and then hides the game map root.
		SceneManager.Instance.ExitCurrentScene();
		SceneManager.Instance.SetCurrentSceneChild<HalloweenScene>(charIndex);
		UtilityLib.SafeSetActive(GameScene.Instance.Root,false);
	}
}
