/*
 * Shows a scene that tracks pajama-party eyemask unlocks across 33 senpai: a progress bar, an
 * unlocked-count label, a prize icon, three pages of 11 portraits and a button that opens
 * PajamaGachaScene. _InitializeScene loads the PajamaTracker prefab, caches its child transforms
 * in fields, wires the buttons and fills the portraits. _UnpauseScene re-reads PajamaPillowData
 * and repaints those same cached objects, so unlocks made while the scene was paused show on
 * return. Paging slides one shared root horizontally between three fixed positions with a short
 * overshoot, and m_pageNumber records which page is showing.
 */
using UnityEngine;
using System;
using TMPro;
using SVGImporter;
using PRIRORA;
using PRIRORA.UI;
using PRIRORA.Animation;
using PRIRORA.Security;
public class PajamaTracker : Scene
{
    private GameObject m_rootObj;
    
    /// <summary>
    /// Indexed by senpai index 0 to 32 and filled from the three picture roots: page A holds 0 to
    /// 10, B 11 to 21 and C 22 to 32.
    /// </summary>
    private SVGRenderer[] m_portraits = new SVGRenderer[33];
    
    private Transform[] m_portraitsBG = new Transform[33];
    
    /// <summary>
    /// Current page, 0 to 2; the root's resting offset is PAGE1_POS, PAGE2_POS or PAGE3_POS, each
    /// page 600 units left of the one before.
    /// </summary>
    private int m_pageNumber = 0;
    
    private readonly Vector3 PAGE1_POS = new Vector3(0,0,0);
    private readonly Vector3 PAGE2_POS = new Vector3(-600, 0, 0);
    private readonly Vector3 PAGE3_POS = new Vector3(-1200, 0, 0);
    
    private GameObject m_upperCenter;
    private GameObject m_upperLeft;
    private TextMeshPro m_eventCountDown;
    
    private Transform m_pictureRootBase;
    
    private Transform[] m_pagePegs;
    private Transform m_rightButton;
    private Transform m_leftButton;
    
    private Transform m_brownMeter;
    private SVGRenderer m_prizeRenderer;
    private TextMeshPro m_counter;
    private SVGRenderer m_counterColorRend;
    /// <summary>
    /// Graphic taken from the "complete" child and put on m_counterColorRend once all 33 are
    /// unlocked.
    /// </summary>
    private SVGAsset m_counterAltColor;
    
    private Transform m_unlockButtonTrans;
    
    protected override void _InitializeScene (params object[] param)
    {
        // The loaded asset is replaced by its instance; if the load fails m_rootObj stays null,
        // which _HasInitializeScene reports as not initialized.
        m_rootObj = Resources.Load<GameObject>("Prefabs/PajamaTracker");
        if(m_rootObj != null)
        {
            m_rootObj = Instantiate(m_rootObj) as GameObject;
            m_rootObj.transform.localScale = Main.Instance.AspectScale;
            m_rootObj.transform.parent = Root.transform;
        }
        UILib.AutoPositionOnScreen(m_rootObj);
        Transform backButton = m_rootObj.transform.FindChild("UPPER_LEFT/back button");
        if(backButton != null)
        {
            UIButton backButtonCompo = UILib.AddDefaultButton(backButton, OnDeviceBackButtonPress, true);
            backButtonCompo.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BackButtonPress), null);
        }
        
        m_upperCenter = m_rootObj.transform.FindChild("UPPER_CENTER").gameObject;
        m_upperLeft = m_rootObj.transform.FindChild("UPPER_LEFT").gameObject;
        
        //====== event count down ======
        Transform eventCountDown = m_upperCenter.transform.FindChild("eventCountDown");
        if(eventCountDown != null)
        {
            m_eventCountDown = eventCountDown.GetComponent<TextMeshPro>();

            // Fills the "(number)" placeholder in the translated text with the days left in the
            // event.
            UtilityLib.ChangeText(m_eventCountDown, Translator.Translate(Translator.WordType.EXTRA41).Replace("(number)", GameParam.DaysLeftPajamaParty.ToString()));
        }
        
        //====== top ======
        Transform topTrans = m_rootObj.transform.FindChild("UPPER_CENTER/top");
        
        if(topTrans != null)
        {
            //====== brown meter======
            m_brownMeter = topTrans.FindChild("barFrame/bar_brown");
            // The bar shrinks as unlocks grow: with 11 unlocked the x scale is 1 - 11/33, about
            // 0.667, and at 33 it is 0.
            m_brownMeter.localScale = new Vector3(1f - (float)PajamaPillowData.EyemaskUnlockedCount()/33f, 1f, 1f);
            Transform prizeTrans = topTrans.FindChild("barFrame/prize");
            if(prizeTrans != null)
            {
                m_prizeRenderer = prizeTrans.GetComponent<SVGRenderer>();
                // Full completion turns the prize icon opaque white; below 33 it keeps the
                // prefab's color.
                if(PajamaPillowData.EyemaskUnlockedCount() == 33)
                {
                    m_prizeRenderer.color = new Color(1f, 1f, 1f, 1f);
                }
            }
            //====== elements ======
            Transform topTrackerTrans = topTrans.FindChild("tracker");
            if(topTrackerTrans != null)
            {
                Transform labelTrans = topTrackerTrans.FindChild("label");
                UtilityLib.ChangeText(labelTrans, Translator.Translate(Translator.WordType.EXTRA333));
                    
                Transform countTextTrans = topTrackerTrans.FindChild("countText");
                m_counter = countTextTrans.GetComponent<TextMeshPro>();
                // Shows text such as "11/33"; _UnpauseScene rewrites it through m_counter.
                UtilityLib.ChangeText(countTextTrans, PajamaPillowData.EyemaskUnlockedCount().ToString() + "/33");
                
                Transform countColorTrans = topTrackerTrans.FindChild("countColor");
                if(countColorTrans != null)
                {
                    Transform countText = countColorTrans.FindChild("complete");
                    if(countText != null)
                    {
                        SVGRenderer svgCompo = countText.GetComponent<SVGRenderer>();
                        if(svgCompo != null){
                            m_counterAltColor = svgCompo.vectorGraphics;
                        }
                        
                    }
                    m_counterColorRend = countColorTrans.GetComponent<SVGRenderer>();
                    if(PajamaPillowData.EyemaskUnlockedCount() == 33)
                    {
                        m_counterColorRend.vectorGraphics = m_counterAltColor;
                    }
                }
            }
        }
        
        Transform prevButtonTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER/frameLeft");
        if(prevButtonTrans != null)
        {
            m_leftButton = prevButtonTrans;
            UIButton button = UILib.AddDefaultButton(prevButtonTrans, _OnPageChangeLeft, true);
            button.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, 
                ResourceLoader.GetResource(SVGAssetID.ArrowButtonPress), null);
        }
        Transform nextButtonTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER/frameRight");
        if(nextButtonTrans != null)
        {
            m_rightButton = nextButtonTrans;
            UIButton button = UILib.AddDefaultButton(nextButtonTrans, _OnPageChangeRight, true);
            button.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, 
                ResourceLoader.GetResource(SVGAssetID.ArrowButtonPress), null);
        }
        
        //====== bg ======
        Transform bgTrans = m_rootObj.transform.FindChild("bg");
        // Sets the background's world scale from the screen's pixel width and height.
        UtilityLib.SetLossyScale(bgTrans, new Vector3(Screen.width, Screen.height, 1f));
        
        //====== pictures ======
        m_pictureRootBase = m_rootObj.transform.FindChild("MIDDLE_CENTER/pictureRootBase");
        if(m_pictureRootBase != null)
        {
            Transform rootA = m_pictureRootBase.FindChild("pictureRootA");
            if(rootA != null)
            {
                // Children are named "1" to "11"; child n goes to slot n-1 plus the page offset,
                // so "1" under pictureRootB lands in slot 11 and under pictureRootC in slot 22.
                for(int i =0 ; i < 11; i ++)
                {
                    if(rootA.FindChild((i + 1).ToString()) != null)
                    {
                        m_portraits[i] = rootA.FindChild((i+1).ToString()).FindChild("face").GetComponent<SVGRenderer>();
                        m_portraitsBG[i] = rootA.FindChild((i+1).ToString()).FindChild("tealBG");
                    }
                }
            }
            Transform rootB = m_pictureRootBase.FindChild("pictureRootB");
            if(rootB != null)
            {
                for(int i =0 ; i < 11; i ++)
                {
                    if(rootB.FindChild((i + 1).ToString()) != null)
                    {
                        m_portraits[i + 11] = rootB.FindChild((i+1).ToString()).FindChild("face").GetComponent<SVGRenderer>();
                        m_portraitsBG[i + 11] = rootB.FindChild((i+1).ToString()).FindChild("tealBG");
                    }
                }
            }
            Transform rootC = m_pictureRootBase.FindChild("pictureRootC");
            if(rootC != null)
            {
                for(int i =0 ; i < 11; i ++)
                {
                    if(rootC.FindChild((i + 1).ToString()) != null)
                    {
                        m_portraits[i + 11 + 11] = rootC.FindChild((i+1).ToString()).FindChild("face").GetComponent<SVGRenderer>();
                        m_portraitsBG[i + 11 + 11] = rootC.FindChild((i+1).ToString()).FindChild("tealBG");
                    }
                }
            }
        }
        
        Transform trackerTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER/tracker");
        if(trackerTrans != null)
        {
            // One peg per page; the paging handlers show only the current page's peg.
            m_pagePegs = new Transform[3];
            m_pagePegs[0] = trackerTrans.FindChild("1");
            m_pagePegs[1] = trackerTrans.FindChild("2");
            m_pagePegs[2] = trackerTrans.FindChild("3");
        }
        //====== unlock button ======
        m_unlockButtonTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER/unlockButton");
        if(m_unlockButtonTrans != null)
        {
            // Hidden once everything is unlocked, though the button handler below is still
            // attached.
            if(PajamaPillowData.EyemaskUnlockedCount() == 33)
            {
                UtilityLib.SafeSetActive(m_unlockButtonTrans, false);
            }
            
            // Opens PajamaGachaScene through SceneManager.
            UIButton gachaButton = UILib.AddDefaultButton(m_unlockButtonTrans, delegate { SceneManager.Instance.SetCurrentSceneChild<PajamaGachaScene>();}, true);
            
            gachaButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.RedLongButtonPress), null);
            
            Transform bearIcon = m_unlockButtonTrans.FindChild("icon");
            Transform textTrans = m_unlockButtonTrans.FindChild("text");
            
            TextMeshPro tmpCompo = textTrans.GetComponent<TextMeshPro>();
            UtilityLib.ChangeText(tmpCompo, Translator.Translate(Translator.WordType.EXTRA302));
            
            Transform text = textTrans.FindChild("text");//this is weird
            TextMeshPro textTMP2 = text.GetComponent<TextMeshPro>();
            
            UtilityLib.ChangeText(textTMP2, Translator.Translate(Translator.WordType.EXTRA302));
            
            // Hover-off restores the raised layout and shows the inner text; hover-over drops icon
            // and text a few units and hides that inner text, giving a pressed look.
            gachaButton.HoverOffDeleg = delegate {
                bearIcon.localPosition = new Vector3(-130, 10, 0);
                textTrans.localPosition = new Vector3(30, 10, 0);
                textTMP2.enabled = true;
            };
            gachaButton.HoverOverDeleg = delegate {
                bearIcon.localPosition = new Vector3(-130, 5, 0);
                textTrans.localPosition = new Vector3(30, 2, 0);
                textTMP2.enabled = false;
            };
            
        }
        
        // Runs after every portrait renderer has been cached above.
        _SetSenpaiPortraits();
        
        if(GameScene.Instance != null)
        {
            // Hides the game scene's root while this tracker is shown.
            GameScene.Instance.Root.SetActive(false);
        }
        
        // Fades in from black only when no transition was played before entering.
        if(TransitionAnimationManager.PreviousAnimation == TransitionAnimationManager.TransitionTypes.NONE)
        {
            TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT, null);
        }
        
    }

    protected override bool _HasInitializeScene ()
    {
        if(m_rootObj == null)
        {
            return false;
        }
        return true;
    }

    protected override void _UnpauseScene ()
    {
        // Reactivates what _PauseScene hid, then recomputes every count-driven element from
        // current data.
        Root.SetActive(true);
        UtilityLib.SafeSetActive(m_upperCenter, true);
        UtilityLib.SafeSetActive(m_upperLeft, true);
        
        _SetSenpaiPortraits();
        if(m_brownMeter != null)
        {
            m_brownMeter.localScale = new Vector3(1f - (float)PajamaPillowData.EyemaskUnlockedCount()/33f, 1f, 1f);
        }
        // As in initialization, the completed visuals are only switched on at 33; nothing here
        // switches them back.
        if(m_prizeRenderer != null && PajamaPillowData.EyemaskUnlockedCount() == 33)
        {
            m_prizeRenderer.color = new Color(1f, 1f, 1f, 1f);
        }
        if(m_counterColorRend != null && PajamaPillowData.EyemaskUnlockedCount() == 33)
        {
            m_counterColorRend.vectorGraphics = m_counterAltColor;
        }
        UtilityLib.ChangeText(m_counter, PajamaPillowData.EyemaskUnlockedCount().ToString() + "/33");
    }
    
    protected override void _PauseScene ()
    {
        UtilityLib.SafeSetActive(m_upperCenter, false);
        UtilityLib.SafeSetActive(m_upperLeft, false);
        Root.SetActive(false);
    }

    protected override void _UpdateScene (float dt)
    {
        
    }
    
    protected override void _DisposeScene()
    { 
    }

    public override void OnDeviceBackButtonPress()
    {
        if(SoundManager.Instance != null)
        {
            // Plays the confirm sound before leaving this scene.
            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
        }
        if(SceneManager.Instance != null)
        {
            SceneManager.Instance.ExitCurrentScene();//just in case
        }
    }
    
    
    private void _SetSenpaiPortraits()
    {
        // Locked senpai are skipped, so their portrait and tealBG keep whatever state they already
        // had.
        for(int i = 0; i < 33; i ++)
        {
            if(PajamaPillowData.IsEyemaskUnlocked(i) == true)
            {
                UtilityLib.SafeSetActive(m_portraitsBG[i], true);
                // Unlocked entries show the first headgear graphic (special index 0).
                SVGAssetID headGear = PajamaPillowData.GetHeadgearSVG(i, 0);
                m_portraits[i].vectorGraphics = ResourceLoader.GetResource(headGear);
                // Senpai not yet seen are tinted dark gray (49/255 per channel) instead of hidden.
                if(DataManager.Instance.IsSenpaiSeen(i) == false)
                {
                    m_portraits[i].color = new Color((49f/255f),(49f/255f),(49f/255f),1);
                }else
                {
                    m_portraits[i].color = new Color(1,1,1,1);
                }
            }
            
        }
    }
    
    private void _OnPageChangeRight()
    {
        // The clamp keeps the page within 0 to 2; on page 2 the value stays 2 and the page-2
        // branch runs again, and there is no page-0 branch because moving right never lands there.
        m_pageNumber = Mathf.Clamp(m_pageNumber + 1, 0, 2);
        if(m_pageNumber == 1)
        {
            UtilityLib.SafeSetActive(m_pagePegs[0], false);
            UtilityLib.SafeSetActive(m_pagePegs[1], true);
            UtilityLib.SafeSetActive(m_pagePegs[2], false);
            UtilityLib.SafeSetActive(m_rightButton, true);
            UtilityLib.SafeSetActive(m_leftButton, true);
            
            // Overshoots 50 units past the target in 0.3 s, then onEnd settles back in 0.1 s:
            // moving right to page 2 the root goes to x -650, then -600.
            Vector3 xOffsetPage2 = PAGE2_POS;//+50 originally between positions
            xOffsetPage2.x -= 50;
            AnimationBehavior flingToPlace = AnimationLib.LerpLocalPosGameObject(m_pictureRootBase.gameObject, xOffsetPage2, 0.3f);
            flingToPlace.onEnd = delegate {
                AnimationLib.LerpLocalPosGameObject(m_pictureRootBase.gameObject, PAGE2_POS, 0.1f);
            };
            
        }else if(m_pageNumber == 2)
        {
            UtilityLib.SafeSetActive(m_pagePegs[0], false);
            UtilityLib.SafeSetActive(m_pagePegs[1], false);
            UtilityLib.SafeSetActive(m_pagePegs[2], true);
            // The right button is hidden on the last page and shown again when returning to page
            // 1.
            UtilityLib.SafeSetActive(m_rightButton, false);
            
            Vector3 xOffsetPage3 = PAGE3_POS;
            xOffsetPage3.x -= 50;
            AnimationBehavior flingToPlace = AnimationLib.LerpLocalPosGameObject(m_pictureRootBase.gameObject, xOffsetPage3, 0.3f);
            flingToPlace.onEnd = delegate {
                AnimationLib.LerpLocalPosGameObject(m_pictureRootBase.gameObject, PAGE3_POS, 0.1f);
            };
        }
    }
    
    private void _OnPageChangeLeft()
    {
        // Mirrors _OnPageChangeRight, but the overshoot is to the right (+50): returning to page 2
        // goes to x -550, then -600.
        m_pageNumber = Mathf.Clamp(m_pageNumber - 1, 0, 2);
        if(m_pageNumber == 1)
        {
            UtilityLib.SafeSetActive(m_pagePegs[0], false);
            UtilityLib.SafeSetActive(m_pagePegs[1], true);
            UtilityLib.SafeSetActive(m_pagePegs[2], false);
            UtilityLib.SafeSetActive(m_rightButton, true);
            UtilityLib.SafeSetActive(m_leftButton, true);
            
            Vector3 xOffsetPage2 = PAGE2_POS;//+50 originally between positions
            xOffsetPage2.x += 50;
            AnimationBehavior flingToPlace = AnimationLib.LerpLocalPosGameObject(m_pictureRootBase.gameObject, xOffsetPage2, 0.3f);
            flingToPlace.onEnd = delegate {
                AnimationLib.LerpLocalPosGameObject(m_pictureRootBase.gameObject, PAGE2_POS, 0.1f);
            };
            
        }else if(m_pageNumber == 0)
        {
            UtilityLib.SafeSetActive(m_pagePegs[0], true);
            UtilityLib.SafeSetActive(m_pagePegs[1], false);
            UtilityLib.SafeSetActive(m_pagePegs[2], false);
            // The left button is hidden on the first page and shown again on page 1.
            UtilityLib.SafeSetActive(m_leftButton, false);
            
            // Overshoots to x 50, then settles at x 0.
            Vector3 xOffsetPage2 = PAGE1_POS;
            xOffsetPage2.x += 50;
            AnimationBehavior flingToPlace = AnimationLib.LerpLocalPosGameObject(m_pictureRootBase.gameObject, xOffsetPage2, 0.3f);
            flingToPlace.onEnd = delegate {
                AnimationLib.LerpLocalPosGameObject(m_pictureRootBase.gameObject, PAGE1_POS, 0.1f);
            };
        }
    }
}
