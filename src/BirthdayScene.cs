/*
 * Shows a birthday popup for one character, either as a countdown of days left or for the day
 * itself. _InitializeScene takes the character index and an optional countdown flag, instantiates
 * the root prefab, places the character's prefab in the middle on the UI layer playing its idle
 * animation, and fills the top and bottom texts. _UpdateScene first caches the ribbon and OK label
 * transforms, then rewrites them on every later frame. Pressing OK exits the scene and, outside
 * countdown mode, unlocks the birthday CG and opens a child scene.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using PRIRORA.UI;
using PRIRORA.Ads;
using SVGImporter;

public class BirthdayScene : Scene
{
    private GameObject m_rootObj;
    /// <summary>
    /// Read from param[1] only when exactly two params are passed; otherwise it stays false.
    /// </summary>
    private bool m_isCountdown = false;

    /// <summary>
    /// Character index from param[0]; stays -1 until initialization receives a parameter.
    /// </summary>
    private int m_charIndex = -1;

    private List<TextMeshPro> m_TMPList;
    private TextMeshPro m_okButtonTMP;
    private TextMeshPro m_okButtonTMP2;

    private TextMeshPro m_topText;
    private TextMeshPro m_bottomText;

    protected override void _InitializeScene(params object[] param)
    {
        // Without a character index nothing is built, m_rootObj stays null and _HasInitializeScene
        // returns false.
        if(param == null || param.Length < 1)
        {
            return;
        }

        GameParam.WillCloseMenu = true;

        // These direct casts throw if param[0] is not an int or param[1] is not a bool.
        m_charIndex = (int)param[0];
        if(param.Length == 2)
        {
            m_isCountdown = (bool)param[1];
        }

        m_TMPList = new List<TextMeshPro>();
        m_rootObj = Resources.Load<GameObject>("Prefabs/Birthday Root");
        if (m_rootObj != null)
        {
            // Replaces the loaded asset with a live copy, scaled by AspectScale and parented under
            // Root.
            m_rootObj = Object.Instantiate(m_rootObj) as GameObject;
            m_rootObj.transform.localScale = Main.Instance.AspectScale;
            m_rootObj.transform.parent = Root.transform;
        }
        UILib.AutoPositionOnScreen(m_rootObj);

        Transform bgTrans = m_rootObj.transform.FindChild("bg");
        Transform midCenterTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER");
        if (midCenterTrans == null)
        {
            return;
        }

        Transform cakeTrans = midCenterTrans.FindChild("cake");
        Transform okButtonTrans = midCenterTrans.FindChild("ok button");

        Transform topTextTrans = midCenterTrans.FindChild("topText");
        if(topTextTrans != null)
        {
            m_topText = topTextTrans.GetComponent<TextMeshPro>();
            m_TMPList.Add(m_topText);
        }

        Transform bottomTextTrans = midCenterTrans.FindChild("bottomText");
        if (bottomTextTrans != null)
        {
            m_bottomText = bottomTextTrans.GetComponent<TextMeshPro>();
            m_TMPList.Add(m_bottomText);
        }

        Character targetChar = CharacterManager.Instance.GetCharacterFromIndex(m_charIndex);
        PrefabID m_selectedCharPrefab = targetChar.GetCharacterPrefabID();

        GameObject prefabFile = ResourceLoader.GetResource(m_selectedCharPrefab, true);
        if (prefabFile != null)
        {
            GameObject charRoot = new GameObject("charroot");
            charRoot.transform.parent = midCenterTrans;
            charRoot.transform.localPosition = Vector3.zero;
            charRoot.transform.localScale = Vector3.one;

            // The character prefab sits at the origin of charroot, which is then halved in scale,
            // so the character appears centred on MIDDLE_CENTER at 0.5 size.
            prefabFile.transform.parent = charRoot.transform;
            prefabFile.transform.localPosition = Vector3.zero;

            charRoot.transform.localScale = Vector3.one * 0.5f;

            SVGImporter.SVGRenderer[] charSVGRenderers = prefabFile.GetComponentsInChildren<SVGImporter.SVGRenderer>();
            if (charSVGRenderers != null)
            {
                // Moving every character SVG renderer to the UI layer and raising its sortingOrder
                // by 1000 draws the character over the popup; for example, order 3 becomes 1003.
                int uiLayer = LayerMask.NameToLayer("UI");
                for (int i = 0; i < charSVGRenderers.Length; ++i)
                {
                    if (charSVGRenderers[i] != null)
                    {
                        charSVGRenderers[i].sortingOrder += 1000;
                        charSVGRenderers[i].gameObject.layer = uiLayer;
                    }
                }
            }

            GameScenePrefabAdjustments.AdjustCharFaceByCostumeEquipped(prefabFile, m_charIndex);

            Animator charAnimator = prefabFile.GetComponent<Animator>();
            if (charAnimator != null)
            {
                // The idle animation state name is looked up with the same character index.
                charAnimator.Play(CharacterManager.m_characterIdleAnimation[m_charIndex]);
            }
        }

        if (targetChar != null)
        {
            string charName = targetChar.CharacterName;

            if(m_isCountdown)
            {
                // The cake is hidden in countdown mode.
                cakeTrans.gameObject.SetActive(false);

                int bDaysL = targetChar.DaysBeforeBday;
                // With zero days left, only (name) is replaced. Otherwise (number) becomes the day
                // count, e.g. "5", and (name) the character's name.
                if(bDaysL == 0)
                {
                    UtilityLib.ChangeText(m_topText, Translator.Translate(Translator.WordType.EXTRA19).Replace("(name)", charName));
                    UtilityLib.ChangeText(m_bottomText, Translator.Translate(Translator.WordType.EXTRA20));
                }
                else
                {
                    UtilityLib.ChangeText(m_topText, Translator.Translate(Translator.WordType.EXTRA21).Replace("(number)", bDaysL.ToString()).Replace("(name)", charName));
                    UtilityLib.ChangeText(m_bottomText, Translator.Translate(Translator.WordType.EXTRA22));
                }

            }
            else
            {
                // The birthday itself uses the EXTRA23/EXTRA24 pair, with the name put into both
                // texts.
                UtilityLib.ChangeText(m_topText, Translator.Translate(Translator.WordType.EXTRA23).Replace("(name)", charName));
                UtilityLib.ChangeText(m_bottomText, Translator.Translate(Translator.WordType.EXTRA24).Replace("(name)", charName));
            }
        }

        if (bgTrans != null)
        {
            UtilityLib.SetLossyScale(bgTrans, new Vector3(Screen.width, Screen.height, 1.0f));
        }

        if (okButtonTrans != null)
        {
            var button = UILib.AddDefaultButton(okButtonTrans, _OnOkButtonPress, true);
            button.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BlueButtonPress), null);

            Transform textTrans2 = okButtonTrans.FindChild("text");
            m_okButtonTMP = textTrans2.GetComponent<TextMeshPro>();
            UtilityLib.ChangeText(m_okButtonTMP, Translator.Translate(Translator.WordType.OK));

            Transform textTrans = okButtonTrans.FindChild("text/text");
            m_okButtonTMP2 = textTrans.GetComponent<TextMeshPro>();
            UtilityLib.ChangeText(m_okButtonTMP2, Translator.Translate(Translator.WordType.OK));
            {
                MeshRenderer textMesh2 = textTrans2.GetComponent<MeshRenderer>();
                button.HoverOffDeleg = delegate ()
                {
                    textTrans2.localPosition = new Vector3(0, 5, 0);

                    textMesh2.enabled = true;
                };

                button.HoverOverDeleg = delegate ()
                {
                    textTrans2.localPosition = new Vector3(0, -3.48f, 0);
                    textMesh2.enabled = false;
                };
            }
        }
    }

    /// <summary>
    /// Cached by _UpdateScene; the lookups repeat each frame until all three transforms are found.
    /// </summary>
    Transform rText = null;
    Transform okText = null;
    Transform okText2 = null;
    /// <summary>
    /// A separate field from the local of the same name in _InitializeScene. It stays -1 until the
    /// first update reads DaysBeforeBday and is not refreshed after that.
    /// </summary>
    int bDaysL = -1;

    protected override bool _HasInitializeScene()
    {
        if (m_rootObj == null)
        {
            return false;
        }



        return true;
    }

    protected override void _UpdateScene(float dt)
    {

        if (m_rootObj != null)
        {
            if(bDaysL < 0)
            {
                Character targetChar = CharacterManager.Instance.GetCharacterFromIndex(m_charIndex);
                bDaysL = targetChar.DaysBeforeBday;

            }
            
            // A frame that looks up the transforms writes no text, so the texts are first written
            // on the next frame and then rewritten on every frame after that.
            if(rText == null || okText == null || okText2 == null)
            {
                Transform midCenterTrans = m_rootObj.transform.FindChild("MIDDLE_CENTER");
                okText = midCenterTrans.FindChild("ok button/text");
                okText2 = midCenterTrans.FindChild("ok button/text/text");

                rText = midCenterTrans.FindChild("ribbon/text");
            }
            else
            {
                UtilityLib.ChangeText(rText, bDaysL.ToString());

                UtilityLib.ChangeText(okText, Translator.Translate(Translator.WordType.OK));
                UtilityLib.ChangeText(okText2, Translator.Translate(Translator.WordType.OK));
            }
        }
    }

    /// <summary>
    /// ExitCurrentScene runs before any SetCurrentSceneChild call below, all within this one call.
    /// </summary>
    void _OnOkButtonPress()
    {
        if (SceneManager.Instance == null)
        {
            return;
        }

        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
        }

        SceneManager.Instance.ExitCurrentScene();

        if(!m_isCountdown)
        {
            DatabaseManager.Instance.SetCanSeeBdayCG(m_charIndex, true);

            int targetText = m_charIndex;
            // Index 24 reuses the birthday text entry of index 23.
            if(targetText == 24)
            {
                targetText = 23;
            }

            // An empty entry means this character has no CG text, so a generic scene with the
            // EXTRA25/EXTRA26 texts opens instead; otherwise the CG event opens with targetText, 0
            // and 1 as its arguments.
            if (Translator.s_cgBirthdayText[targetText].Length > 0)
            {
                SceneManager.Instance.SetCurrentSceneChild<CGEventScene>(targetText, 0, 1);
            }
            else
            {
                SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.GENERIC_ONE,
                    Translator.Translate(Translator.WordType.EXTRA25),
                    Translator.Translate(Translator.WordType.EXTRA26));
            }

        }
    }
}
