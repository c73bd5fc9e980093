/*
 * Shows one wide CG picked by a BIGCGTYPE parameter, lets the player drag it sideways, pans it on
 * its own toward its left edge, and steps through the lines that Translator.s_cgTextDict holds for
 * that type. _InitializeScene picks a sprite root and up to six SpriteRenderer slots, sets the
 * left scroll limit m_CGBounds for the type, and starts the asset-bundle coroutine on those slots.
 * Each frame _UpdateScene advances the typewriter text, then _UpdateInput moves the root by touch,
 * then _AutoPanCG moves it while a pan is active. _OnNextButtonPress advances the text: an empty
 * line starts a pan, and passing the last line exits the scene. For ChristmasCG, other scene roots
 * are hidden at start and shown again in _DisposeScene.
 */
using UnityEngine;
using System.Collections.Generic;
using PRIRORA.UI;

public class PanningCGScene : Scene
{
    /// <summary>
    /// Size must stay the last member, because BIG_ENUM_MAX is derived from it.
    /// </summary>
    public enum BIGCGTYPE
    {
        StarFestival,
        SchoolPlayCG,
        MaidCafeCG,
        TrickCG,
        TreatCG,
        ChristmasCG,
        WhiteDayCG,
		Size
    }
    // Index of the last big CG (CGScene's special tab shows BIG_ENUM_MAX + 1 of them).
    public const int BIG_ENUM_MAX = (int)BIGCGTYPE.Size - 1;


    protected GameObject m_rootObj;

    protected Transform m_spriteRoot;
    /// <summary>
    /// Six slots: Trick and Treat fill 0-5, StarFestival fills 0-2 plus slot 3 when the big bg
    /// exists, and the other types fill only 0-2, leaving the rest null. This same array goes to
    /// the bundle coroutine and to the alpha change in _OnNextButtonPress.
    /// </summary>
    protected SpriteRenderer[] m_cgSprite;
    protected UIButton m_nextButton;
    protected UIText m_text;
    /// <summary>
    /// Set false at the end of initialization and true by an empty text line. A drag or reaching
    /// m_CGBounds sets it false again.
    /// </summary>
    protected bool b_isPanning = true;
    /// <summary>
    /// True only on frames where a touch has passed the tap test. It blocks auto pan, and it makes
    /// a Next press past the last line end the drag instead of exiting.
    /// </summary>
    protected bool b_isDragging = false;

    /// <summary>
    /// Leftmost allowed local x of the sprite root. Drags clamp x to the range [m_CGBounds, 0], and
    /// auto pan stops here.
    /// </summary>
    protected float m_CGBounds;

    //skip support
    protected int m_cgTextIndex;
    /// <summary>
    /// Local y kept during auto pan: 315 for StarFestival, 250 for Trick and Treat, 0 otherwise.
    /// </summary>
    protected float m_yLocalPos;
    /// <summary>
    /// Seconds before the first auto pan moves. It is counted down once and never reset, so later
    /// pans start at once.
    /// </summary>
    protected float m_panDelay = 2.0f;
    protected float m_autoPanSpeed = 300;

    /// <summary>
    /// Created only for ChristmasCG and null otherwise, so _DisposeScene has nothing to restore for
    /// other types.
    /// </summary>
    protected System.Collections.Generic.List<GameObject> m_disabledRoots;

	protected PanningCGScene.BIGCGTYPE m_bigCGType;
    protected override void _InitializeScene(params object[] param)
    {
        m_rootObj = ResourceLoader.GetResource(PrefabID.CGPanningRoot,false);
        // Returning here, or on missing params below, leaves m_text null, so _HasInitializeScene
        // keeps reporting the scene as not ready.
        if (m_rootObj == null || CharacterManager.Instance == null) return;

        UtilityLib.ChangeText(m_rootObj.transform.FindChild("MIDDLE_CENTER/bg/Tap"), Translator.Translate(Translator.WordType.SCHOOLFEST6));

        // CG type is immediate parameter
        if (param.Length < 1)
            return;
        // param[0] must hold a BIGCGTYPE value; any other boxed type makes this cast throw.
        m_bigCGType = (BIGCGTYPE)param[0];

        UILib.AutoPositionOnScreen(m_rootObj);

        // figuring out which root transform to parent to based off scene type
        m_spriteRoot = m_rootObj.transform.FindChild("LOWER_LEFT/sprite");
        if (m_spriteRoot != null)
        {
            m_cgSprite = new SpriteRenderer[6];
            // default to sprite
            Transform spriteRoot2 = m_rootObj.transform.FindChild("LOWER_LEFT/sprite2");

            // Trick and Treat use the second root, which has five children, for six slots in all.
            // The first root is hidden so only one set shows.
            if(m_bigCGType == BIGCGTYPE.TreatCG || m_bigCGType == BIGCGTYPE.TrickCG)
            {
                m_spriteRoot.gameObject.SetActive(false);
                m_spriteRoot = spriteRoot2;
                m_yLocalPos = 250;

                m_cgSprite[0] = m_spriteRoot.GetComponent<SpriteRenderer>();
                m_cgSprite[1] = m_spriteRoot.GetChild(0).GetComponent<SpriteRenderer>();
                m_cgSprite[2] = m_spriteRoot.GetChild(1).GetComponent<SpriteRenderer>();
                m_cgSprite[3] = m_spriteRoot.GetChild(2).GetComponent<SpriteRenderer>();
                m_cgSprite[4] = m_spriteRoot.GetChild(3).GetComponent<SpriteRenderer>();
                m_cgSprite[5] = m_spriteRoot.GetChild(4).GetComponent<SpriteRenderer>();
            }
            else
            {
                spriteRoot2.gameObject.SetActive(false);
                m_cgSprite[0] = m_spriteRoot.GetComponent<SpriteRenderer>();
                m_cgSprite[1] = m_spriteRoot.GetChild(0).GetComponent<SpriteRenderer>();
                m_cgSprite[2] = m_spriteRoot.GetChild(1).GetComponent<SpriteRenderer>();
            }

            Transform upperRight = m_rootObj.transform.FindChild("UPPER_RIGHT");
            // Reparenting makes UPPER_RIGHT scroll with the CG. Its local x also shifts each
            // type's m_CGBounds below.
            upperRight.parent = m_spriteRoot;

            Transform bigTanabata = m_rootObj.transform.FindChild("MIDDLE_CENTER/big cg bg");
            if(bigTanabata != null)
            {
                SpriteRenderer bigTanabataSprite = bigTanabata.GetComponent<SpriteRenderer>();
                // Only StarFestival puts the big bg in slot 3, so it joins the bundle load and the
                // fade. Other types just get its sprite set, and it stays hidden.
                if(m_bigCGType == BIGCGTYPE.StarFestival)
                {
                    m_cgSprite[3] = bigTanabataSprite;
                }
                bigTanabataSprite.sprite = ResourceLoader.GetResource(SpriteID.TanabataBG);
                bigTanabata.gameObject.SetActive(false);
            }

            switch (m_bigCGType)
            {
                case BIGCGTYPE.StarFestival:
                    GameObject fw = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Fireworks"));
                    AnimationLib.AddSparkleAnimations(fw,1f, 4f);
                    fw.transform.parent = m_rootObj.transform;
                    fw.transform.localScale = Vector3.one;

                    // Example: with UPPER_RIGHT at local x 500, the limit is -7207.27 + 500 - 90 =
                    // -6797.27.
                    m_CGBounds = (-7207.27f) + upperRight.localPosition.x - 90;

                    m_cgSprite[0].sprite = ResourceLoader.GetResource(SpriteID.TanabataCG1);
                    m_cgSprite[1].sprite = ResourceLoader.GetResource(SpriteID.TanabataCG2);
                    m_cgSprite[2].sprite = ResourceLoader.GetResource(SpriteID.TanabataCG3);

                    m_yLocalPos = 315;
                    bigTanabata.gameObject.SetActive(true);
                    break;

                case BIGCGTYPE.SchoolPlayCG:
                    m_spriteRoot.localPosition = Vector3.zero;
                    // The three parts sit 2048 units apart from left to right, starting at the
                    // root's origin.
                    m_cgSprite[1].transform.localPosition = Vector3.right * 2048;
                    m_cgSprite[2].transform.localPosition = Vector3.right * 4096;
                    m_CGBounds = -4358.942f + upperRight.localPosition.x + 24;

                    m_cgSprite[0].sprite = ResourceLoader.GetResource(SpriteID.PlayCG1);
                    m_cgSprite[1].sprite = ResourceLoader.GetResource(SpriteID.PlayCG2);
                    m_cgSprite[2].sprite = ResourceLoader.GetResource(SpriteID.PlayCG3);
                    break;

                case BIGCGTYPE.MaidCafeCG:
                    m_spriteRoot.localPosition = Vector3.zero;
                    m_cgSprite[1].transform.localPosition = Vector3.right * 2048;
                    m_cgSprite[2].transform.localPosition = Vector3.right * 4096;

                    m_CGBounds = -4358.942f + upperRight.localPosition.x + 24;

                    m_cgSprite[0].sprite = ResourceLoader.GetResource(SpriteID.MaidCG1);
                    m_cgSprite[1].sprite = ResourceLoader.GetResource(SpriteID.MaidCG2);
                    m_cgSprite[2].sprite = ResourceLoader.GetResource(SpriteID.MaidCG3);
                    break;

                case BIGCGTYPE.TrickCG:
                    // The Trick root is raised to m_yLocalPos (250), the same y that _AutoPanCG
                    // keeps.
                    m_spriteRoot.localPosition = Vector3.up * m_yLocalPos;
                    m_CGBounds = -5448.478f + upperRight.localPosition.x + 24;

                    m_cgSprite[0].sprite = ResourceLoader.GetResource(SpriteID.TrickCG1);
                    m_cgSprite[1].sprite = ResourceLoader.GetResource(SpriteID.TrickCG2);
                    m_cgSprite[2].sprite = ResourceLoader.GetResource(SpriteID.TrickCG3);
                    m_cgSprite[3].sprite = ResourceLoader.GetResource(SpriteID.TrickCG4);
                    m_cgSprite[4].sprite = ResourceLoader.GetResource(SpriteID.TrickCG5);
                    m_cgSprite[5].sprite = ResourceLoader.GetResource(SpriteID.TrickCG6);
                    break;

                case BIGCGTYPE.WhiteDayCG:
                    m_spriteRoot.localPosition = Vector3.zero;
                    m_cgSprite[1].transform.localPosition = Vector3.right * 2048;
                    m_cgSprite[2].transform.localPosition = Vector3.right * 4096;

                    m_CGBounds = -4358.942f + upperRight.localPosition.x + 24;

                    m_cgSprite[0].sprite = ResourceLoader.GetResource(SpriteID.WhiteCG1);
                    m_cgSprite[1].sprite = ResourceLoader.GetResource(SpriteID.WhiteCG2);
                    m_cgSprite[2].sprite = ResourceLoader.GetResource(SpriteID.WhiteCG3);
                    break;

                 case BIGCGTYPE.TreatCG:
                    m_spriteRoot.localPosition = Vector3.up * m_yLocalPos;
                    m_CGBounds = -5448.478f + upperRight.localPosition.x + 24;

                    m_cgSprite[0].sprite = ResourceLoader.GetResource(SpriteID.TreatCG1);
                    m_cgSprite[1].sprite = ResourceLoader.GetResource(SpriteID.TreatCG2);
                    m_cgSprite[2].sprite = ResourceLoader.GetResource(SpriteID.TreatCG3);
                    m_cgSprite[3].sprite = ResourceLoader.GetResource(SpriteID.TreatCG4);
                    m_cgSprite[4].sprite = ResourceLoader.GetResource(SpriteID.TreatCG5);
                    m_cgSprite[5].sprite = ResourceLoader.GetResource(SpriteID.TreatCG6);
                    break;

                case BIGCGTYPE.ChristmasCG:
                    m_disabledRoots = new List<GameObject>();
                    // Hides the GameScene root plus the roots of up to two ancestor scenes of the
                    // current scene. The loop stops early when a parent is not a Scene.
                    m_disabledRoots.Add(GameScene.Instance.Root);
                    Scene scene = SceneManager.Instance.CurrentScene;
                    for (int i = 0; i < 2; ++i)
                    {
                        if (scene.Parent is Scene)
                        {

                            scene = scene.Parent as Scene;
                        }
                        else
                        {
                            break;
                        }
                        if (scene == null)
                        {
                            break;
                        }
                        m_disabledRoots.Add(scene.Root);
                    }

                    UtilityLib.SafeSetActive(m_rootObj.transform.FindChild("MIDDLE_CENTER/bg2"), false);
                    // The normal root is hidden and replaced by a holder for the Christmas bg. If
                    // GetBG returns null, m_spriteRoot stays the hidden root and m_CGBounds stays
                    // 0, so every drag clamps to x = 0.
                    UtilityLib.SafeSetActive(m_spriteRoot, false);

                    GameObject bg = ChristmasCGPrefabAdjustments.GetBG();
                    if (bg != null)
                    {
                        Transform newBG = bg.transform;

                        GameObject newRootHolder = new GameObject("newSpriteRoot");
                        m_spriteRoot = newRootHolder.transform;

                        newBG.parent = m_spriteRoot;
                        m_spriteRoot.parent = m_rootObj.transform.FindChild("LOWER_LEFT");
                        m_spriteRoot.transform.localPosition = Vector3.zero;
                        m_spriteRoot.localScale = Vector3.one * 0.8f;

                        UILib.PositionOnScreen(newBG.gameObject, UILib.ScreenPosition.UPPER_LEFT);

                        // The limit is scaled by the same 0.8 as the holder, so the pan range
                        // matches the shrunk bg.
                        m_CGBounds = GameScene.Instance.m_partX * 0.8f + GameScene.Instance.m_addX;

                        if (GameParam.IsAdsOn)
                        {
                            newBG.localScale = Vector3.one * 1.07f;
                        } else
                        {
                            newBG.localScale = Vector3.one * 1.16f;
                        }

                    }

                    foreach (GameObject rootObj in m_disabledRoots)
                    {
                        UtilityLib.SafeSetActive(rootObj, false);
                    }

                    break;

                default:
                    break;
            }


			// The coroutine runs on Main.Instance and gets the type and the slot array filled
			// above.
			Main.Instance.StartCoroutine(CGassetBundleCreator.LoadBundle(m_bigCGType, m_cgSprite));

        }

		Transform transform1 = m_rootObj.transform.FindChild("MIDDLE_CENTER/bg2");
		
		// Sets bg2's world scale to the screen's pixel size.
		UtilityLib.SetLossyScale(transform1, new Vector3((float)Screen.width, (float)Screen.height, 1f));


		transform1 = m_rootObj.transform.FindChild("LOWER_RIGHT/next");
        if (transform1 != null)
        {
            m_nextButton  = UILib.AddDefaultButton(transform1, _OnNextButtonPress);
            m_nextButton.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null,
                                                         ResourceLoader.GetResource(SVGAssetID.CGNextButtonPress));
        }

        m_text = new UIText(m_rootObj.transform.FindChild("MIDDLE_CENTER/bg/text"), UIText.AnimType.TYPE_WRITER);

        //start skipping support
        m_cgTextIndex = 0;
        m_text.text = Translator.s_cgTextDict[m_bigCGType][m_cgTextIndex];
        // Nothing pans until an empty line comes up in _OnNextButtonPress.
        b_isPanning = false;
    }

    protected override bool _HasInitializeScene()
    {
        if (UtilityLib.CheckIfOneIsNull(m_rootObj, m_text))
            return false;

        TransitionAnimationManager.SetLoadingPopupActive(false);

        return true;
    }

    protected override void _UpdateScene(float dt)
    {
        // updating UITexts
        if (m_text != null)
            m_text.Update(dt);

        _UpdateInput(dt);
        _AutoPanCG(dt);
    }

    protected override void _DisposeScene()
    {
        if(m_disabledRoots != null)
        {
            foreach(GameObject rootObj in m_disabledRoots)
            {
                UtilityLib.SafeSetActive(rootObj, true);
            }
        }
    }

    private void _UpdateInput(float dt)
    {
        // New x = the root's x at touch start + twice the finger's world x offset × AspectScale.x,
        // clamped to the range [m_CGBounds, 0].
        Vector3 startPos = m_spriteRoot.transform.localPosition;

        if (TapHandler.TouchCount > 0)
        {
            TapHandler.Touch touch = TapHandler.GetTouch(0);
            Vector3 worldPos = UILib.ScreenToWorldPos(touch.position);
            // Only a Began phase resets the start points and the tap timer, so a touch already in
            // progress keeps its earlier anchors.
            if (touch.phase == TouchPhase.Began)
            {
                m_touchStartPos = worldPos.x;
                m_bgStartPos = startPos.x;
                m_scrollTime = 0;
            }

            float offset = worldPos.x - m_touchStartPos;

            // For the first 0.15 s, movement under 50 world units counts as a tap and leaves the
            // CG in place. Moving further sets the timer to 0.2, which skips this test for the
            // rest of the touch. Holding still past 0.15 s also turns any later movement into a
            // drag.
            if (m_scrollTime < 0.15f)
            {
                // touch triggers CG pan.
                if (Mathf.Abs(offset) > 50)
                {
                    m_scrollTime = 0.2f;
                }
                else
                {
                    // check to see if the user is dragging the CG or just tapping.
                    m_scrollTime += Time.deltaTime;
                    b_isDragging = false;
                    return;
                }
            }

            // Example: a start x of -1000, an offset of -100 and an AspectScale.x of 1 give -1200.
            // An offset of +600 would give +200, which is clamped to 0.
            startPos.x = m_bgStartPos + offset * 2.0f * Main.Instance.AspectScale.x;

            if (startPos.x > 0)
            {
                startPos.x = 0;
            }
            if (startPos.x < m_CGBounds)
            {
                startPos.x = m_CGBounds;
            }

            m_spriteRoot.transform.localPosition = startPos;
            b_isDragging = true;
            b_isPanning = false;

            // While the current line is empty, each drag frame calls _OnNextButtonPress, so the
            // blank line is left once the text reports its animation done.
            if (Translator.s_cgTextDict[m_bigCGType] != null && m_cgTextIndex >= 0 && m_cgTextIndex < Translator.s_cgTextDict[m_bigCGType].Length)
            {
                if (Translator.s_cgTextDict[m_bigCGType][m_cgTextIndex] == string.Empty)
                {
                    _OnNextButtonPress();
                }
            }
        }
        else
        {
            b_isDragging = false;
        }
    }

    private void _AutoPanCG(float dt)
    {
        if (!b_isPanning || b_isDragging)
        {
            return;
        }

        // Example: at 300 units/s and dt 0.02, the root moves 6 units per frame, so reaching -4000
        // takes about 13.3 s after the 2 s delay.
        if (m_spriteRoot.localPosition.x > m_CGBounds)
        {
            if (m_panDelay < 0)
            {
                // Same empty-line advance as during drags, so the text moves on while the pan
                // runs.
                if (Translator.s_cgTextDict[m_bigCGType] != null && m_cgTextIndex >= 0 && m_cgTextIndex < Translator.s_cgTextDict[m_bigCGType].Length)
                {
                    if (Translator.s_cgTextDict[m_bigCGType][m_cgTextIndex] == string.Empty)
                    {
                        _OnNextButtonPress();
                    }
                }
                m_spriteRoot.localPosition = new Vector3(m_spriteRoot.localPosition.x - m_autoPanSpeed * dt, m_yLocalPos, 0);
            }
            else
            {
                m_panDelay -= dt;
            }
        }
        else
        {
            // Snaps to the exact limit, because the last step can overshoot it, and ends the pan.
            m_spriteRoot.localPosition = new Vector3(m_CGBounds, m_yLocalPos, 0);
            b_isPanning = false;
        }
    }


    private float m_touchStartPos;
    private float m_bgStartPos;

    /// <summary>
    /// Time the current touch has stayed within the tap threshold; 0.2 marks it as a drag.
    /// </summary>
    private float m_scrollTime;

    private TapHandler.Touch m_touch;

    private void _OnNextButtonPress()
    {
        // A first press finishes the typewriter text, and only a press on finished text advances
        // the line.
        if (m_text.IsAnimationDone)
        {
            m_cgTextIndex++;
            if (m_cgTextIndex >= Translator.s_cgTextDict[m_bigCGType].Length)
            {
                // Past the last line while dragging, the drag is cleared and nothing else happens.
                // The index stays past the end, so the next press exits. Both returns keep the
                // text assignment below from indexing past the array.
                if (b_isDragging)
                {
                    b_isDragging = false;
                    return;
                }
                if (m_cgTextIndex >= Translator.s_cgTextDict[m_bigCGType].Length)
                {
                    SceneManager.Instance.ExitCurrentScene();
                    return;
                }
            }
            else
            {
                // An empty entry marks a pan: auto pan starts, and an alpha colour change runs on
                // every sprite slot.
                if (Translator.s_cgTextDict[m_bigCGType][m_cgTextIndex] == string.Empty)
                {
                    b_isPanning = true;
                    for (int i = 0; i < m_cgSprite.Length; ++i)
                    {
                        AnimationLib.LerpAlphaColorChange(m_cgSprite[i], 0, 1f, 0.5f);
                    }
                }
            }
            m_text.text = Translator.s_cgTextDict[m_bigCGType][m_cgTextIndex];
        }
        else
        {
            m_text.SkipAnimation();
        }
    }
}
