/*
 * Runs the sports festival flag-giving screen. It instantiates a root prefab, takes the character
 * objects passed in, and attaches one button under each character who stands in a cafe area.
 * _InitializeScene counts how many of character indices 0–29 already have a sports festival outfit
 * state above zero, fills the header texts, hides props on the characters and moves them to the
 * "UI" layer. Pressing a button calls _OnSenpaiPress, which stores the state, refreshes the count
 * and plays star animations. _DisposeScene undoes the changes made to the shared character
 * objects, so it only has work to do after initialization.
 */
using UnityEngine;
using System.Collections.Generic;
using SVGImporter;
using TMPro;
using PRIRORA.UI;
using PRIRORA.Animation;

public class FlagGivingHUD : Scene
{
    /// <summary>
    /// Renderers found under each character's "prop" child, inactive ones included. They are
    /// disabled while the screen is open and enabled again in _DisposeScene.
    /// </summary>
    SVGRenderer[] m_propRend;
    /// <summary>
    /// Same as m_propRend, but for each character's "Inflatable mini pool" child.
    /// </summary>
    SVGRenderer[] m_propRend2;
    /// <summary>
    /// Graphic taken from the root's "doneReference" child. It is put on a button once that
    /// character's flag has been given.
    /// </summary>
    SVGAsset m_highlightDoneAsset;
    GameObject m_rootObj;

    /// <summary>
    /// Indexed by area slot. A slot holds a button only for a character not yet flagged when the
    /// screen opened, so other slots stay null.
    /// </summary>
    UIButton[] m_UIButtons;
    Transform[] m_buttonObjs;
    /// <summary>
    /// Character objects from the scene parameters, indexed by area slot, the same way as
    /// m_buttonObjs.
    /// </summary>
    GameObject[] m_senpaiObjs;

    GameObject m_upperCenter;
    SVGRenderer m_countRend;
    /// <summary>
    /// Graphic taken from "flagCountBoard/doneRef". It is swapped onto the count board once all 30
    /// are clear.
    /// </summary>
    SVGAsset m_doneColorAsset;
    TextMeshPro m_eventCountDown;
    TextMeshPro m_titleText;
    TextMeshPro m_flagsGivenText;
    TextMeshPro m_flagCountText;

    /// <summary>
    /// Star group on the count board, animated only when the count reaches 30.
    /// </summary>
    Transform m_starsRoot2;
    SpriteRenderer[] m_starRends2;

    /// <summary>
    /// Star group that is moved under whichever button was last pressed and then animated there.
    /// </summary>
    Transform m_starsRoot;
    SpriteRenderer[] m_starRends;

    List<TextMeshPro> m_tmpList = new List<TextMeshPro>();

    protected override void _InitializeScene(params object[] param)
    {
        // Returning here leaves m_rootObj null, so _HasInitializeScene reports false.
        if (param == null)
            return;

        m_rootObj = Resources.Load<GameObject>("Prefabs/flag giving root");

        if(m_rootObj != null)
        {
            m_rootObj = Instantiate(m_rootObj) as GameObject;
            m_rootObj.transform.localScale = Main.Instance.AspectScale;
            m_rootObj.transform.parent = Root.transform;

            m_starsRoot = m_rootObj.transform.FindChild("baseStars");
            if(m_starsRoot != null)
            {
                m_starRends = m_starsRoot.GetComponentsInChildren<SpriteRenderer>();
            }

            UILib.AutoPositionOnScreen(m_rootObj);
        }

        // Passes the screen's width and height in pixels, with 1 for depth, as the target lossy
        // scale of the "bg" child.
        UtilityLib.SetLossyScale(m_rootObj.transform.FindChild("bg"), new Vector3(Screen.width, Screen.height, 1f));

        m_upperCenter = m_rootObj.transform.FindChild("UPPER_CENTER").gameObject;

        // The counter, header texts and star board are only set up when exactly 21 parameters
        // arrive, which matches the 21 button slots below.
        if(param.Length == 21)
        {
            // The `as` cast only succeeds when the runtime type of the argument array is
            // GameObject[]. Otherwise m_senpaiObjs stays null and every button is hidden further
            // down.
            m_senpaiObjs = param as GameObject[];

            // Example: if 12 of indices 0–29 have a state above zero, the board shows "12/30".
            int numOfClears = 0;
            //count clears
            for(int i = 0; i < 30; i++)
            {
                if(DataManager.Instance.GetSpecialOutfitState(i, 3) > 0)//3 is index of sportsfest outfit
                {
                    numOfClears++;
                }
            }

            var eventCountDown = m_upperCenter.transform.FindChild("eventCountDown");
            if (eventCountDown != null)
            {
                m_eventCountDown = eventCountDown.GetComponent<TextMeshPro>();
                m_tmpList.Add(m_eventCountDown);
            }

            var titleText = m_upperCenter.transform.FindChild("ribbon/title");
            if (titleText != null)
            {
                m_titleText = titleText.GetComponent<TextMeshPro>();
                m_tmpList.Add(m_titleText);
            }

            var flagsGivenText = m_upperCenter.transform.FindChild("flagCountBoard/flagCountLabel");
            if (flagsGivenText != null)
            {
                m_flagsGivenText = flagsGivenText.GetComponent<TextMeshPro>();
                m_tmpList.Add(m_flagsGivenText);
            }

            var flagCountText = m_upperCenter.transform.FindChild("flagCountBoard/flagCountText");
            if (flagCountText != null)
            {
                m_flagCountText = flagCountText.GetComponent<TextMeshPro>();
                m_tmpList.Add(m_flagCountText);
            }

            m_starsRoot2 = m_upperCenter.transform.FindChild("flagCountBoard/baseStars2");
            m_starRends2 = m_starsRoot2.GetComponentsInChildren<SpriteRenderer>();


            // The translated text holds a "(number)" placeholder, which is replaced with the days
            // left in the event.
            UtilityLib.ChangeText(m_eventCountDown, Translator.Translate(Translator.WordType.EXTRA41).Replace("(number)", GameParam.DaysLeftSportsFest.ToString()));
            UtilityLib.ChangeText(m_titleText, Translator.Translate(Translator.WordType.EXTRA150));
            UtilityLib.ChangeText(m_flagsGivenText, Translator.Translate(Translator.WordType.EXTRA151));
            UtilityLib.ChangeText(m_flagCountText, numOfClears.ToString()+"/30");


            var countColor = m_upperCenter.transform.FindChild("flagCountBoard/doneRef");
            if(countColor != null)
            {
                var cR = countColor.GetComponent<SVGRenderer>();
                if (cR != null)
                {
                    m_doneColorAsset = cR.vectorGraphics;
                }
            }

            // Only when all 30 are already clear on opening does the count board start with the
            // done graphic.
            bool isAllClear = (numOfClears == 30) ? true : false;
            if(isAllClear)
            {
                
                var countRend = m_upperCenter.transform.FindChild("flagCountBoard/countColor");
                if (countRend != null)
                {
                    m_countRend = countRend.GetComponent<SVGRenderer>();
                    
                    if(m_countRend != null)
                    {
                        m_countRend.vectorGraphics = m_doneColorAsset;
                    }
                }

            }
        }

        var doneReference = m_rootObj.transform.FindChild("doneReference");
        if(doneReference != null)
        {
            var dR = doneReference.GetComponent<SVGRenderer>();
            if(dR != null)
            {
                m_highlightDoneAsset = dR.vectorGraphics;
            }
        }
        
        // Both arrays have 21 slots, indexed by area. The loop below expects CurrentAreaArray to
        // have at most 21 entries and the root to have children named "0", "1", and so on.
        m_buttonObjs = new Transform[21];
        m_UIButtons = new UIButton[21];

        if (m_senpaiObjs != null)
        {
            foreach (GameObject sO in m_senpaiObjs)
            {
                if (sO != null)
                {
                    // Passing true includes inactive children, so the whole hierarchy is moved to
                    // "UI"; _DisposeScene later sets every one of them to "Default".
                    var tForms = sO.GetComponentsInChildren<Transform>(true);
                    if (tForms != null)
                    {
                        foreach (Transform t in tForms)
                        {
                            t.gameObject.layer = LayerMask.NameToLayer("UI");
                        }
                    }
                }
            }
        }

        for(int i = 0; i < GameManager.Instance.GetCafe.CurrentAreaArray.Length; i++)
        {
            // A for-loop variable is shared by all iterations, so the lambda below captures this
            // per-iteration copy. Without it, every button would report the final value of i.
            int temp = i;
            m_buttonObjs[i] = m_rootObj.transform.FindChild(i.ToString());

            int charIndex = GameManager.Instance.GetCafe.CurrentAreaArray[i].CharacterIndexInArea;
           

            if (m_senpaiObjs != null && m_senpaiObjs[i] != null)
            {
                // The area gives an index into CharacterList. That character's own CharacterIndex
                // is what the saved outfit state is checked against.
                var character = CharacterManager.Instance.CharacterList[charIndex];

                

                var pProp = m_senpaiObjs[i].transform.FindChild("prop");
                if(pProp != null)
                {
                    // Props are hidden while the screen is open. m_propRend collects every
                    // character's renderers, so _DisposeScene re-enables them all.
                    m_propRend = UtilityLib.AppendRenderers(m_propRend, pProp.GetComponentsInChildren<SVGRenderer>(true));
                    if (m_propRend != null)
                    {
                        for (int j = 0; j < m_propRend.Length; j++)
                        {
                            m_propRend[j].enabled = false;
                        }
                    }
                }

                var pProp2 = m_senpaiObjs[i].transform.FindChild("Inflatable mini pool");
                if (pProp2 != null)
                {
                    m_propRend2 = UtilityLib.AppendRenderers(m_propRend2, pProp2.GetComponentsInChildren<SVGRenderer>(true));
                    if (m_propRend2 != null)
                    {
                        for (int j = 0; j < m_propRend2.Length; j++)
                        {
                            m_propRend2[j].enabled = false;
                        }
                    }
                }


                // The button is moved under the character object so it follows it, 230 units below
                // its origin. _DisposeScene moves it back under the root.
                m_buttonObjs[i].transform.parent = m_senpaiObjs[i].transform;
                m_buttonObjs[i].transform.localPosition = Vector3.down * 230f;

                var rend = m_buttonObjs[i].transform.GetComponent<SVGRenderer>();

                // A character already flagged gets the done graphic and a visible "flag" child,
                // and no button, so it cannot be pressed again.
                if(DataManager.Instance.GetSpecialOutfitState(character.CharacterIndex, SpecialOutfitType.SportsFest) > 0)
                {
                    var f = rend.transform.FindChild("flag");
                    UtilityLib.SafeSetActive(f, true);

                    rend.vectorGraphics = m_highlightDoneAsset;
                }
                else
                {
                    m_UIButtons[i] = UILib.AddDefaultButton(m_buttonObjs[i], ()=> { _OnSenpaiPress(temp, charIndex); }, true);
                }
            }
            else
            {
                // Areas without a character object hide their button slot.
                m_buttonObjs[i].gameObject.SetActive(false);
            }
        }

        var backButton = m_rootObj.transform.FindChild("UPPER_LEFT/back button");
        if(backButton != null)
        {
            var b = UILib.AddDefaultButton(backButton, OnDeviceBackButtonPress);
            b.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BackButtonPress));
        }
    }

    /// <summary>
    /// The screen counts as initialized only once the root prefab has been loaded and instantiated.
    /// </summary>
    protected override bool _HasInitializeScene()
    {
        if (m_rootObj == null)
            return false;
        return true;
    }

    protected override void _UnpauseScene()
    {
        // Shows the whole screen again when it is unpaused.
        Root.SetActive(true);
    }

    /// <summary>
    /// Undoes what _InitializeScene changed on the shared character objects: the buttons moved
    /// under them, the layer and the hidden props. The screen's own objects are not destroyed here.
    /// </summary>
    protected override void _DisposeScene()
    {
        if (m_buttonObjs != null)
        {
            for (int i = 0; i < m_buttonObjs.Length; i++)
            {
                if (m_buttonObjs[i] != null)
                {
                    // Buttons go back under this screen's root so they are not left attached to
                    // the shared character objects.
                    m_buttonObjs[i].parent = m_rootObj.transform;
                }
            }
        }

        if (m_senpaiObjs != null)
        {
            foreach (GameObject sO in m_senpaiObjs)
            {
                if (sO != null)
                {
                    var tForms = sO.GetComponentsInChildren<Transform>(true);
                    if (tForms != null)
                    {
                        foreach (Transform t in tForms)
                        {
                            t.gameObject.layer = LayerMask.NameToLayer("Default");
                        }
                    }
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
        // Keeps the map scroll updating while this screen is on top.
        if (GameScene.Instance != null)
        {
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
    /// Called by a character's button with its slot index and the area's character index; it saves
    /// the flag, updates the counter and plays the effects.
    /// </summary>
    private void _OnSenpaiPress(int index, int charIndex)
    {
        if(SceneManager.Instance == null || GameManager.Instance == null || CharacterManager.Instance == null)
        {
            return;
        }

        if(DataManager.Instance != null)
        {

            // The confirm sound plays only if the stored state was not already set before this
            // press.
            if(DataManager.Instance.GetSpecialOutfitState(charIndex, SpecialOutfitType.SportsFest) <= 0)//do confirm effects only once.
            {
                if (SoundManager.Instance != null)
                {
                    SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
                }
            }

            DataManager.Instance.SetSpecialOutfitState(charIndex, 1, SpecialOutfitType.SportsFest);
        }


        // Recounts from saved data rather than adding one, so a repeated press cannot push the
        // count past the real total.
        int numOfClears = 0;
        //count clears
        for (int i = 0; i < 30; i++)
        {
            if (DataManager.Instance.GetSpecialOutfitState(i, SpecialOutfitType.SportsFest) > 0)
            {
                numOfClears++;
            }
        }

        UtilityLib.ChangeText(m_flagCountText, numOfClears.ToString() + "/30");

        // Reaching 30 shows the board's done graphic and plays the board's star burst.
        if(numOfClears == 30)
        {
            if(m_countRend != null)
            {
                m_countRend.vectorGraphics = m_doneColorAsset;
            }

            // The stars grow to half scale over 0.5, then collapse to zero scale and fade from
            // alpha 1 to 0 over 0.3.
            AnimationBehavior end = AnimationLib.LerpLocalScaleGameObject(m_starsRoot2.gameObject, Vector3.one * 0.5f, 0.5f);
            end.onEnd = ()=>
            {
                m_starsRoot2.localScale = Vector3.zero;
                if (m_starRends != null)
                {
                    for (int j = 0; j < m_starRends2.Length; j++)
                    {
                        if (j == 0)
                        {
                            // Only the first sprite's fade has a callback. It resets every star
                            // sprite to opaque white, so the next burst starts visible.
                            AnimationBehavior fin = AnimationLib.LerpAlphaColorChange(m_starRends2[j], 1f, 0.0f, 0.3f);
                            fin.onEnd = () =>
                            {
                                for (int k = 0; k < m_starRends2.Length; k++)
                                {
                                    m_starRends2[k].color = new Color(1f, 1f, 1f, 1f);
                                }
                            };
                        }
                        else
                        {
                            AnimationLib.LerpAlphaColorChange(m_starRends2[j], 1f, 0.0f, 0.3f);
                        }
                    }
                }
            };

        }


        // Marks the pressed slot as done on screen, matching what _InitializeScene shows for
        // characters flagged earlier.
        var rend = m_buttonObjs[index].transform.GetComponent<SVGRenderer>();
        var f = rend.transform.FindChild("flag");
        UtilityLib.SafeSetActive(f, true);

        rend.vectorGraphics = m_highlightDoneAsset;

        // The button is disabled so the same character cannot be flagged twice while the screen
        // stays open.
        if(index < m_UIButtons.Length && m_UIButtons[index] != null)
        {
            m_UIButtons[index].IsEnabled = false;
        }
        
        // The single shared star group is moved under the pressed button and centred there before
        // it animates.
        m_starsRoot.parent = rend.transform;
        m_starsRoot.localPosition = Vector3.zero;

        AnimationBehavior anim = AnimationLib.LerpLocalScaleGameObject(m_starsRoot.gameObject, Vector3.one * 0.5f, 0.5f);
        // The same grow, collapse and fade sequence as the board's stars, applied to the button's
        // stars.
        anim.onEnd = ()=>
        {
            m_starsRoot.localScale = Vector3.zero;
            if(m_starRends != null)
            {
                for (int i = 0; i < m_starRends.Length; i++)
                {
                    if (i == 0)
                    {
                        AnimationBehavior fin = AnimationLib.LerpAlphaColorChange(m_starRends[i], 1f, 0.0f, 0.3f);
                        fin.onEnd = () =>
                        {
                            for (int j = 0; j < m_starRends.Length; j++)
                            {
                                m_starRends[j].color = new Color(1f, 1f, 1f, 1f);
                            }
                        };
                    }
                    else
                    {
                        AnimationLib.LerpAlphaColorChange(m_starRends[i], 1f, 0.0f, 0.3f);
                    }
                }
            }
        };

    }
}
