/*
 * Builds a prize-machine screen from a prefab, lets the player turn a knob once, plays a shake,
 * drop and open animation, and grants one random reward of coins, gems or a bean count.
 * _InitializeScene finds every child by path, wires the buttons and translated labels, and shows a
 * loading or error screen while the internet check is pending. Pressing the knob rotates it, and
 * the rotation's end callback fills m_ballShake. _UpdateScene treats that non-null list as a 0.75
 * s shake timer, then drops the prize ball and calls _ResultAnimation. _ResultAnimation opens the
 * ball, calls _GachaRoll to pick and grant the prize, and finally reveals the OK button.
 * m_isKnobPressed is a one-way latch that both ignores further knob presses and blocks
 * _OnExitScene from then on.
 */
using UnityEngine;
using System.Collections.Generic;
using PRIRORA.UI;
using PRIRORA.Animation;

/// <summary>
/// Overrides the base Scene hooks. Every visual piece is looked up by child path under the prefab
/// root, so renaming a prefab child leaves the matching field null, and each later use checks for
/// null only where the code says so.
/// </summary>
public class GachaScene : Scene
{
    //=========================================================================
    //  VARIABLES
    //=========================================================================
    //root familiy
    GameObject m_rootObj;

    //our core screens
    GameObject m_frameObj;
    /// <summary>
    /// Result popup root; _UpdateScene reactivates it together with the frame once the internet
    /// becomes available.
    /// </summary>
    GameObject m_resultObj;
    /// <summary>
    /// No-internet screen. Its activeSelf serves as the "error is showing" state in _UpdateScene
    /// and _OnKnobPress.
    /// </summary>
    GameObject m_errorObj;

    //okay buttons
    UIButton m_okButton;
    /// <summary>
    /// Set only when _InitializeScene creates the loading screen. _UpdateScene clears it when the
    /// check finishes, so that branch closes the loading screen once.
    /// </summary>
    bool m_isLoadingShown = false;

    //animated in the frame
    List<Transform> m_ballsInMachine;
    /// <summary>
    /// Non-null only from the end of the knob rotation until the shake timer runs out. _UpdateScene
    /// uses its non-null state as "shaking", then sets it back to null.
    /// </summary>
    List<AnimationBehavior> m_ballShake;
    /// <summary>
    /// Children of ballPrize/stars, including inactive ones, with the container excluded. Entry i
    /// flies to m_starsPos[i] in _ResultAnimation.
    /// </summary>
    List<Transform> m_starsToMove;
    /// <summary>
    /// Active children of starsPos, with the container excluded. It must hold at least as many
    /// entries as m_starsToMove, because _ResultAnimation indexes both lists with the same i.
    /// </summary>
    List<Transform> m_starsPos;
    /// <summary>
    /// Seconds of shaking left. It is set to 0.75 when the knob rotation ends and counted down by
    /// dt in _UpdateScene.
    /// </summary>
    float m_timeShake;

    //animated in result screen
    Transform m_ballPrize;
    Transform m_ballPrizeTop;
    /// <summary>
    /// Glow behind the opened ball. It is faded 0→1 when the ball splits and 1→0 when the prize
    /// appears.
    /// </summary>
    SVGImporter.SVGRenderer m_ballPrizeGlowRend;
    Transform m_ballPrizeBot;
    /// <summary>
    /// Drop target for the prize ball. It and ballPrize are both children of the frame, so copying
    /// its localPosition places the ball in the same space.
    /// </summary>
    Transform m_ballPrizeTargetPos1;

    //knob that shows up in frame
    Transform m_knob;
    UIButton m_knobButton;

    //animated after result screen shows up
    Transform m_hiddenLabelsResults;

    //bg we show behind
    SpriteRenderer m_resultBG;

    //prize info we fill up
    TMPro.TextMeshPro m_prizeLabel;
    /// <summary>
    /// _GachaRoll fills exactly one of m_prizeIcon and m_prizeIconSprite per prize and sets the
    /// other to null: the vector icon for coins and gems, the sprite for beans.
    /// </summary>
    SVGImporter.SVGRenderer m_prizeIcon;
    SpriteRenderer m_prizeIconSprite;

    //finger tutorial that goes away once knob is pressed
    SVGImporter.SVGRenderer m_fingerRend;

    //various text we have
    TMPro.TextMeshPro m_screenTitleTMP;
    TMPro.TextMeshPro m_errorMessageTMP;
    TMPro.TextMeshPro m_tryLaterButtonTMP;
    TMPro.TextMeshPro m_tryLaterButtonTMP2;
    TMPro.TextMeshPro m_okButtonTMP;
    TMPro.TextMeshPro m_okButtonTMP2;
    TMPro.TextMeshPro m_youGotLabelTMP;

    //animation behavior for finget
    AnimationBehavior m_fingerAnim;

    //top labels that display coins and gems
    TMPro.TextMeshPro m_coinTextMesh;
    TMPro.TextMeshPro m_gemTextMesh;

    //our draw label
    TMPro.TextMeshPro m_drawText;
    /// <summary>
    /// Child of m_drawText that receives the same translated word, so both meshes always show
    /// matching text.
    /// </summary>
    TMPro.TextMeshPro m_drawTextSub;

    //our list of text we will translate
    List<TMPro.TextMeshPro> m_TMPList;

    //our idle timer
    float m_idleTime = 2.0f;

    /// <summary>
    /// Becomes true on the first knob press and is never reset here. After that, knob presses and
    /// _OnExitScene (back button, device back, cancel) do nothing, and _OnOkButtonPress remains the
    /// exit.
    /// </summary>
    bool m_isKnobPressed;
    /// <summary>
    /// -1 means no count has been displayed yet. Clamped counts start at 0, so the first
    /// _UpdateCounts call sees a change and writes the text.
    /// </summary>
    int m_oldCoins = -1;
    int m_oldGems = -1;

    //=========================================================================
    //  METHODS
    //=========================================================================
    protected override void _InitializeScene( params object[] param )
    {
        // Cleared on entry. _GachaRoll, _OnOkButtonPress and _OnExitScene set it back to true.
        GameParam.WillReset = false;
        m_TMPList = new List<TMPro.TextMeshPro>();

        m_rootObj = ResourceLoader.GetResource( PrefabID.GachaRoot );

        // If the prefab is missing, m_rootObj stays null and _HasInitializeScene reports false. If
        // only DataManager is missing, the root is set and the scene reports initialized with
        // nothing wired.
        if ( m_rootObj == null || DataManager.Instance == null )
        {
            return;
        }

        UILib.AutoPositionOnScreen( m_rootObj );

        //size our bg accordingly
        UtilityLib.SetLossyScale( m_rootObj.transform.FindChild( "bg" ), new Vector3( Screen.width, Screen.height, 1.0f ) );

        //first lets update our visible things
        UtilityLib.SafeSetActive( m_rootObj.transform.FindChild( "UPPER_LEFT" ), true );

        //coins
        Transform coinTextTransform = m_rootObj.transform.FindChild( "LOWER_LEFT/coin/text" );
        if ( coinTextTransform != null )
        {
            m_coinTextMesh = coinTextTransform.GetComponent<TMPro.TextMeshPro>();
            m_TMPList.Add( m_coinTextMesh );
            // The sparkle node is found as a sibling of the text, under the coin node's "sparkle
            // root" child, and that child is dereferenced without a check.
            AnimationLib.AddSparkleAnimations( coinTextTransform.parent.FindChild( "sparkle root" ).gameObject, 1.0f, 3.0f );
        }

        //gems
        Transform gemTextTransform = m_rootObj.transform.FindChild( "LOWER_LEFT/gem/text" );
        if ( gemTextTransform != null )
        {
            m_gemTextMesh = gemTextTransform.GetComponent<TMPro.TextMeshPro>();
            m_TMPList.Add( m_gemTextMesh );
            AnimationLib.AddSparkleAnimations( gemTextTransform.parent.FindChild( "sparkle root" ).gameObject, 1.0f, 3.0f );
        }

        // isFirst = true writes both totals straight into the labels with no count animation. It
        // has to run after both text meshes are looked up.
        _UpdateCounts( true );

        //our frame
        Transform frameTransform = m_rootObj.transform.FindChild( "MIDDLE_CENTER/frame" );
        if ( frameTransform != null )
        {
            m_frameObj = frameTransform.gameObject;

            //setup our draw label sub
            Transform drawTextTransform = frameTransform.FindChild( "label/drawText" );
            if ( drawTextTransform != null )
            {
                m_drawText = drawTextTransform.GetComponent<TMPro.TextMeshPro>();
                UtilityLib.ChangeText( m_drawText, Translator.Translate( Translator.WordType.EXTRA136 ) );
                m_TMPList.Add( m_drawText );

                //sub draw text
                Transform drawTextSubTransform = drawTextTransform.FindChild( "text" );
                if ( drawTextSubTransform != null )
                {
                    m_drawTextSub = drawTextSubTransform.GetComponent<TMPro.TextMeshPro>();
                    UtilityLib.ChangeText( m_drawTextSub, Translator.Translate( Translator.WordType.EXTRA136 ) );
                    m_TMPList.Add( m_drawTextSub );
                }
            }

            //screen title
            Transform ribbonTransform = frameTransform.FindChild( "ribbon/screenTitle" );
            if ( ribbonTransform != null )
            {
                m_screenTitleTMP = ribbonTransform.GetComponent<TMPro.TextMeshPro>();
                m_TMPList.Add( m_screenTitleTMP );
                UtilityLib.ChangeText( m_screenTitleTMP, Translator.Translate( Translator.WordType.EXTRA11 ) );
            }

            //take note of our finger label
            Transform fingerTransform = frameTransform.FindChild( "fingerTut" );
            if ( fingerTransform != null )
            {
                m_fingerRend = fingerTransform.GetComponent<SVGImporter.SVGRenderer>();
            }

            //our balls that shake
            Transform ballsTransform = frameTransform.FindChild( "balls" );
            if ( ballsTransform != null )
            {
                m_ballsInMachine = new List<Transform>();
                // GetComponentsInChildren without the includeInactive flag returns only active
                // transforms, and it includes the "balls" transform itself because no filter is
                // applied here as it is for the star lists.
                Transform[] balls = ballsTransform.GetComponentsInChildren<Transform>();
                foreach ( Transform ball in balls )
                {
                    m_ballsInMachine.Add( ball );
                }
            }

            //our knob
            m_knob = frameTransform.FindChild( "knob" );
            if ( m_knob != null )
            {
                m_isKnobPressed = false;
                // Presses route to _OnKnobPress, which guards against repeats with
                // m_isKnobPressed.
                m_knobButton = UILib.AddDefaultButton( m_knob.transform, _OnKnobPress );

                //shut off all animations
                m_knobButton.SetAnimation( UIButton.HoverAnimTypes.NONE );
            }

            //our start positions
            Transform starsPosTransform = frameTransform.FindChild( "starsPos" );
            if ( starsPosTransform != null )
            {
                m_starsPos = new List<Transform>();
                Transform[] positions = starsPosTransform.GetComponentsInChildren<Transform>();
                foreach ( Transform pos in positions )
                {
                    // GetComponentsInChildren includes the container itself, so this comparison
                    // keeps only the actual position markers.
                    if ( starsPosTransform != pos )
                    {
                        m_starsPos.Add( pos );
                    }
                }
            }

            //our ballPrize
            m_ballPrize = frameTransform.FindChild( "ballPrize" );
            if ( m_ballPrize != null )
            {
                m_ballPrizeTop = m_ballPrize.FindChild( "top" );
                m_ballPrizeBot = m_ballPrize.FindChild( "bottom" );

                Transform glowTransform = m_ballPrize.FindChild( "glow" );
                if ( glowTransform != null )
                {
                    m_ballPrizeGlowRend = glowTransform.GetComponent<SVGImporter.SVGRenderer>();
                }

                //also the stars that we move
                Transform starTransform = m_ballPrize.FindChild( "stars" );
                if ( starTransform != null )
                {
                    m_starsToMove = new List<Transform>();
                    // Passing true also collects inactive stars, which _ResultAnimation activates
                    // when the ball opens.
                    Transform[] stars = starTransform.GetComponentsInChildren<Transform>( true );
                    foreach ( Transform star in stars )
                    {
                        if ( starTransform != star )
                        {
                            m_starsToMove.Add( star );
                        }
                    }
                }
            }

            //last position we go to
            m_ballPrizeTargetPos1 = frameTransform.FindChild( "ballPrizeTargetPos1" );
        }

        //our result popup
        Transform resultTransform = m_rootObj.transform.FindChild( "MIDDLE_CENTER/resultPopup" );
        if ( resultTransform != null )
        {
            m_resultObj = resultTransform.gameObject;

            //bg
            Transform bgTransform = resultTransform.FindChild( "bg" );
            if ( bgTransform != null )
            {
                UtilityLib.SetLossyScale( bgTransform, new Vector3( Screen.width, Screen.height, 1.0f ) );

                m_resultBG = bgTransform.GetComponent<SpriteRenderer>();
            }

            //update our prize label nicely
            Transform prizeLabelTransform = resultTransform.FindChild( "prizeLabel" );
            if ( prizeLabelTransform != null )
            {
                m_prizeLabel = prizeLabelTransform.GetComponent<TMPro.TextMeshPro>();
                m_TMPList.Add( m_prizeLabel );
                Color color = m_prizeLabel.color;
                // The prize label starts fully transparent so that _ResultAnimation can fade it
                // from 0 to 1 after the prize text is set.
                color.a = 0.0f;
                m_prizeLabel.color = color;
            }

            //prize icon
            Transform prizeIconTransform = resultTransform.FindChild( "prizeIcon" );
            if ( prizeIconTransform != null )
            {
                m_prizeIcon = prizeIconTransform.GetComponent<SVGImporter.SVGRenderer>();
            }

            //prize sprite icon
            Transform prizeIconSpriteTransform = resultTransform.FindChild( "prizeIconSprite" );
            if ( prizeIconSpriteTransform != null )
            {
                m_prizeIconSprite = prizeIconSpriteTransform.GetComponent<SpriteRenderer>();
            }

            //get our hidden labels
            m_hiddenLabelsResults = resultTransform.FindChild( "hiddenLabels" );
            if ( m_hiddenLabelsResults != null )
            {
                Transform youGotLabelTransform = m_hiddenLabelsResults.FindChild( "yougotlabel" );
                if ( youGotLabelTransform != null )
                {
                    m_youGotLabelTMP = youGotLabelTransform.GetComponent<TMPro.TextMeshPro>();
                    m_TMPList.Add( m_youGotLabelTMP );
                    UtilityLib.ChangeText( m_youGotLabelTMP, Translator.Translate( Translator.WordType.RECEIVE ) );
                }

                //get our ok button
                Transform okButtonTransform = m_hiddenLabelsResults.FindChild( "ok button" );
                if ( okButtonTransform != null )
                {
                    m_okButton = UILib.AddDefaultButton( okButtonTransform, _OnOkButtonPress );
                    // On press, the button swaps to the blue pressed sprite.
                    m_okButton.SetAnimation( UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource( SVGAssetID.BlueButtonPress ) );

                    //text trans
                    Transform textTransform = okButtonTransform.FindChild( "text" );
                    m_okButtonTMP = textTransform.GetComponent<TMPro.TextMeshPro>();
                    m_TMPList.Add( m_okButtonTMP );
                    UtilityLib.ChangeText( m_okButtonTMP, Translator.Translate( Translator.WordType.OK ) );

                    Transform textTransformTwo = okButtonTransform.FindChild( "text" );
                    m_okButtonTMP2 = textTransformTwo.GetComponent<TMPro.TextMeshPro>();
                    m_TMPList.Add( m_okButtonTMP2 );
                    UtilityLib.ChangeText( m_okButtonTMP2, Translator.Translate( Translator.WordType.OK ) );

                    //get our mesh renderers so we don't shake our mesh
                    MeshRenderer textMesh = textTransform.GetComponent<MeshRenderer>();
                    // Paired hover callbacks capture the text transform and its renderer. Hovering
                    // hides the text and moves it to y = -3.48; leaving restores y = 5 and shows
                    // it again, so the prefab text is expected to rest at local (0, 5, 0).
                    m_okButton.HoverOffDeleg = delegate ()
                    {
                        textTransform.localPosition = new Vector3( 0, 5, 0 );
                        textMesh.enabled = true;
                    };
                    m_okButton.HoverOverDeleg = delegate ()
                    {
                        textTransform.localPosition = new Vector3( 0.0f, -3.48f, 0.0f );
                        textMesh.enabled = false;
                    };
                }
            }
        }

        //back button in the upper left
        Transform backButtonTransform = m_rootObj.transform.FindChild( "UPPER_LEFT/back button" );
        if ( backButtonTransform != null )
        {
            // Routes to _OnExitScene, so this button stops working once the knob has been pressed.
            UIButton backButton = UILib.AddDefaultButton( backButtonTransform, _OnExitScene );
            backButton.SetAnimation( UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource( SVGAssetID.BackButtonPress ) );
        }

        //our no internet screen
        Transform errorScreenTransform = m_rootObj.transform.FindChild( "MIDDLE_CENTER/no internet" );
        if ( errorScreenTransform != null )
        {
            m_errorObj = errorScreenTransform.gameObject;

            //and the error message accordingly
            Transform errorMessageTransform = errorScreenTransform.FindChild( "errorMessage" );
            if ( errorMessageTransform != null )
            {
                m_errorMessageTMP = errorMessageTransform.GetComponent<TMPro.TextMeshPro>();
                m_TMPList.Add( m_errorMessageTMP );
                // Three translated lines joined with newlines into a single message.
                UtilityLib.ChangeText( m_errorMessageTMP, Translator.Translate( Translator.WordType.EXTRA8 ) + "\n" + Translator.Translate( Translator.WordType.FAQ7_1 ) + "\n" +Translator.Translate( Translator.WordType.EXTRA12 ) );
            }

            //update our bg
            UtilityLib.SetLossyScale( errorScreenTransform.FindChild( "bg" ), new Vector3( Screen.width, Screen.height, 1.0f ) );

            //second bg only stretches horizontally
            Transform lameBG = errorScreenTransform.FindChild( "bg2" );
            // Keeps the original y scale, stretches to screen size, then writes back the old y.
            // For example, a local y scale of 1 stays 1 while x takes the screen-derived value.
            Vector3 oldScale = lameBG.localScale;
            UtilityLib.SetLossyScale( lameBG, new Vector3( Screen.width, Screen.height, 1.0f ) );
            Vector3 newScale = lameBG.localScale;
            newScale.y = oldScale.y;
            lameBG.localScale = newScale;

            //our cancel button
            PRIRORA.UI.UIButton tryLaterButton = UILib.AddDefaultButton( errorScreenTransform.FindChild( "cancel button" ), delegate ()
            {
                _OnExitScene();
            } );
            tryLaterButton.SetAnimation( UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource( SVGAssetID.RedButtonPress ) );

            //try later!
            Transform textTransform = errorScreenTransform.FindChild( "cancel button" ).FindChild( "text" );
            if ( textTransform != null )
            {
                m_tryLaterButtonTMP = textTransform.GetComponent<TMPro.TextMeshPro>();
                m_TMPList.Add( m_tryLaterButtonTMP );
                UtilityLib.ChangeText( m_tryLaterButtonTMP, Translator.Translate( Translator.WordType.DAILY6 ) );
            }

            Transform textTransformTwo = errorScreenTransform.FindChild( "cancel button" ).FindChild( "text/text" );
            if ( textTransformTwo != null )
            {
                m_tryLaterButtonTMP2 = textTransformTwo.GetComponent<TMPro.TextMeshPro>();
                m_TMPList.Add( m_tryLaterButtonTMP2 );
                UtilityLib.ChangeText( m_tryLaterButtonTMP2, Translator.Translate( Translator.WordType.DAILY6 ) );
            }

            //get our mesh renderers so we don't shake our mesh
            MeshRenderer textMesh = textTransformTwo.GetComponent<MeshRenderer>();
            // Same hover swap as the OK button, applied to the nested text/text mesh.
            tryLaterButton.HoverOffDeleg = delegate ()
            {
                textTransformTwo.localPosition = new Vector3( 0, 5, 0 );
                textMesh.enabled = true;
            };
            tryLaterButton.HoverOverDeleg = delegate ()
            {
                textTransformTwo.localPosition = new Vector3( 0.0f, -3.48f, 0.0f );
                textMesh.enabled = false;
            };
        }

        // While the connectivity check is still running, a loading screen covers the scene;
        // _UpdateScene closes it when the check ends.
        if( GameParam.IsCheckingInternet )
        {
            TransitionAnimationManager.CreateLoadingScreen( null, false, "Loading" );
            m_isLoadingShown = true;
        }

        //now do our loading screen stuff
        if( TransitionAnimationManager.PreviousAnimation == TransitionAnimationManager.TransitionTypes.NONE )
        {
            // A fade-out is started only when the previous transition recorded is NONE.
            TransitionAnimationManager.StartTransition( TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT );
        }

        //automatically go if no internet
        if( !GameParam.IsInternetAvailable )
        {
            // When offline, calling _OnOkButtonPress hides the frame and shows the error screen
            // instead of leaving. If the internet later becomes available, _UpdateScene swaps them
            // back.
            _OnOkButtonPress();
        }
    }

    /// <summary>
    /// The device back key behaves like the on-screen back button, including the knob latch.
    /// </summary>
    public override void OnDeviceBackButtonPress()
    {
        _OnExitScene();
    }

    protected override bool _HasInitializeScene()
    {
        // Only the root object decides readiness; child lookups that failed do not make this
        // return false.
        if ( UtilityLib.CheckIfOneIsNull( new object[] { m_rootObj } ) )
        {
            return false;
        }

        return true;
    }

    protected override void _UpdateScene( float dt )
    {
        // Runs once after the connectivity check ends, because m_isLoadingShown is cleared here.
        if ( m_isLoadingShown && !GameParam.IsCheckingInternet )
        {
            m_isLoadingShown = false;
            TransitionAnimationManager.CloseLoadingScreen();
        }

        //see if error needs to be shut off
        if ( !GameParam.IsCheckingInternet && m_errorObj != null && m_okButton != null && m_errorObj.activeSelf )
        {
            //are we online or offline?
            TransitionAnimationManager.CloseLoadingScreen();

            // While the error screen stays up and the device is still offline, this block runs
            // every frame and only closes the loading screen. Once online, it hides the error and
            // restores the frame and the result popup.
            if ( GameParam.IsInternetAvailable )
            {
                m_errorObj.SetActive( false );
                m_frameObj.SetActive( true );
                m_resultObj.SetActive( true );
            }
        }

        if ( !m_isKnobPressed )
        {
            // Idle hint timer: after 2 s without a knob press, the finger hint starts flickering.
            // At 60 fps (dt ≈ 0.0167) that is about 120 frames.
            if ( m_idleTime > 0.0f )
            {
                m_idleTime -= dt;
            }
            else
            {
                if ( m_fingerAnim == null )
                {
                    // Created only once, because m_fingerAnim stays non-null afterwards;
                    // _OnKnobPress stops it with Delete().
                    m_fingerAnim = AnimationLib.FlickerColorAlpha( m_fingerRend, 2.0f, float.MaxValue );
                }
            }
        }

        //see if our timer is done
        if ( m_ballShake != null )
        {
            // Shake phase: m_ballShake becomes non-null only after the knob rotation finishes, and
            // m_timeShake counts down from 0.75.
            if ( m_timeShake > 0.0f )
            {
                m_timeShake -= dt;
            }
            else
            {
                //shake's over!
                if ( m_ballShake != null )
                {
                    for ( int i = 0; i < m_ballShake.Count; i++ )
                    {
                        if ( m_ballShake[i] != null )
                        {
                            // Stops each ping-pong so the balls no longer move while the prize
                            // drops.
                            m_ballShake[i].Delete();
                        }
                    }

                    if ( m_ballPrize != null )
                    {
                        if ( SoundManager.Instance != null )
                        {
                            SoundManager.Instance.PlaySFX( SoundManager.SfxID.Swish );
                        }

                        //make our coffee fall
                        AnimationBehavior ballFall = AnimationLib.LerpLocalPosGameObject( m_ballPrize.gameObject, m_ballPrizeTargetPos1.localPosition, 0.5f );
                        ballFall.onEnd = delegate()
                        {
                            m_ballPrize.transform.localPosition = m_ballPrizeTargetPos1.localPosition;
                            ballFall.Delete();

                            //show the result
                            _ResultAnimation();
                        };
                    }

                    // Nulling the list ends the shake phase, so the drop is started once per knob
                    // press.
                    m_ballShake = null;
                }
            }
        }
    }

    //non FSM methods like the way we used to do it
    void _GachaRoll()
    {
        //give us our new ageschill list
        List<Coffee> ageschill = GameManager.Instance.GetCafe.CoffeeList;

        //random percentage
        //above 0.9 -> rare prizes
        //above 0.7 -> medium prizes
        //otherwise -> common prizes
        float percent = Random.Range( 0.0f, 1.0f );
        // Unity's integer Random.Range excludes its max, so this yields 0–4, each with a 1/5
        // chance, while the float version above includes both ends.
        int randomSelect = Random.Range( 0, 5 );

        // Tiers: above 0.9 is about 10%, above 0.7 about 20%, and the rest about 70%. For example,
        // percent 0.95 with randomSelect 4 grants 4 magic beans to ageschill[4].
        if ( percent > 0.9f )
        {
            //RARE SELECTION!
            switch ( randomSelect )
            {
                case 0:
                {
                    m_prizeLabel.text = "1500";
                    m_prizeIcon.vectorGraphics = ResourceLoader.GetResource( SVGAssetID.IconCoin );
                    // Coin and gem prizes clear the sprite, so only the vector icon shows.
                    m_prizeIconSprite.sprite = null;
                    DataManager.Instance.IncreaseCoins( 1500 );
                }
                break;

                case 1:
                {
                    m_prizeLabel.text = "30";
                    m_prizeIcon.vectorGraphics = ResourceLoader.GetResource( SVGAssetID.IconGem );
                    m_prizeIconSprite.sprite = null;
                    DataManager.Instance.IncreaseGems( 30 );
                }
                break;

                case 2:
                {
                    //golden beans
                    m_prizeLabel.text = "2 x ";
                    m_prizeIconSprite.sprite = ResourceLoader.GetResource( SpriteID.Golden_Beans );
                    m_prizeIcon.vectorGraphics = null;
                    ageschill[3].AddCount( 2 );
                }
                break;

                case 3:
                {
                    //mega
                    m_prizeLabel.text = "2 x ";
                    m_prizeIconSprite.sprite = ResourceLoader.GetResource( SpriteID.Mega_Gourmet_Beans );
                    m_prizeIcon.vectorGraphics = null;
                    ageschill[5].AddCount( 2 );
                }
                break;

                case 4:
                {
                    //magic
                    m_prizeLabel.text = "4 x ";
                    m_prizeIconSprite.sprite = ResourceLoader.GetResource( SpriteID.Magic_Beans );
                    m_prizeIcon.vectorGraphics = null;
                    ageschill[4].AddCount( 4 );
                }
                break;
            }
        }
        else if ( percent > 0.7f )
        {
            switch ( randomSelect )
            {
                case 0:
                {
                    m_prizeLabel.text = "800";
                    m_prizeIcon.vectorGraphics = ResourceLoader.GetResource( SVGAssetID.IconCoin );
                    m_prizeIconSprite.sprite = null;
                    DataManager.Instance.IncreaseCoins( 800 );
                }
                break;

                case 1:
                {
                    m_prizeLabel.text = "15";
                    m_prizeIcon.vectorGraphics = ResourceLoader.GetResource( SVGAssetID.IconGem );
                    m_prizeIconSprite.sprite = null;
                    DataManager.Instance.IncreaseGems( 15 );
                }
                break;

                case 2:
                {
                    //golden beans
                    m_prizeLabel.text = "1 x ";
                    m_prizeIconSprite.sprite = ResourceLoader.GetResource( SpriteID.Golden_Beans );
                    m_prizeIcon.vectorGraphics = null;
                    ageschill[3].AddCount( 1 );
                }
                break;

                case 3:
                {
                    //magic
                    m_prizeLabel.text = "2 x ";
                    m_prizeIconSprite.sprite = ResourceLoader.GetResource( SpriteID.Magic_Beans );
                    m_prizeIcon.vectorGraphics = null;
                    ageschill[4].AddCount( 2 );
                }
                break;

                case 4:
                {
                    //gourmet
                    m_prizeLabel.text = "4 x ";
                    m_prizeIconSprite.sprite = ResourceLoader.GetResource( SpriteID.Gourmet_Beans );
                    m_prizeIcon.vectorGraphics = null;
                    ageschill[2].AddCount( 4 );
                }
                break;
            }
        }
        else
        {
            switch ( randomSelect )
            {
                // The common tier has no case 0 or 4, so default takes both. 500 coins is
                // therefore 2/5 of the common tier, about 0.7 × 0.4 = 28% overall.
                default:
                {
                    m_prizeLabel.text = "500";
                    m_prizeIcon.vectorGraphics = ResourceLoader.GetResource( SVGAssetID.IconCoin );
                    m_prizeIconSprite.sprite = null;
                    DataManager.Instance.IncreaseCoins( 500 );
                }
                break;

                case 1:
                {
                    m_prizeLabel.text = "10";
                    m_prizeIcon.vectorGraphics = ResourceLoader.GetResource( SVGAssetID.IconGem );
                    m_prizeIconSprite.sprite = null;
                    DataManager.Instance.IncreaseGems( 10 );
                }
                break;

                case 2:
                {
                    //mega
                    m_prizeLabel.text = "2 x ";
                    m_prizeIconSprite.sprite = ResourceLoader.GetResource( SpriteID.Mega_Gourmet_Beans );
                    m_prizeIcon.vectorGraphics = null;
                    ageschill[5].AddCount( 2 );
                }
                break;

                case 3:
                {
                    //mega magic
                    m_prizeLabel.text = "6 x ";
                    m_prizeIconSprite.sprite = ResourceLoader.GetResource( SpriteID.Mega_Magic_Beans );
                    m_prizeIcon.vectorGraphics = null;
                    ageschill[6].AddCount( 6 );
                }
                break;
            }
        }

        //update our db new daily reward achieved
        DatabaseManager.Instance.SetIntegerValue( DatabaseManager.IntBoolID.HAS_RECEIVED_DAILY, true );

        //also wait to update our date, because we need to know when we got our first reward
        if ( DatabaseManager.Instance != null )
        {
            // The first-reward flag is set before the current local time is stored as text under
            // DATE_TIME.
            DataManager.Instance.SetHasGotFirstReward();

            //update our time last played
            System.DateTime currentTime = System.DateTime.Now;
            DatabaseManager.Instance.SetStringValue( DatabaseManager.StringID.DATE_TIME, currentTime.ToString() );
        }

        //key setting flags
        GameParam.IsNewDayRewards = false;
		GameParam.WillReset = true;
    }

    /// <summary>
    /// The OK path does not check m_isKnobPressed, so it is the way out after a roll. When offline,
    /// it only swaps the frame for the error screen and leaves the scene open.
    /// </summary>
    void _OnOkButtonPress()
    {
        if( !GameParam.IsInternetAvailable )
        {
            m_frameObj.SetActive( false );
            m_errorObj.SetActive( true );
            return;
        }

        //play sound
        if(SoundManager.Instance != null)
        {
            SoundManager.Instance.PlaySFX( SoundManager.SfxID.Confirm );
        }

        //automatically go back to determinatino home
        if ( SceneManager.Instance == null )
        {
            return;
        }

        GameParam.WillReset = true;

        if( DataManager.Instance != null )
        {
            DataManager.Instance.SaveToDevice();
        }

        // UI input is switched off before the fade-in begins, and the scene exits only in the
        // transition's completion callback.
        UIManager.IsActive = false;
        TransitionAnimationManager.StartTransition( TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN, delegate ()
        {
            SceneManager.Instance.ExitCurrentScene();
        } );
    }

    /// <summary>
    /// Plays the confirm sound, then defers to _OnExitScene, so the same knob latch applies.
    /// </summary>
    void _OnTryAgainButtonPress()
    {
        if ( SoundManager.Instance != null )
        {
            SoundManager.Instance.PlaySFX( SoundManager.SfxID.Confirm );
        }

        _OnExitScene();
    }

    void _OnKnobPress()
    {
        // Only the first press does anything; the latch is set before any other check.
        if( m_isKnobPressed )
        {
            return;
        }

        m_isKnobPressed = true;

        if( m_fingerAnim != null )
        {
            m_fingerAnim.Delete();
        }

        // The finger is hidden by zeroing its alpha, even if the 2 s idle flicker has not started
        // yet.
        if ( m_fingerRend != null )
        {
            Color fingerColor = m_fingerRend.color;
            fingerColor.a = 0.0f;
            m_fingerRend.color = fingerColor;
        }

        // With the error screen visible, the press returns here after latching, so no knob
        // animation or roll happens.
        if ( m_errorObj != null && m_errorObj.activeSelf )
        {
            return;
        }

        //play sound
        if(SoundManager.Instance != null)
        {
            SoundManager.Instance.PlaySFX( SoundManager.SfxID.Knob );
        }

        //rotate it 90 degrees back?
        if(m_knob != null)
        {
            // Rotates the knob to −90° about z over 0.25 s. The shake is set up only in its end
            // callback.
            AnimationBehavior turnKnob = AnimationLib.LerpLocalRotationGameObject( m_knob.gameObject, Vector3.forward * -90.0f, 0.25f );
            turnKnob.onEnd = delegate ()
            {
                //time to make our balls shake
                m_ballShake = new List<AnimationBehavior>();
                for ( int i = 0; i < m_ballsInMachine.Count; i++ )
                {
                    if ( m_ballsInMachine[i] != null )
                    {
                        Vector3 posOne = m_ballsInMachine[i].localPosition;
                        Vector3 posTwo = posOne;

                        //every 2 on the arc set us
                        if ( i % 2 == 0 )
                        {
                            posTwo.x += 5.0f;
                        }
                        else
                        {
                            posTwo.y += 2.0f;
                        }

                        AnimationBehavior shake = AnimationLib.PingPongLocalPosGameObject( m_ballsInMachine[i].gameObject, posOne, posTwo, 50.0f );
                        m_ballShake.Add( shake );
                    }
                }

                //play audio
                if ( SoundManager.Instance != null )
                {
                    SoundManager.Instance.PlaySFX( SoundManager.SfxID.Shake );
                }

                //start timer
                m_timeShake = 0.75f;
            };
        }
    }

    //update our counts?
    public void _UpdateCounts( bool isFirst = false )
    {
        if ( m_coinTextMesh != null )
        {
            // The stored value comes back as a SecureInt and is cast to int before clamping.
            int coinCount = Mathf.Clamp( (int)(PRIRORA.Security.SecureInt)DataManager.Instance.Get( DataManager.DataID.Coins ), 0, GameParam.MAX_COINS );

            if ( coinCount != m_oldCoins && !isFirst )
            {
                AnimationLib.CountAnimation( m_coinTextMesh, m_oldCoins, coinCount );
            }
            else if ( coinCount != m_oldCoins )
            {
                m_coinTextMesh.text = coinCount.ToString();
            }

            // Remembers the shown value so the next call animates from it and skips the update
            // when nothing changed.
            m_oldCoins = coinCount;
        }

        if ( m_gemTextMesh != null )
        {
            int gemCount = Mathf.Clamp( (int)(PRIRORA.Security.SecureInt)DataManager.Instance.Get( DataManager.DataID.Gems ), 0, GameParam.MAX_GEMS );

            if ( gemCount != m_oldGems && !isFirst )
            {
                AnimationLib.CountAnimation( m_gemTextMesh, m_oldGems, gemCount );
            }
            else if ( gemCount != m_oldGems )
            {
                m_gemTextMesh.text = gemCount.ToString();
            }

            m_oldGems = gemCount;
        }
    }

    /// <summary>
    /// Runs after the ball reaches its drop target. It chains tweens through onEnd callbacks: rise
    /// and grow, split open with the prize rolled, fade to the prize, then reveal the OK button and
    /// refresh the counters.
    /// </summary>
    void _ResultAnimation()
    {
        //put the ball halves above the result bg, the glow just below them
        SVGImporter.SVGRenderer topRend = null;
        SVGImporter.SVGRenderer botRend = null;

        if ( m_ballPrizeTop != null )
        {
            topRend = m_ballPrizeTop.GetComponent<SVGImporter.SVGRenderer>();
            if ( topRend != null )
            {
                topRend.sortingOrder = 821;
            }
        }

        if ( m_ballPrizeBot != null )
        {
            botRend = m_ballPrizeBot.GetComponent<SVGImporter.SVGRenderer>();
            if ( botRend != null )
            {
                botRend.sortingOrder = 821;
            }
        }

        if ( m_ballPrizeGlowRend != null )
        {
            m_ballPrizeGlowRend.sortingOrder = 820;
        }

        //our result bg appears
        if ( m_resultBG != null )
        {
            // The result background fades from transparent to 0.8627451 alpha over 0.75 s.
            AnimationLib.LerpAlphaColorChange( m_resultBG, 0.0f, 0.8627451f, 0.75f );
        }

        // Scaling to 2.5× runs at the same time as the 0.75 s move to (0, 125, 0), and the rest of
        // the sequence waits only for the move.
        AnimationLib.LerpLocalScaleGameObject( m_ballPrize.gameObject, Vector3.one * 2.5f, 0.75f );

        //our original fall
        Vector3 posPush = new Vector3( 0, 125, 0 );
        AnimationBehavior ballFall = AnimationLib.LerpLocalPosGameObject( m_ballPrize.gameObject, posPush, 0.75f );
        ballFall.onEnd = delegate ()
        {
            //ball opens up with a halo and the stars appear
            AnimationLib.LerpAlphaColorChange( m_ballPrizeGlowRend, 0.0f, 1.0f, 0.75f, false );

            // The two halves split 80 units each way, 160 apart in total, over 0.75 s while the
            // glow fades in.
            Vector3 upTopPos = m_ballPrizeTop.localPosition;
            upTopPos.y += 80.0f;
            AnimationBehavior ballTopAnim = AnimationLib.LerpLocalPosGameObject( m_ballPrizeTop.gameObject, upTopPos, 0.75f );

            Vector3 downBotPos = m_ballPrizeBot.localPosition;
            downBotPos.y -= 80.0f;
            AnimationLib.LerpLocalPosGameObject( m_ballPrizeBot.gameObject, downBotPos, 0.75f );

            //move the stars to their position and appear
            if ( m_starsToMove != null )
            {
                for ( int i = 0; i < m_starsToMove.Count; i++ )
                {
                    //appear and move
                    m_starsToMove[i].gameObject.SetActive( true );
                    // Star i flies to the world position of m_starsPos[i] over 1 s, which is why
                    // that list needs at least as many entries as m_starsToMove.
                    AnimationLib.LerpWorldPosGameObject( m_starsToMove[i].gameObject, m_starsPos[i].position, 1.0f, false );
                }
            }

            //get our gacha roll out while the animation is going
            _GachaRoll();

            if ( SoundManager.Instance != null )
            {
                SoundManager.Instance.PlaySFX( SoundManager.SfxID.Sparkle );
            }

            //our ball top and bottom disappear while our preview result appears
            ballTopAnim.onEnd = delegate ()
            {
                AnimationBehavior fadeOutBalls = AnimationLib.LerpAlphaColorChange( topRend, 1.0f, 0.0f, 0.25f, false );
                AnimationLib.LerpAlphaColorChange( botRend, 1.0f, 0.0f, 0.25f, false );
                AnimationLib.LerpAlphaColorChange( m_ballPrizeGlowRend, 1.0f, 0.0f, 0.25f, false );

                AnimationLib.LerpAlphaColorChange( m_prizeLabel, 0.0f, 1.0f, 0.25f, false );
                AnimationLib.LerpAlphaColorChange( m_prizeIcon, 0.0f, 1.0f, 0.25f, false );
                AnimationLib.LerpAlphaColorChange( m_prizeIconSprite, 0.0f, 1.0f, 0.25f );
                // Chained to the top half's fade. It reveals the hidden labels, including the OK
                // button, fades the stars, then animates the top counters to their new totals.
                fadeOutBalls.onEnd = delegate ()
                {
                    //show the reward next
                    m_hiddenLabelsResults.gameObject.SetActive( true );

                    //stars fade out too
                    if ( m_starsToMove != null )
                    {
                        for ( int i = 0; i < m_starsToMove.Count; i++ )
                        {
                            SVGImporter.SVGRenderer rend = m_starsToMove[i].GetComponent<SVGImporter.SVGRenderer>();

                            if ( rend != null )
                            {
                                AnimationLib.LerpAlphaColorChange( rend, 1.0f, 0.0f, 0.25f, false );
                            }
                        }
                    }

                    //update our counts so it appears in the result panel
                    _UpdateCounts();
                };
            };
        };

    }

    /// <summary>
    /// Shared exit for the back, device-back and cancel buttons. After a knob press it returns
    /// immediately, so leaving then goes through _OnOkButtonPress. Otherwise it saves, disables UI,
    /// fades in and exits in the fade's callback.
    /// </summary>
    void _OnExitScene()
    {
        if( m_isKnobPressed )
        {
            return;
        }

        if ( SceneManager.Instance == null )
        {
            return;
        }

        GameParam.WillReset = true;

        if( DataManager.Instance != null )
        {
            DataManager.Instance.SaveToDevice();
        }

        UIManager.IsActive = false;
        TransitionAnimationManager.StartTransition( TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN, delegate ()
        {
            SceneManager.Instance.ExitCurrentScene();
        } );

        //play sound
        if ( SoundManager.Instance != null )
        {
            SoundManager.Instance.PlaySFX( SoundManager.SfxID.Confirm );
        }
    }

    delegate void AddReward();
}
