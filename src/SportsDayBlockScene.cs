/*
 * Shows a screen over the game map. Initialization hides the GameScene root, instantiates the
 * "Prefabs/Sports Day Block" prefab under this scene's root, and fills its texts, including a flag
 * count out of 30. The OK and back buttons are both wired to the handler that leaves the scene.
 * While this scene is active, its update still drives the GameScene map scroll, and disposal shows
 * the GameScene root again to undo the hide done at start.
 */
using System.Collections.Generic;

using UnityEngine;

using TMPro;
using PRIRORA.UI;


// This is for the Sports Fest Scene that block players from playing before the right timing to play and NOT already claimed. 

public class SportsDayBlockScene : Scene
{
  //  General Objects.
  private GameObject m_rootObj;
  /// <summary>
  /// Anchor groups looked up by child name in the instantiated prefab; the lookups after them
  /// expect both to exist.
  /// </summary>
  private GameObject m_middleCenter;
  private GameObject m_upperCenter;

  // TMP.
  private List<TextMeshPro> m_tmpList = new List<TextMeshPro>();
  private TextMeshPro m_infoTMP;
  private TextMeshPro m_titleText;
  private TextMeshPro m_flagsGivenText;
  private TextMeshPro m_flagCountText;
  private TextMeshPro m_okButtonTMP;

  protected override void _InitializeScene(params object[] param)
  {


    // Hidden here and shown again in _DisposeScene. GameScene may not exist, so both places check
    // for null.
    if (GameScene.Instance != null)
    {
    GameScene.Instance.Root.SetActive(false);
    }

    m_rootObj = Resources.Load<GameObject>("Prefabs/Sports Day Block");

    if (m_rootObj != null)
    {
      // Replaces the loaded prefab reference with its instance. The instance is then scaled by
      // AspectScale, parented under this scene's Root and positioned by UILib.
      m_rootObj = Object.Instantiate(m_rootObj) as GameObject;

      m_rootObj.transform.localScale = Main.Instance.AspectScale;
      m_rootObj.transform.parent = this.Root.transform;

      UILib.AutoPositionOnScreen(m_rootObj);
    }

    // Sets the world scale of "bg" to the screen size in pixels, for example 1080 by 1920 on a
    // 1080x1920 screen.
    UtilityLib.SetLossyScale(m_rootObj.transform.FindChild("bg"), new Vector3(Screen.width, Screen.height, 1f));

    m_middleCenter = m_rootObj.transform.FindChild("MIDDLE_CENTER").gameObject;
    m_upperCenter = m_rootObj.transform.FindChild("UPPER_CENTER").gameObject;
    
    // Counts the indices 0 to 29 for which GetSpecialOutfitState(i, 3) is above zero. With 7 such
    // indices, the counter text later reads "7/30".
    int flagCount = 0;
    for (int i = 0; i < 30; ++i )
    {
      if (DataManager.Instance.GetSpecialOutfitState(i, 3) > 0)
      {
        ++flagCount;
      }
    }
    
    Transform okButtonTransform = m_middleCenter.transform.FindChild("play");

    if (okButtonTransform != null)
    {
      Transform okTextTransform = okButtonTransform.FindChild("text");
      
      if (okTextTransform != null)
      {
        m_okButtonTMP = okTextTransform.GetComponent<TextMeshPro>();
        
        m_tmpList.Add(m_okButtonTMP);
      }
      
      // The OK button uses the same handler as the device back button, so pressing it leaves the
      // scene. Its sprite-swap animation uses the RedLongButtonPress SVG.
      UIButton playButton = okButtonTransform.AddDefaultButton(OnDeviceBackButtonPress, true);
      
      playButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.RedLongButtonPress));
    }
    
    Transform infoTransform = m_middleCenter.transform.FindChild("info");

    if( infoTransform != null )
    {
      m_infoTMP = infoTransform.GetComponent<TextMeshPro>();

      m_tmpList.Add(m_infoTMP);

    }

    // A path containing "/" finds nested children, here the "text" child under "header".
    Transform titleTextTransform = m_upperCenter.transform.FindChild("header/text");

    if (titleTextTransform != null)
    {
      m_titleText = titleTextTransform.GetComponent<TextMeshPro>();
      
      m_tmpList.Add(m_titleText);
    }
    
    Transform flagsGivenTextTransform = m_middleCenter.transform.FindChild("flagCountBoard/flagCountLabel");
    
    if (flagsGivenTextTransform != null)
    {
      m_flagsGivenText = flagsGivenTextTransform.GetComponent<TextMeshPro>();
      
      m_tmpList.Add(m_flagsGivenText);
    }
    
    Transform flagCountTextTransform = m_middleCenter.transform.FindChild("flagCountBoard/flagCountText");
    
    if (flagCountTextTransform != null)
    {
      m_flagCountText = flagCountTextTransform.GetComponent<TextMeshPro>();
      
      m_tmpList.Add(m_flagCountText);
    }
       
    UtilityLib.ChangeText(m_okButtonTMP, Translator.Translate(Translator.WordType.OK));
    // The "(number)" placeholder in the translated EXTRA170 text is replaced with the fixed string
    // "10".
    UtilityLib.ChangeText(m_infoTMP, Translator.Translate(Translator.WordType.EXTRA170).Replace("(number)", "10")  );
    UtilityLib.ChangeText(m_titleText, Translator.Translate(Translator.WordType.EXTRA152));
    UtilityLib.ChangeText(m_flagsGivenText, Translator.Translate(Translator.WordType.EXTRA151));
    UtilityLib.ChangeText(m_flagCountText, flagCount + "/30");
    
    Transform backButtonTransform = m_rootObj.transform.FindChild("UPPER_LEFT/back button");

    if (backButtonTransform != null)
    {
      UIButton backButton = backButtonTransform.AddDefaultButton(OnDeviceBackButtonPress, true);

      backButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BackButtonPress));
    }

    // Starts a black fade-out only when the previous transition is NONE; otherwise no transition
    // is started here.
    if(TransitionAnimationManager.PreviousAnimation == TransitionAnimationManager.TransitionTypes.NONE)
    {
      TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT);
	}
  }

  /// <summary>
  /// Treats the scene as initialized once the instantiated root object exists.
  /// </summary>
  protected override bool _HasInitializeScene()
  {
    if (m_rootObj == null)
    {
      return false;
    }
    return true;
  }

  protected override void _UnpauseScene()
  {
    // Shows this scene's root again when the scene resumes.
    this.Root.SetActive(true);
  }

  protected override void _DisposeScene()
  {
    if (GameScene.Instance != null)
    {
      GameScene.Instance.Root.SetActive(true);
    }
  }

  protected override void _UpdateScene(float dt)
  {
    if (GameScene.Instance != null)
    {
      // Keeps the hidden GameScene map scroll updating on each update while this scene is active.
      GameScene.Instance.UpdateMapScroll();
    }
  }

  // If OS' back button is pressed.
  public override void OnDeviceBackButtonPress()
  {

    // Exit Scene.
    if (SceneManager.Instance != null)
    {
      // Both the OK and back buttons end up here, so either one exits the current scene through
      // SceneManager.
      SceneManager.Instance.ExitCurrentScene();
    }
  }
}
