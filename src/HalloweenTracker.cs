/*
 * Builds and runs the Halloween costume tracker screen: it instantiates the HalloweenTracker
 * prefab under the scene root, wires the back, info, page-arrow and CG buttons, and animates
 * candles, a spider web and scrolling fog. Two pages, treat (0) and trick (1), share one row of 16
 * portraits, and m_treatOutfitSenpai and m_trickOutfitSenpai split senpai indices 0 to 31 between
 * them, each index once. Unlock totals are counted once in _InitializeScene through HalloweenData.
 * Then _OnPageChange swaps backgrounds, frames and CG buttons and has _SetSenpaiPortraits redraw
 * the faces. While open, the screen hides GameScene's root, and _DisposeScene shows it again.
 */
using UnityEngine;
using System.Collections.Generic;

using SVGImporter;
using TMPro;
using PRIRORA.UI;

public class HalloweenTracker : Scene
{
  /// <summary>
  /// Holds the loaded prefab asset first, then the instance; _HasInitializeScene reports setup done
  /// once this is non-null.
  /// </summary>
  GameObject m_rootObj;


  //Fog Stuff
  Transform m_bgTreat;
  Transform m_frameTreat;
  Transform m_web1;
  Transform m_web2;

  Transform m_bgTrick;
  Transform m_frameTrick;

  Transform m_fogRoot;
  Transform m_fog1;
  Transform m_fog2;
  Transform m_fog3;


  Transform m_webLine;
  Transform m_spiderPosTrans;
  Transform m_spiderTrans;

  Transform m_candleSet1;
  Transform m_candleSet2;

  GameObject m_cgButton1;
  GameObject m_cgButton2;

  Transform m_pictureRoot;
  /// <summary>
  /// 0 shows the treat page and 1 the trick page; it starts at 0, but the _OnPageChange call at the
  /// end of setup flips it, so the screen opens on the trick page.
  /// </summary>
  int m_pageNumber;

  /// <summary>
  /// Portrait slot i on the treat page shows senpai m_treatOutfitSenpai[i]. Both lists hold 16
  /// entries to match the 16 portrait children and the "/16" counter text.
  /// </summary>
  List<int> m_treatOutfitSenpai = new List<int> {3, 4, 6, 2, 28, 29, 1, 22, 12, 27, 19, 11, 8, 0, 18, 20};
  List<int> m_trickOutfitSenpai = new List<int> {23, 24, 17, 30, 9, 16, 15, 31, 26, 13, 21, 10, 25, 7, 5, 14};

  /// <summary>
  /// Filled in child order from pictureRoot, so position i here lines up with position i in both
  /// senpai lists.
  /// </summary>
  List<SVGRenderer> m_portraits = new List<SVGRenderer>();

  /// <summary>
  /// Counted once during setup and not updated while the screen stays open; each runs from 0 to 16
  /// and drives its counter text and CG button.
  /// </summary>
  int m_totalTrickOutfits;
  int m_totalTreatOutfits;


  TextMeshPro m_trickTitle;
  TextMeshPro m_trickCounter;

  TextMeshPro m_treatTitle;
  TextMeshPro m_treatCounter;

  Transform m_infoBtnTrans;

  //Top Stuff
  GameObject m_upperCenter;
  GameObject m_upperLeft;

  TextMeshPro m_eventCountDown;


  protected override void _InitializeScene(params object[] param)
  {
    //************ SETUP VIEW ************//
    m_rootObj = Resources.Load<GameObject>("Prefabs/HalloweenTracker");
    if (m_rootObj != null)
    {
      m_rootObj = Instantiate(m_rootObj) as GameObject;
      m_rootObj.transform.localScale = Main.Instance.AspectScale;
      m_rootObj.transform.parent = Root.transform;
    }

    UILib.AutoPositionOnScreen(m_rootObj);
    Transform buttonTrans;

    // Back
    buttonTrans = m_rootObj.transform.FindChild("UPPER_LEFT/back button");
    if (buttonTrans != null)
    {
      UIButton backButton = UILib.AddDefaultButton(buttonTrans, OnDeviceBackButtonPress);
      backButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BackButtonPress), null);
    }

    m_upperCenter = m_rootObj.transform.FindChild("UPPER_CENTER").gameObject;
    m_upperLeft = m_rootObj.transform.FindChild("UPPER_LEFT").gameObject;

    // Event Event count down
    Transform countDownTrans = m_upperCenter.transform.FindChild("eventCountDown");
    if (countDownTrans != null)
    {
      m_eventCountDown = countDownTrans.GetComponent<TextMeshPro>();
      // Built once by replacing the "(number)" placeholder with GameParam.DaysLeftHalloween, so
      // the countdown is not refreshed while the screen stays open.
      UtilityLib.ChangeText(m_eventCountDown, Translator.Translate(Translator.WordType.EXTRA41).Replace("(number)", GameParam.DaysLeftHalloween.ToString()));
    }

    // Help Button
    m_infoBtnTrans = m_upperCenter.transform.FindChild("infoBtn");
    if (m_infoBtnTrans != null)
    {
      UIButton btn1 = UILib.AddDefaultButton(m_infoBtnTrans,
        delegate ()
        {
          // Opens a GenericScene child with a short title on the left, the event description on
          // the right ending in the same days-left text in red, and three Halloween icons.
          string[] leftDesc = new string[] { Translator.Translate(Translator.WordType.EXTRA201) + "!" };
          string[] rightDesc = new string[] { Translator.Translate(Translator.WordType.EXTRA255) + "\n\n" + Translator.Translate(Translator.WordType.EXTRA217) + "\n\n " +
            Translator.Translate(Translator.WordType.EXTRA218) + "\n\n <color=red>" + Translator.Translate(Translator.WordType.EXTRA41).Replace("(number)", GameParam.DaysLeftHalloween.ToString()) + "</color>" };
          SVGAssetID[] svg = new SVGAssetID[] { SVGAssetID.HalloweenIconLeft, SVGAssetID.HalloweenIconCenter, SVGAssetID.HalloweenIconRight };
          SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.GENERIC_TWO, leftDesc, rightDesc, null, svg, null);
          return;
        }
        );
      btn1.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, Resources.Load <SVGAsset>("Source/UI/General/btn_info_pressed"), null);
    }


    // Arrows
    buttonTrans = m_rootObj.transform.FindChild("UPPER_CENTER/frameLeft");
    if(buttonTrans != null)
    {
      // Both arrows call the same toggle; with two pages, either direction lands on the other one.
      UIButton backButton = UILib.AddDefaultButton(buttonTrans, _OnPageChange);
      backButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.ArrowButtonPress), null);
    }

    buttonTrans = m_rootObj.transform.FindChild("UPPER_CENTER/frameRight");
    if (buttonTrans != null)
    {
      UIButton backButton = UILib.AddDefaultButton(buttonTrans, _OnPageChange);
      backButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.ArrowButtonPress), null);
    }


    //************ SETUP BGS ************//
    // Resize them all
    Transform bgTrans = m_rootObj.transform.FindChild("bg");
    // Each background takes a scale built from the screen's pixel width and height.
    UtilityLib.SetLossyScale(bgTrans, new Vector3(UnityEngine.Screen.width, UnityEngine.Screen.height, 1));

    m_bgTreat = m_rootObj.transform.FindChild("bgTreat");
    UtilityLib.SetLossyScale(m_bgTreat, new Vector3(UnityEngine.Screen.width, UnityEngine.Screen.height, 1));

    m_bgTrick = m_rootObj.transform.FindChild("bgTrick");
    UtilityLib.SetLossyScale(m_bgTrick, new Vector3(UnityEngine.Screen.width, UnityEngine.Screen.height, 1));



    //************ SETUP DECORATIONS ************//
    // back webs & Candles
    m_web1 = m_rootObj.transform.FindChild("UPPER_RIGHT/web");
    m_web2 = m_rootObj.transform.FindChild("UPPER_LEFT/web");

    m_fogRoot = m_rootObj.transform.FindChild("UPPER_CENTER/fogRoot");

    m_candleSet1 = m_rootObj.transform.FindChild("MIDDLE_CENTER/candleRoot/candleSetA");
    AnimationLib.PingPongLerpLocalPosGameObject(m_candleSet1.gameObject, new Vector3(0, 100, 0), 3f);
    m_candleSet2 = m_rootObj.transform.FindChild("MIDDLE_CENTER/candleRoot/candleSetB");
    AnimationLib.PingPongLerpLocalPosGameObject(m_candleSet2.gameObject, new Vector3(0, -75, 0), 2.5f);

    // Small webs
    m_webLine       = m_rootObj.transform.FindChild("UPPER_LEFT/web/webLine");
    m_spiderPosTrans = m_rootObj.transform.FindChild("UPPER_LEFT/web/webLine/spiderPos");
    m_spiderTrans   = m_rootObj.transform.FindChild("UPPER_LEFT/web/spider");
    // Only the web line's scale is animated. The spider sits under the web rather than the line,
    // and _UpdateScene moves it to spiderPos each frame, so it follows the line without being
    // stretched.
    AnimationLib.PingPongLerpLocalScaleGameObject(m_webLine.gameObject, new Vector3(0.3f, 1f, 0), 1.2f);

    // Fog
    m_fog1 = m_rootObj.transform.FindChild("UPPER_CENTER/fogRoot/1");
    AnimationLib.FlickerColorAlpha(m_fog1.GetComponent<SVGRenderer>(), 1f, float.MaxValue);
    m_fog2 = m_rootObj.transform.FindChild("UPPER_CENTER/fogRoot/2");
    AnimationLib.FlickerColorAlpha(m_fog2.GetComponent<SVGRenderer>(), 1.2f, float.MaxValue);
    m_fog3 = m_rootObj.transform.FindChild("UPPER_CENTER/fogRoot/3");
    AnimationLib.FlickerColorAlpha(m_fog3.GetComponent<SVGRenderer>(), 0.9f, float.MaxValue);


    //************ SETUP PICTURE LIST ************//
    m_pictureRoot = m_rootObj.transform.FindChild("BOTTOM_CENTER/pictureRoot");

    for (int i = 0; i < 16; i++)
    {
      if (m_pictureRoot.GetChild(i) != null)
      {
        m_portraits.Add(m_pictureRoot.GetChild(i).FindChild("face").GetComponent<SVGRenderer>());
      }
    }

    // CALC THE CG UNLOCKED
    for (int i = 0; i < m_treatOutfitSenpai.Count; i++)
    {
      if (HalloweenData.IsCostumeUnlocked(m_treatOutfitSenpai[i], false))
      {
        m_totalTreatOutfits++;
      }
    }

    for (int i = 0; i < m_trickOutfitSenpai.Count; i++)
    {
      if (HalloweenData.IsCostumeUnlocked(m_trickOutfitSenpai[i], true))
      {
        m_totalTrickOutfits++;
      }
    }


    //************ SETUP BOTTOM BUTTONS ************//
    m_frameTreat = m_rootObj.transform.FindChild("UPPER_CENTER/frameTreat");
    m_frameTrick = m_rootObj.transform.FindChild("UPPER_CENTER/frameTrick");

    // CG Buttons
    Transform cgButtonTrans;
    // The button under the trick frame passes 0, which _OnCGButtonPress maps to the trick CG; the
    // one under the treat frame passes 1 for the treat CG.
    cgButtonTrans = m_frameTrick.FindChild("cg button");
    if (cgButtonTrans != null)
    {
      m_cgButton1 = cgButtonTrans.gameObject;
      UIButton button1 = UILib.AddDefaultButton(cgButtonTrans,
        delegate ()
        {
          _OnCGButtonPress(0);
        }
        );
      button1.SetAnimation(UIButton.HoverAnimTypes.POPUP_SCALE, null, null, null);


    }

    cgButtonTrans = m_frameTreat.FindChild("cg button");
    if (cgButtonTrans != null)
    {
      m_cgButton2 = cgButtonTrans.gameObject;
      UIButton button1 = UILib.AddDefaultButton(cgButtonTrans,
        delegate ()
        {
          _OnCGButtonPress(1);
        }
        );
      button1.SetAnimation(UIButton.HoverAnimTypes.POPUP_SCALE, null, null, null);
    }

    // CG Text
    Transform cgTitleTrans;
    cgTitleTrans = m_rootObj.transform.FindChild("UPPER_CENTER/frameTrick/cgText");
    if (cgTitleTrans != null)
    {
      m_trickTitle = cgTitleTrans.GetComponent<TextMeshPro>();
      m_trickTitle.text = Translator.Translate(Translator.WordType.EXTRA268);
    }

    cgTitleTrans = m_rootObj.transform.FindChild("UPPER_CENTER/frameTrick/counter/counterText");
    if (cgTitleTrans != null)
    {
      m_trickCounter = cgTitleTrans.GetComponent<TextMeshPro>();
      // Shows unlocked costumes out of 16, for example "9/16".
      UtilityLib.ChangeText(m_trickCounter, m_totalTrickOutfits + "/16");
    }



    cgTitleTrans = m_rootObj.transform.FindChild("UPPER_CENTER/frameTreat/cgText");
    if (cgTitleTrans != null)
    {
      m_treatTitle = cgTitleTrans.GetComponent<TextMeshPro>();
      m_treatTitle.text = Translator.Translate(Translator.WordType.EXTRA267);
    }

    cgTitleTrans = m_rootObj.transform.FindChild("UPPER_CENTER/frameTreat/counter/counterText");
    if (cgTitleTrans != null)
    {
      m_treatCounter = cgTitleTrans.GetComponent<TextMeshPro>();
      UtilityLib.ChangeText(m_treatCounter, m_totalTreatOutfits + "/16");
    }

    // Must run after the totals, frames and CG buttons are set, because the page switch reads all
    // of them; starting from page 0, it shows the trick page.
    _OnPageChange();

    //************ HIDE THE CHIP MACHINE  ************//
    if (GameScene.Instance != null)
    {
      // Hides the chip machine behind this screen; _DisposeScene turns it back on.
      GameScene.Instance.Root.SetActive(false);
    }


    // Fade out
    if (TransitionAnimationManager.PreviousAnimation == TransitionAnimationManager.TransitionTypes.NONE)
    {
      TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT, null);
    }

    return;
  }

  protected override bool _HasInitializeScene()
  {
    if (m_rootObj == null)
      return false;
    else
      return true;
  }

  protected override void _UnpauseScene()
  {
    // Root is reactivated before the two upper groups, the reverse of the order in _PauseScene.
    Root.SetActive(true);

    UtilityLib.SafeSetActive(m_upperCenter, true);
    UtilityLib.SafeSetActive(m_upperLeft, true);
  }
  protected override void _PauseScene()
  {
    UtilityLib.SafeSetActive(m_upperCenter, false);
    UtilityLib.SafeSetActive(m_upperLeft, false);

    Root.SetActive(false);
  }
  protected override void _UpdateScene(float dt)
  {
    // Spider privot
    if (m_spiderTrans != null && m_spiderPosTrans != null)
    {
      // Copies the world position each frame because the spider is not a child of the scaled web
      // line.
      m_spiderTrans.position = m_spiderPosTrans.position;
    }

    if (m_fog1 != null)
    {
      // Each fog layer drifts left at its own speed of 40, 50 or 35 units per second, scaled by dt
      // so the speed does not depend on frame rate.
      m_fog1.localPosition = new Vector3(m_fog1.localPosition.x - 40 * dt, m_fog1.localPosition.y, m_fog1.localPosition.z);

      if (m_fog1.localPosition.x < -800f)
      {
        // Past -800 the layer jumps back to 800; at 40 units per second, layer 1 takes 1600 / 40 =
        // 40 seconds per crossing.
        m_fog1.localPosition = new Vector3(800f, m_fog1.localPosition.y, m_fog1.localPosition.z);
      }
    }

    if (m_fog2 != null)
    {
      m_fog2.localPosition = new Vector3(m_fog2.localPosition.x - 50 * dt, m_fog2.localPosition.y, m_fog2.localPosition.z);

      if (m_fog2.localPosition.x < -800f)
      {
        m_fog2.localPosition = new Vector3(800f, m_fog2.localPosition.y, m_fog2.localPosition.z);
      }
    }

    if (m_fog3 != null)
    {
      m_fog3.localPosition = new Vector3(m_fog3.localPosition.x - 35 * dt, m_fog3.localPosition.y, m_fog3.localPosition.z);

      if (m_fog3.localPosition.x < -800f)
      {
        m_fog3.localPosition = new Vector3(800f, m_fog3.localPosition.y, m_fog3.localPosition.z);
      }
    }

    return;
  }

  protected override void _DisposeScene()
  {
    if (GameScene.Instance != null)
    {
      // Restores the root that _InitializeScene hid.
      GameScene.Instance.Root.SetActive(true);
    }
    return;
  }

  public override void OnDeviceBackButtonPress()
  {
    if (SceneManager.Instance != null)
    {
      SceneManager.Instance.ExitCurrentScene();
    }
  }

  //************** INTERNAL **************//

  void _SetSenpaiPortraits()
  {
    // Page 0 draws the treat list and any other value the trick list; locked senpai get the
    // generic HalloweenPortraitFace and unlocked ones their costume's headgear SVG.
    if (m_pageNumber == 0)
    {
      for (int i = 0; i < m_treatOutfitSenpai.Count; i++)
      {
        if (HalloweenData.IsCostumeUnlocked(m_treatOutfitSenpai[i], false))
        {
          SVGAssetID svgIndex = HalloweenData.GetHeadgearSVG(m_treatOutfitSenpai[i], false);
          m_portraits[i].vectorGraphics = ResourceLoader.GetResource(svgIndex);
        }
        else
        {
          m_portraits[i].vectorGraphics = ResourceLoader.GetResource(SVGAssetID.HalloweenPortraitFace);
        }
      }
    }
    else
    {
      for (int i = 0; i < m_trickOutfitSenpai.Count; i++)
      {
        if (HalloweenData.IsCostumeUnlocked(m_trickOutfitSenpai[i], true))
        {
          SVGAssetID svgIndex = HalloweenData.GetHeadgearSVG(m_trickOutfitSenpai[i], true);
          m_portraits[i].vectorGraphics = ResourceLoader.GetResource(svgIndex);
        }
        else
        {
          m_portraits[i].vectorGraphics = ResourceLoader.GetResource(SVGAssetID.HalloweenPortraitFace);
        }
      }
    }
  }

  void _OnPageChange()
  {
    if (m_pageNumber == 0)
    {
      // Switching to the trick page: the treat background and both webs go, the trick background
      // and fog appear, and only the trick CG button may show.
      m_pageNumber = 1;

      UtilityLib.SafeSetActive(m_bgTreat.gameObject,  false);
      UtilityLib.SafeSetActive(m_web1.gameObject,     false);
      UtilityLib.SafeSetActive(m_web2.gameObject,     false);
      UtilityLib.SafeSetActive(m_bgTrick.gameObject,  true);
      UtilityLib.SafeSetActive(m_fogRoot.gameObject,  true);

      UtilityLib.SafeSetActive(m_frameTreat.gameObject, false);
      UtilityLib.SafeSetActive(m_frameTrick.gameObject, true);

      // A CG button appears only when more than 15, that is all 16, costumes of its list are
      // unlocked; 15/16 keeps it hidden.
      UtilityLib.SafeSetActive(m_cgButton1, m_totalTrickOutfits > 15);
      UtilityLib.SafeSetActive(m_cgButton2, false);

      _SetSenpaiPortraits();
    }
    else
    {
      // Switching back to the treat page reverses every toggle above.
      m_pageNumber = 0;

      UtilityLib.SafeSetActive(m_bgTreat.gameObject,  true);
      UtilityLib.SafeSetActive(m_web1.gameObject,     true);
      UtilityLib.SafeSetActive(m_web2.gameObject,     true);
      UtilityLib.SafeSetActive(m_bgTrick.gameObject,  false);
      UtilityLib.SafeSetActive(m_fogRoot.gameObject,  false);

      UtilityLib.SafeSetActive(m_frameTreat.gameObject, true);
      UtilityLib.SafeSetActive(m_frameTrick.gameObject, false);

      UtilityLib.SafeSetActive(m_cgButton1, false);
      UtilityLib.SafeSetActive(m_cgButton2, m_totalTreatOutfits > 15);

      _SetSenpaiPortraits();
    }
  }

  void _OnCGButtonPress(int index)
  {
    if (SceneManager.Instance != null)
    {
      // Index 0 opens the trick CG and any other index the treat CG, each as a PanningCGScene
      // child.
      if (index == 0)
      {
        SceneManager.Instance.SetCurrentSceneChild<PanningCGScene>(PanningCGScene.BIGCGTYPE.TrickCG);
      }
      else
      {
        SceneManager.Instance.SetCurrentSceneChild<PanningCGScene>(PanningCGScene.BIGCGTYPE.TreatCG);
      }
    }
  }
}
