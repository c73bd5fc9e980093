/*
 * Shows progress in the pre-Christmas collection: a countdown, a meter and an "x/32" count of
 * unlocked Santa hats, and a two-page grid of 16 portraits. _InitializeScene instantiates the
 * prefab, wires the back button and both frame arrows, caches 16 face renderers and two page-peg
 * markers, and then draws page 0. m_pageNumber is the shared state: _OnPageChange flips it between
 * 0 and 1 and redraws, while _SetSenpaiPortraits maps slot i to index i + page * 16, so page 1
 * covers indices 16 to 31. Pausing hides the upper groups and Root, and unpausing shows them
 * again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


using PRIRORA.UI;
using PRIRORA.Security;
using TMPro;
using SVGImporter;

public class PreChristmasTracker : Scene
{
    private GameObject m_rootObj = null;
    /// <summary>
    /// Defaults to 0 and is only ever set to 0 or 1 by _OnPageChange.
    /// </summary>
    private int m_pageNumber;
    private GameObject m_upperCenter = null;
    private GameObject m_upperLeft = null;
    private TextMeshPro m_eventCountDown = null;
    private Transform m_pictureRoot = null;
    /// <summary>
    /// Created only when the "tracker" child is found; index 0 marks page 0 and index 1 marks page
    /// 1.
    /// </summary>
    private Transform[] m_pagePegs;
    private Transform m_brownMeter = null;
    private SVGRenderer m_treeRenderer = null;


    /// <summary>
    /// Slot i in this list follows the order of pictureRoot's children, which decides where each
    /// hat index appears on screen.
    /// </summary>
    private List<SVGRenderer> m_portraits = new List<SVGRenderer>();
    protected override void _InitializeScene(params object[] param)
    {
        m_rootObj = Resources.Load<GameObject>("Prefabs/PreChristmasTracker");
        if (m_rootObj != null)
        {
            m_rootObj = Instantiate(m_rootObj) as GameObject;
            m_rootObj.transform.localScale = Main.Instance.AspectScale;
            m_rootObj.transform.parent = Root.transform;
        }

        

        UILib.AutoPositionOnScreen(m_rootObj);

        //BUTTONS
        Transform backButton = m_rootObj.transform.FindChild("UPPER_LEFT/back button");
        if (backButton != null)
        {
            // Bound to the same method as the device back button, so both paths play the sound and
            // exit the scene in the same way.
            UIButton button = UILib.AddDefaultButton(backButton, OnDeviceBackButtonPress);
            button.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BackButtonPress));
        }


        m_upperCenter = m_rootObj.transform.FindChild("UPPER_CENTER").gameObject;
        m_upperLeft   = m_rootObj.transform.FindChild("UPPER_LEFT").gameObject;

        
        //Days left till christmas
        Transform days               = m_upperCenter.transform.FindChild("eventCountDown");
        if (days != null)
        {
            m_eventCountDown = days.GetComponent<TextMeshPro>();
            // Unlike the hub menu, this always uses the numbered EXTRA41 text, so a value of 1 or
            // 0 is also inserted as a number.
            UtilityLib.ChangeText(m_eventCountDown, Translator.Translate(Translator.WordType.EXTRA41).Replace("(number)", GameParam.DaysLeftChristmas.ToString() ) );
        }

        Transform upperCenterTransform = m_rootObj.transform.FindChild("UPPER_CENTER/top");
        if (upperCenterTransform != null)
        {
            m_brownMeter              = upperCenterTransform.FindChild("barFrame/bar_brown");
            // The brown overlay shrinks as hats unlock, using float division: 8 unlocked gives 1 -
            // 8/32 = 0.75, and all 32 gives 0, which removes the bar entirely.
            m_brownMeter.localScale   = new Vector3(1.0f - ChristmasData.SantaHatUnlockedCount() / 32.0f, 1.0f, 1.0f);
            Transform treeTransform   = upperCenterTransform.FindChild("barFrame/christmas_tree");
            if (treeTransform != null)
            {
                m_treeRenderer = treeTransform.GetComponent<SVGRenderer>();
                // The tree turns opaque white only at the full 32; otherwise it keeps the colour
                // set in the prefab.
                if ( ChristmasData.SantaHatUnlockedCount() == 32 )
                {
                    m_treeRenderer.color = new Color(1f, 1f, 1f, 1f);
                }
            }

            Transform tempTrans = upperCenterTransform.FindChild("tracker");
            if (tempTrans != null)
            {
                Transform labelTransform = tempTrans.FindChild("label");
                UtilityLib.ChangeText(labelTransform, Translator.Translate(Translator.WordType.EXTRA278));

                Transform countTransform = tempTrans.FindChild("countText");
                // For example, 8 unlocked hats shows "8/32".
                UtilityLib.ChangeText(countTransform, ChristmasData.SantaHatUnlockedCount().ToString() + "/32");

                Transform countColorTransform = tempTrans.FindChild("countColor");
                if (countColorTransform != null)
                {
                    // The "complete" graphic is read from a child object and swapped onto the
                    // countColor renderer only at 32; below that the original graphic stays.
                    SVGAsset completeText = null;
                    Transform completeCount = countColorTransform.FindChild("complete");
                    if (completeCount != null)
                    {
                        SVGRenderer countCompleteRenderer = completeCount.GetComponent<SVGRenderer>();
                        if (countCompleteRenderer != null)
                        {
                            completeText = countCompleteRenderer.vectorGraphics;
                        }
                    }

                    SVGRenderer countColorRenderer = countColorTransform.GetComponent<SVGRenderer>();
                    if ( ChristmasData.SantaHatUnlockedCount() == 32 )
                    {
                        countColorRenderer.vectorGraphics = completeText;
                    }                    
                }
            }
        }

        
        //END OF UPPER

        //FRAME BUTTONS

        Transform frameLeftTransform = m_rootObj.transform.FindChild("BOTTOM_CENTER/frameLeft");
        if ( frameLeftTransform != null )
        {
            // Both arrows call the same toggle, so either one switches to the other of the two
            // pages.
            UIButton frameLeftButton = UILib.AddDefaultButton(frameLeftTransform, _OnPageChange);
            frameLeftButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.ArrowButtonPress));
        }

        Transform frameRightTransform = m_rootObj.transform.FindChild("BOTTOM_CENTER/frameRight");
        if ( frameRightTransform != null )
        {
            UIButton frameLeftButton = UILib.AddDefaultButton(frameRightTransform, _OnPageChange);
            frameLeftButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.ArrowButtonPress));
        }
        //END OF FRAME BUTTONS

        Transform bg                       = m_rootObj.transform.FindChild("bg");
        UtilityLib.SetLossyScale(bg, new Vector3(Screen.width, Screen.height, 1));
        m_pictureRoot                      = m_rootObj.transform.FindChild("BOTTOM_CENTER/pictureRoot");

        // The first 16 children of pictureRoot each supply the renderer on their "face" child,
        // filling portrait slots 0 to 15.
        for (int i = 0; i < 16; ++i)
        {
            if (m_pictureRoot.GetChild(i) != null)
            {
                m_portraits.Add(m_pictureRoot.GetChild(i).FindChild("face").GetComponent<SVGRenderer>());
            }
        }

        Transform trackerTransform = m_rootObj.transform.FindChild("BOTTOM_CENTER/tracker");
        if ( trackerTransform != null )
        {
            m_pagePegs = new Transform[2];
            m_pagePegs[0] = trackerTransform.FindChild("1");
            m_pagePegs[1] = trackerTransform.FindChild("2");
        }


        // m_pageNumber is still 0 here, so the first draw shows indices 0 to 15.
        _SetSenpaiPortraits();

        if (GameScene.Instance != null)
        {
            GameScene.Instance.Root.SetActive(false);
        }
        // Fades out from black only when no earlier transition is recorded, the same rule the hub
        // menu uses.
        if (TransitionAnimationManager.PreviousAnimation == TransitionAnimationManager.TransitionTypes.NONE)
        {
            TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT);
        }
    }
    //------------------------------
    protected override bool _HasInitializeScene()
    {
        // Initialization counts as done once the prefab instance exists.
        if (m_rootObj == null)
        {
            return false;
        }
        return true;
    }
    //------------------------------

    protected override void _UnpauseScene()
    {
        Root.SetActive(true);
        UtilityLib.SafeSetActive(m_upperCenter, true);
        UtilityLib.SafeSetActive(m_upperLeft, true);

    }
    //------------------------------
    protected override void _PauseScene()
    {
        // The upper groups and Root are hidden here and shown again in _UnpauseScene.
        UtilityLib.SafeSetActive(m_upperCenter, false);
        UtilityLib.SafeSetActive(m_upperLeft, false);
        Root.SetActive(false);

    }
    //------------------------------
    protected override void _UpdateScene(float dt)
    {
    }
    //------------------------------
    protected override void _DisposeScene()
    {
    }
    //------------------------------
    #region OVERRIDES
    public override void OnDeviceBackButtonPress()
    {
        if ( SoundManager.Instance != null )
        {
            // Plays the Confirm sound, whereas the hub menu's back button plays Cancel.
            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
        }
        if (SceneManager.Instance != null)
        {
            SceneManager.Instance.ExitCurrentScene();
        }
    }
    #endregion
    //------------------------------

    private void _SetSenpaiPortraits ()
    {
        for (int i = 0; i < 16; ++i)
        {
            // Page 1 slot 3, for example, maps to index 3 + 16 = 19.
            int index = i + (m_pageNumber * 16);
            if ( ChristmasData.IsSantaHatUnlocked(index))
            {
                // An unlocked slot shows that index's headgear graphic with variant 0. It is
                // darkened to grey (about 0.19 per channel) until the hat is marked as seen, and
                // it is drawn in full white once seen.
                SVGAssetID senpaiThingy = ChristmasData.GetHeadgearSVG(index, 0);
                m_portraits[i].vectorGraphics = ResourceLoader.GetResource(senpaiThingy);

                if ( !DataManager.Instance.IsSenpaiSeen(index) )
                {
                    m_portraits[i].color = new Color(0.19215687f, 0.19215687f, 0.19215687f, 1f);
                }else
                {
                    m_portraits[i].color = new Color(1, 1, 1, 1);
                }
            }else
            {
                // A locked slot gets the placeholder face graphic, and its colour is not set here,
                // so it keeps whatever colour the slot had before.
                m_portraits[i].vectorGraphics = ResourceLoader.GetResource(SVGAssetID.HalloweenPortraitFace);
            }
        }
    }
    //------------------------------
    private void _OnPageChange ()
    {
        // Flips the page, swaps which page peg is visible and redraws all 16 slots for the new
        // page.
        if (m_pageNumber == 0)
        {
            m_pageNumber = 1;
            UtilityLib.SafeSetActive(m_pagePegs[0], false);
            UtilityLib.SafeSetActive(m_pagePegs[1], true);
            _SetSenpaiPortraits();
        }else
        {
            m_pageNumber = 0;
            UtilityLib.SafeSetActive(m_pagePegs[0], true);
            UtilityLib.SafeSetActive(m_pagePegs[1], false);
            _SetSenpaiPortraits();
        }
    }
}
