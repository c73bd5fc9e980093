/*
 * Builds the Valentine event overlay on top of the café map from a prefab, using the senpai
 * character objects passed in by the caller. _InitializeScene sets up the info button, the
 * chocolate-box counter, the event countdown and one chocolate button under each senpai, and moves
 * those characters onto the UI layer. Pressing a senpai button fades to black and opens
 * ValentinesChocolate for that character. When the scene is unpaused it refreshes the counter and
 * chocolate frames. _DisposeScene destroys the buttons, returns the characters to the Default
 * layer and re-enables their hidden prop renderers.
 */
using UnityEngine;
using UI = PRIRORA.UI;
using TMPro;
using System;
using SVGImporter;

public class WhiteDayHUD : Scene
{
  /// <summary>
  /// Prop renderers gathered from every senpai during init; they are disabled while the HUD is
  /// shown and re-enabled in _DisposeScene.
  /// </summary>
  private SVGRenderer[] m_propRend;
  private SVGRenderer[] m_propRend2;
  /// <summary>
  /// Graphic taken from the "complete" child, swapped onto m_counterColorRend once the box count
  /// reaches DataManager.MAN_NUMBER.
  /// </summary>
  private SVGAsset m_counterAltColor;
  private SVGRenderer m_counterColorRend;

  private GameObject m_rootObj;
  
  private UI.UIButton[] m_UIButtons;
	private Transform[] m_buttonObjs;
  private GameObject [] m_senpaiObjs;
  private GameObject m_upperCenter;
  private GameObject m_upperLeft;

  private TextMeshPro m_eventCountDown;
  private TextMeshPro m_counter;
  private Transform m_backButton;
  private Transform m_infoBtnTrans;


  public WhiteDayHUD()
  {
  }

  protected override void _InitializeScene(params object[] param)
  {
		// With no parameters nothing is built and m_rootObj stays null, so _HasInitializeScene
		// reports false.
		if(param == null) {
			return;
		}

    m_rootObj = Resources.Load<GameObject>("Prefabs/Feb Major/ValentinesHUD");
    if(m_rootObj != null)
    {
      m_rootObj = Instantiate(m_rootObj) as GameObject;
      m_rootObj.transform.localScale = Main.Instance.AspectScale;
      m_rootObj.transform.parent = Root.transform;
      UILib.AutoPositionOnScreen(m_rootObj);
    }
    UtilityLib.SetLossyScale(m_rootObj.transform.FindChild("bg"),new Vector3(Screen.width, Screen.height, 1));

    m_upperCenter = m_rootObj.transform.FindChild("UPPER_CENTER").gameObject;

    // The senpai array is only used when exactly 21 objects are passed. With any other count the
    // info button, counter, countdown and senpai buttons are skipped, but the button arrays and
    // back button are still set up. The cast works only if the caller's params array is really a
    // GameObject[].
    if(param.Length == 21) {
			m_senpaiObjs = (GameObject [])param;
      //--- SETUP INFO BUTTON ---
      m_infoBtnTrans = m_rootObj.transform.FindChild("UPPER_RIGHT/infoBtn");
      if(m_infoBtnTrans != null) {
        // Opens a GENERIC_TWO child scene whose body text puts the days left into the EXTRA41
        // line, shown in red.
        var button = UILib.AddDefaultButton(m_infoBtnTrans, ()=> {
          string [] title = { 
            Translator.Translate(Translator.WordType.EXTRA360) + "!"
          };
          string [] body = { 
            Translator.Translate(Translator.WordType.EXTRA363) + "\n\n<color=red>" + Translator.Translate(Translator.WordType.EXTRA41).Replace("(number)",GameParam.DaysLeftValentines.ToString()) + "</color>"
          };
          SVGAssetID [] icons = { 
            SVGAssetID.Size, SVGAssetID.ValentinesCenter, SVGAssetID.Size
          };
          SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.GENERIC_TWO, title, body, null, icons, null);
        });
        button.SetAnimation(UI.UIButton.HoverAnimTypes.SPRITE_SWAP, null,Resources.Load<SVGAsset>("Source/UI/General/btn_info_pressed"));
      }
      //-- Boxes counter
      Transform tempT = m_rootObj.transform.FindChild("UPPER_CENTER");
      if(tempT != null) {
        Transform title = tempT.FindChild("title");
        UtilityLib.ChangeText(title.GetComponent<TextMeshPro>(), Translator.Translate(Translator.WordType.EXTRA360));
        Transform counterTop = tempT.FindChild("countBoard");
        if(counterTop != null) {
          Transform counterLabel = counterTop.FindChild("countLabel");
          UtilityLib.ChangeText(counterLabel, Translator.Translate(Translator.WordType.EXTRA358));
          Transform counterText = counterTop.FindChild("countText");
          this.m_counter = counterText.GetComponent<TextMeshPro>();
          // Shows boxes given out of 34, e.g. 12 boxes gives "12/34".
          UtilityLib.ChangeText(this.m_counter, ValentinesData.ChocolateBoxesGiven().ToString() + "/34");
          Transform counterColor = counterTop.FindChild("countColor");
          if(counterColor != null) {
            Transform completeBox = counterColor.FindChild("complete");
            if(completeBox != null) {
              var vectorgraph = completeBox.GetComponent<SVGRenderer>();
              if(vectorgraph != null) {
                this.m_counterAltColor = vectorgraph.vectorGraphics;
              }
            }

            this.m_counterColorRend = counterColor.GetComponent<SVGRenderer>();
            // Switches to the complete colour only when every character has been given a box;
            // nothing here or in _UnpauseScene switches it back.
            if(ValentinesData.ChocolateBoxesGiven() == DataManager.MAN_NUMBER) {
              this.m_counterColorRend.vectorGraphics = this.m_counterAltColor;
            }
          }
        } // -- COUNT BOARD

      } // --- UPPER CENTER


      // event count down
      Transform countDown = m_upperCenter.transform.FindChild("eventCountDown");
      if(countDown != null)
      {
        m_eventCountDown = countDown.GetComponent<TextMeshPro>();
        // Replaces the "(number)" placeholder with the days remaining, e.g. 3 days turns it into
        // "3".
        UtilityLib.ChangeText(m_eventCountDown, Translator.Translate(Translator.WordType.EXTRA41).Replace("(number)", GameParam.DaysLeftValentines.ToString()));
      }
		}

    m_buttonObjs = new Transform[21];
    m_UIButtons = new UI.UIButton[21];

    if(m_senpaiObjs != null)
    {
      //move the senpai to the correct layer
      foreach(GameObject senpai in m_senpaiObjs)
      {
        if(senpai != null)
        {
          Transform[] list = senpai.GetComponentsInChildren<Transform>(true);
          if(list != null)
          {
            foreach (Transform temp in list)
            {
              // Sets every descendant, inactive ones included, so the whole character renders with
              // the HUD's UI layer.
              temp.gameObject.layer = LayerMask.NameToLayer("UI");
            }
          }
        }
      } //--- END FOR EACH

      //--- Step 1: Setup the senpai animations and buttons
      for(int index=0; index< GameManager.Instance.GetCafe.CurrentAreaArray.Length; ++index) 
      {
        // A for-loop variable is shared by all iterations in C#, so the lambda below needs this
        // per-iteration copy to keep its own index.
        int buttonIndex = index;
				m_buttonObjs[index] = m_rootObj.transform.FindChild(index.ToString());

        int charIndex = GameManager.Instance.GetCafe.CurrentAreaArray[index].CharacterIndexInArea;

        if (m_senpaiObjs[index] != null) 
        {
          Animator charAnim = m_senpaiObjs[index].GetComponent<Animator>();
          if(charAnim != null)
          {
            // Characters currently in the MaidCafeMaid state have their parent moved 100 units
            // along x before switching to their idle animation.
            if(charAnim.GetCurrentAnimatorStateInfo(0).IsName("MaidCafeMaid"))
            {
              m_senpaiObjs[index].transform.parent.localPosition = new Vector3(100,0,0);
            }

            charAnim.Play(CharacterManager.m_characterIdleAnimation[charIndex]); 
          }

          Transform prop = m_senpaiObjs[index].transform.FindChild("prop");
          if (prop!=null) 
          {
            // Renderers from every character with a "prop" child are collected here, so
            // _DisposeScene re-enables them all.
            SVGRenderer[] prevRend = m_propRend;
            m_propRend = prop.GetComponentsInChildren<SVGRenderer>(true);
            if (m_propRend != null) {
              for (int i = 0; i < m_propRend.Length; i++) {
                // Each renderer's object is deactivated and reactivated, then the renderer itself
                // is disabled, hiding the prop until _DisposeScene turns it back on.
                m_propRend[i].gameObject.SetActive(false);
                m_propRend[i].gameObject.SetActive(true);
                m_propRend[i].enabled = false;
              }
            }
            m_propRend = UtilityLib.AppendRenderers(prevRend, m_propRend);
          }
          Transform prop2 = m_senpaiObjs[index].transform.FindChild("Inflatable mini pool");
          if (prop2 != null) 
          {
            SVGRenderer[] prevRend2 = m_propRend2;
            m_propRend2 = prop2.GetComponentsInChildren<SVGRenderer>(true);
            if (m_propRend2 != null) {
              for (int i = 0; i < m_propRend2.Length; i++) {
                m_propRend2[i].gameObject.SetActive(false);
                m_propRend2[i].gameObject.SetActive(true);
                m_propRend2[i].enabled = false;
              }
            }
            m_propRend2 = UtilityLib.AppendRenderers(prevRend2, m_propRend2);
          }

          // Parenting the button to the senpai makes it follow the character, placed 230 units
          // below it. It then sits outside Root, which is why _DisposeScene destroys these buttons
          // one by one.
          m_buttonObjs[index].parent = m_senpaiObjs[index].transform;
          m_buttonObjs[index].localPosition = Vector3.down * 230;

          SVGFrameAnimator chocAnim = m_buttonObjs[index].GetComponent<SVGFrameAnimator>();
          // Characters not on a new Valentine visit get no button and their chocolate graphic is
          // hidden. Otherwise the frame shows their chocolate level and a press goes to
          // _OnSenpaiPress.
          if(!ValentinesData.isValentinesNewVisit(charIndex)) 
          {
            UtilityLib.SafeSetActive(chocAnim.gameObject, false);
          }
          else 
          {
            chocAnim.frameIndex = ValentinesData.SenpaiChocolateLevel(charIndex);
            m_UIButtons[index] = UILib.AddDefaultButton(m_buttonObjs[index], () => _OnSenpaiPress(buttonIndex, charIndex));
            m_UIButtons[index].SetAnimation(UI.UIButton.HoverAnimTypes.POPUP_SCALE);
            m_UIButtons[index].HoverOffDeleg = () => { };
            m_UIButtons[index].HoverOverDeleg = () => { };
          }
        }
        else 
        {
          // A slot with no senpai object keeps its button hidden.
          m_buttonObjs[index].gameObject.SetActive(false);
        }
          
      }
    }

    // ------- MENU BUTTONS ------ //
		m_upperLeft = m_rootObj.transform.FindChild("UPPER_LEFT").gameObject;
		m_backButton = m_rootObj.transform.FindChild("UPPER_LEFT/back button");
		if(m_backButton != null) {
			var button = UILib.AddDefaultButton(m_backButton, OnDeviceBackButtonPress);
      button.SetAnimation(UI.UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BackButtonPress));
		}

  }

  /// <summary>
  /// Reports initialized only once the prefab has been loaded and instantiated.
  /// </summary>
  protected override bool _HasInitializeScene()
  {
    if(m_rootObj == null)
    {
      return false;
    }

    return true;
  }

  protected override void _UnpauseScene()
  {
    Root.SetActive(true);

    //Things to turn ON
    UtilityLib.SafeSetActive(m_backButton, true);
    UtilityLib.SafeSetActive(m_upperCenter, true);
    UtilityLib.SafeSetActive(m_upperLeft, true);

    // Rechecks completion on return from ValentinesChocolate, since a box may have been given
    // there.
    if(ValentinesData.ChocolateBoxesGiven() == DataManager.MAN_NUMBER) {
      this.m_counterColorRend.vectorGraphics = this.m_counterAltColor;
    }
    UtilityLib.ChangeText(m_counter,ValentinesData.ChocolateBoxesGiven().ToString() + "/34");

    for(int i = 0; i < GameManager.Instance.GetCafe.CurrentAreaArray.Length; ++i) 
    {
      int charIndex = GameManager.Instance.GetCafe.CurrentAreaArray[i].CharacterIndexInArea;
      // Only indices within 0..MAN_NUMBER-1 are refreshed; other slots keep their chocolate frame
      // as it was.
      if(charIndex >= 0 &&  charIndex < DataManager.MAN_NUMBER) 
      {
        SVGFrameAnimator chocAnim = m_buttonObjs[i].GetComponent<SVGFrameAnimator>();
        chocAnim.frameIndex = ValentinesData.SenpaiChocolateLevel(charIndex);
      }
    }

    // Completes the black fade started in _OnSenpaiPress, so the screen is not left black after
    // returning.
    if(TransitionAnimationManager.PreviousAnimation == TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN)
    {
      TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT);
    }
  }

  protected override void _DisposeScene()
  {
    // The buttons were reparented under the senpai objects, so they must be destroyed here rather
    // than with Root.
    if(m_buttonObjs != null) {
      for(int i = 0; i < m_buttonObjs.Length; i++)
      {
        if(m_buttonObjs[i] != null)
        {
          UtilityLib.SafeDestroy(m_buttonObjs[i].gameObject);
        }
      }
    }

    if(m_senpaiObjs != null)
    {
      foreach(GameObject senpai in m_senpaiObjs)
      {
        if(senpai != null)
        {
          Transform[] list = senpai.GetComponentsInChildren<Transform>(true);
          if(list != null)
          {
            foreach(Transform temp in list)
            {
              // Every descendant goes to Default, whatever layer it had before init.
              temp.gameObject.layer = LayerMask.NameToLayer("Default");
            }
          }
        }
      } //--- END FOR EACH
    }

    //enable the powerups so they show up while we are in the map.
    if(m_propRend != null) {
      for(int i = 0; i < m_propRend.Length; i++) 
      {
        m_propRend[i].enabled = true;
      }
    }
    if(m_propRend2 != null) {
      for(int i = 0; i < m_propRend2.Length; i++) 
      {
        m_propRend2[i].enabled = true;
      }
    }
  }

  protected override void _UpdateScene(float dt)
  {
    // Keeps the map underneath scrolling while this HUD is on top.
    if(GameScene.Instance != null) 
    {
      GameScene.Instance.UpdateMapScroll();
    }
  }

  /// <summary>
  /// Also serves as the on-screen back button's handler. It plays the cancel sound and leaves the
  /// scene, and either step is skipped if its manager is missing.
  /// </summary>
  public override void OnDeviceBackButtonPress()
  {
    if(SoundManager.Instance != null) 
	  {
		  SoundManager.Instance.PlaySFX(SoundManager.SfxID.Cancel);
	  }
    if(SceneManager.Instance != null)
    {
      SceneManager.Instance.ExitCurrentScene();
    }
  }

  private void _OnSenpaiPress(int index, int charIndex)
  {
    // Does nothing unless all three managers exist.
    if(SceneManager.Instance == null || GameManager.Instance == null || CharacterManager.Instance == null) 
    {
      return;
    }
    // The visit state is checked again at press time, because it may have changed since the button
    // was created.
    if(!ValentinesData.isValentinesNewVisit(charIndex)) 
    {
      return;
    }
    if(SoundManager.Instance != null)
    {
		  SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
    }

    if(index < m_UIButtons.Length && m_UIButtons[index] != null)
    {
      // Disabling the button blocks a second press while the fade is running.
      m_UIButtons[index].IsEnabled = false;
    }

    UtilityLib.SafeSetActive(m_backButton, false);
    // Everything after the fade runs in the callback: both roots are hidden, this scene is exited,
    // WillCloseMenu is set and ValentinesChocolate opens for the pressed character.
    TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN, () => {
      UtilityLib.SafeSetActive(GameScene.Instance.Root, false);
      this.Root.SetActive(false);
      SceneManager.Instance.ExitCurrentScene();
      GameParam.WillCloseMenu = true;
      SceneManager.Instance.SetCurrentSceneChild<ValentinesChocolate>(charIndex);
    });

  }
}
