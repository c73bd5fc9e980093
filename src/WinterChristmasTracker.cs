/*
 * Shows a progress screen for a collection of 32 unlockable items. It has a counter and a meter
 * for how many are unlocked, a prize button that launches a CG only when all 32 are unlocked, and
 * 16 portrait slots per page across two pages. Setup loads and instantiates the prefab, wires the
 * back and page arrows, and fills texts from the unlock count. It then captures the locked-slot
 * shadow face from the first slot and paints page 0. The game scene root is hidden while this
 * screen is shown, and pausing hides the top containers and the scene root.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using SVGImporter;
using PRIRORA.UI;

public class WinterChristmasTracker : Scene {
  private GameObject m_rootObj = null;

  /// <summary>
  /// Face renderers of the 16 slots, in child order; slot i shows item i + 16 * m_pageNumber.
  /// </summary>
  private List<SVGRenderer> m_portraits = new List<SVGRenderer>();

  /// <summary>
  /// Current page, either 0 or 1.
  /// </summary>
  private int m_pageNumber = 0;

  private GameObject m_upperCenter = null;
  private GameObject m_upperLeft = null;

  private TextMeshPro m_eventCountDown = null;

  private Transform m_pictureRoot = null;

  private Transform[] m_pagePegs = null;

  private Transform m_brownMeter = null;
  private Transform m_cgPrize = null;
  private Transform m_cgPrizeUnlocked = null;

  /// <summary>
  /// Graphic shown on locked slots, taken from the prefab's first slot before any portrait is
  /// replaced.
  /// </summary>
  private SVGAsset m_shadowFace = null;

  protected override void _InitializeScene(params object[] param) {
    m_rootObj = Resources.Load<GameObject>("Prefabs/WinterChristmasTracker");
    // When the prefab fails to load, m_rootObj stays null and _HasInitializeScene reports the
    // setup as failed.
    if(m_rootObj != null) {
      m_rootObj = (GameObject)Instantiate(m_rootObj);
      m_rootObj.transform.localScale = Main.Instance.AspectScale;
      m_rootObj.transform.parent = this.Root.transform;
    }
    UILib.AutoPositionOnScreen(m_rootObj);

    // setup back button
    Transform t = m_rootObj.transform.FindChild("UPPER_LEFT/back button");
    if(t != null) {
      // Wired to the same handler as the device back button, so both play the confirm sound and
      // leave the scene.
      UIButton button = UILib.AddDefaultButton(t, OnDeviceBackButtonPress);
      button.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BackButtonPress), null);
    }

    // cache containers
    m_upperCenter = m_rootObj.transform.FindChild("UPPER_CENTER").gameObject;
    m_upperLeft = m_rootObj.transform.FindChild("UPPER_LEFT").gameObject;

    // populate texts
    t = m_upperCenter.transform.FindChild("eventCountDown");
    if(t != null) {
      m_eventCountDown = t.GetComponent<TextMeshPro>();
      // The translated sentence has its (number) placeholder replaced by the days left in the
      // event.
      UtilityLib.ChangeText(m_eventCountDown, Translator.Translate(Translator.WordType.EXTRA41).Replace("(number)", GameParam.DaysLeftWinterChristmas.ToString()));
    }

    t = m_rootObj.transform.FindChild("UPPER_CENTER/top");
    if(t != null) {
      m_cgPrize = t.FindChild("barFrame/cgPrize");
      if(m_cgPrize != null) {
        UIButton butt = (UILib.AddDefaultButton(m_cgPrize, delegate() {
          // The unlock count is checked at tap time, so the prize only opens once all 32 are
          // unlocked; earlier taps do nothing.
          if(WinterChristmasData.UglySweaterUnlockedCount() == 32) {
            WinterChristmasData.LaunchChristmasCG();
          } else {
            return;
          }
        }));
        butt.SetAnimation(UIButton.HoverAnimTypes.NONE, null, null, null);
      }

      m_cgPrizeUnlocked = t.FindChild("barFrame/cgPrizeUnlocked");

      // The unlocked overlay shows only when all 32 are unlocked.
      if(WinterChristmasData.UglySweaterUnlockedCount() == 32) {
        UtilityLib.SafeSetActive(m_cgPrizeUnlocked, true);
      }else {
        UtilityLib.SafeSetActive(m_cgPrizeUnlocked, false);
      }

      m_brownMeter = t.FindChild("barFrame/bar_brown");
      // The brown bar's x scale is the locked fraction: 8 unlocked gives 1 - 8/32 = 0.75, 32
      // unlocked gives 0, and none gives 1.
      m_brownMeter.localScale = new Vector3(1f - (float)WinterChristmasData.UglySweaterUnlockedCount() / 32f, 1f, 1f);

      Transform subT = t.FindChild("tracker");
      if(subT != null) {
        Transform subST = subT.FindChild("label");
        UtilityLib.ChangeText(subST, Translator.Translate(Translator.WordType.EXTRA254));

        subST = subT.FindChild("countText");
        // Shows the count as n/32, for example 8/32.
        UtilityLib.ChangeText(subST, WinterChristmasData.UglySweaterUnlockedCount().ToString() + "/32");

        subST = subT.FindChild("countColor");
        if(subST != null) {
          SVGAsset altColor = null;
          // The complete child's graphic serves as the alternate for a finished count; without
          // that child, altColor stays null.
          Transform altColorT = subST.FindChild("complete");
          if(altColorT != null) {
            SVGRenderer altColorTSVG = altColorT.GetComponent<SVGRenderer>();
            if(altColorTSVG != null) {
              altColor = altColorTSVG.vectorGraphics;
            }
          }

          SVGRenderer s = subST.GetComponent<SVGRenderer>();
          if(WinterChristmasData.UglySweaterUnlockedCount() == 32) {
            // Below 32 unlocked, the prefab's own graphic is kept.
            s.vectorGraphics = altColor;
          }
        }
      }
    }

    t = m_rootObj.transform.FindChild("BOTTOM_CENTER/frameLeft");
    if(t != null) {
      // Both arrows call the same handler, which flips between the two pages, so either arrow
      // shows the other page.
      UIButton butt = UILib.AddDefaultButton(t, _OnPageChange);
      butt.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.ArrowButtonPress), null);
    }

    t = m_rootObj.transform.FindChild("BOTTOM_CENTER/frameRight");
    if(t != null) {
      UIButton butt = UILib.AddDefaultButton(t, _OnPageChange);
      butt.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.ArrowButtonPress), null);
    }

    Transform backgroundT = m_rootObj.transform.FindChild("bg");
    UtilityLib.SetLossyScale(backgroundT, new Vector3(Screen.width, Screen.height, 1f));

    m_pictureRoot = m_rootObj.transform.FindChild("BOTTOM_CENTER/pictureRoot");
    // Takes the first 16 children of pictureRoot, each expected to hold a face child; the list
    // order decides which slot shows which item.
    for(int i = 0; i < 16; i++) {
      if(m_pictureRoot.GetChild(i) != null) {
        m_portraits.Add((m_pictureRoot.GetChild(i).FindChild("face")).GetComponent<SVGRenderer>());
      }
    }

    // Captured before _SetSenpaiPortraits replaces the slot graphics, so this holds the prefab's
    // original first-slot face, which is then used for every locked slot.
    t = m_rootObj.transform.FindChild("BOTTOM_CENTER/pictureRoot/1/face");
    if(t != null) {
      SVGRenderer s = t.GetComponent<SVGRenderer>();
      if(s != null) {
        m_shadowFace = s.vectorGraphics;
      }
    }

    t = m_rootObj.transform.FindChild("BOTTOM_CENTER/tracker");
    if(t != null) {
      // Two page indicators, children named 1 and 2, one per page.
      m_pagePegs = new Transform[2];
      for(int i = 0; i < 2; i++) {
        m_pagePegs[i] = t.FindChild((i + 1).ToString());
      }
    }
    // Paints page 0, since m_pageNumber starts at 0.
    _SetSenpaiPortraits();

    if(GameScene.Instance != null) {
      // Hides the game scene while the tracker is shown; _UnpauseScene hides it again on return.
      GameScene.Instance.Root.SetActive(false);
    }

    // Starts a fade only when no previous transition animation is recorded.
    if(TransitionAnimationManager.PreviousAnimation == TransitionAnimationManager.TransitionTypes.NONE) {
      TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT);
    }
  }

  protected override bool _HasInitializeScene() {
    if(m_rootObj == null) {
      return false;
    }
    return true;
  }

  /// <summary>
  /// Resuming shows this scene and its top containers again and keeps the game scene hidden;
  /// _PauseScene hides the containers and the scene root.
  /// </summary>
  protected override void _UnpauseScene() {
    if(GameScene.Instance != null) {
      UtilityLib.SafeSetActive(GameScene.Instance.Root, false);
    }
    this.Root.SetActive(true);
    UtilityLib.SafeSetActive(m_upperCenter, true);
    UtilityLib.SafeSetActive(m_upperLeft, true);
  }

  protected override void _PauseScene() {
    UtilityLib.SafeSetActive(m_upperCenter, false);
    UtilityLib.SafeSetActive(m_upperLeft, false);
    this.Root.SetActive(false);
  }

  protected override void _UpdateScene(float dt) {
  }

  protected override void _DisposeScene() {
  }

  public override void OnDeviceBackButtonPress() {
    if(SoundManager.Instance != null) {
      SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
    }
    if(SceneManager.Instance != null) {
      SceneManager.Instance.ExitCurrentScene();
    }
  }

  private void _SetSenpaiPortraits() {
    for(int i = 0; i < 16; i++) {
      // Item index for this slot: page 1, slot 3 gives 3 + 16 = 19, so the two pages cover items 0
      // to 31.
      int j = (i + (m_pageNumber * 16));
      if(WinterChristmasData.IsUglySweaterUnlocked(j)) {
        m_portraits[i].vectorGraphics = CharacterManager.Instance.GetCharacterFromIndex(j).GetCharacterFaceSVG();
        // Unlocked items show their face, dimmed to a dark gray (49/255 per channel) until the
        // item has been seen and at full color after that.
        if(!DataManager.Instance.IsSenpaiSeen(j)) {
          m_portraits[i].color = new Color(49f/255f, 49f/255f, 49f/255f);
        }else {
          m_portraits[i].color = new Color(1, 1, 1);
        }
      }else {
        // Locked slots get the shadow face; their tint is not changed here.
        m_portraits[i].vectorGraphics = m_shadowFace;
      }
    }
  }

  private void _OnPageChange() {
    // Toggles the page, moves the highlighted peg and repaints all 16 slots.
    if(m_pageNumber == 0) {
      m_pageNumber = 1;
      UtilityLib.SafeSetActive(m_pagePegs[0], false);
      UtilityLib.SafeSetActive(m_pagePegs[1], true);
      _SetSenpaiPortraits();
    }else {
      m_pageNumber = 0;
      UtilityLib.SafeSetActive(m_pagePegs[0], true);
      UtilityLib.SafeSetActive(m_pagePegs[1], false);
      _SetSenpaiPortraits();
    }
  }
}
