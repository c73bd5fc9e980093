/*
 * Runs the options menu and its nested help screen as two scenes on the shared Scene lifecycle.
 * That lifecycle calls _InitializeScene, polls _HasInitializeScene, then routes unpause, per-frame
 * update and device back presses. OptionsScene loads a prefab, finds its children by path,
 * localizes labels and wires buttons to handlers. It shows the sound, music and notification
 * settings as sliding on/off knobs whose state it writes to the sound and notification managers.
 * Leaving a screen goes through a black fade-in whose callback hides or exits it; the matching
 * fade-out starts when a scene initializes or unpauses after that fade-in. FAQScene pages through
 * child objects and sprites chosen by a page index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

using PRIRORA.UI;

/// <summary>
/// Top-level options screen. The most recently initialized instance is published through Instance
/// so that FAQScene can hide and restore its Root around the scenes it opens.
/// </summary>
public class OptionsScene : Scene
{
	/// <summary>
	/// Root of the loaded options prefab. It stays null if the resource fails to load, which keeps
	/// _HasInitializeScene returning false.
	/// </summary>
	GameObject			m_rootObj;

	/// <summary>
	/// Knob transforms of the sound, music and notification sliders. A local x of 120 means on and
	/// 200 means off; initialization snaps the knobs to these positions and presses animate between
	/// them.
	/// </summary>
	Transform			m_sfxCircle;
	Transform			m_musCircle;
	Transform			m_notCircle;
	/// <summary>
	/// Local copies of each setting. They are read from the managers at initialization and flipped
	/// on each press before being written back, so the defaults here only show when a manager is
	/// absent.
	/// </summary>
	bool				m_toggleSFX;
	bool				m_toggleMUS = true;
	bool				m_toggleNOT = true;
	/// <summary>
	/// Renderers of the three knobs, indexed 0 for sound, 1 for music and 2 for notifications,
	/// matching the order of the knob fields above.
	/// </summary>
	SVGImporter.SVGRenderer[]	m_circleRenderers;
	/// <summary>
	/// The on and off artwork is not loaded separately. It is taken from whatever the sound knob
	/// (on) and the music knob (off) show in the prefab, so the prefab must keep that arrangement
	/// for the toggles to look right.
	/// </summary>
	SVGImporter.SVGAsset		m_circleOn;
	SVGImporter.SVGAsset		m_circleOff;

	/// <summary>
	/// Transform of the outer Facebook label. Its first child carries a duplicate label, and both
	/// are retextured whenever the login state changes.
	/// </summary>
	Transform			m_fbButtonText;

	/// <summary>
	/// Collects each localized TextMeshPro label as it is set up during initialization.
	/// </summary>
	List<TextMeshPro>	m_TMPList;
	TextMeshPro			m_screenTitleTMP;
	TextMeshPro			m_soundLabelTMP;
	TextMeshPro			m_musicLabelTMP;
	TextMeshPro			m_notifLabelTMP;
	TextMeshPro			m_eulaLabelTMP;
	TextMeshPro			m_eulaLabelTMP2;
	TextMeshPro			m_privacyLabelTMP;
	TextMeshPro			m_privacyLabelTMP2;
	TextMeshPro			m_creditsLabelTMP;
	TextMeshPro			m_creditsLabelTMP2;
	TextMeshPro			m_fbLabelTMP;
	TextMeshPro			m_fbLabelTMP2;
	TextMeshPro			m_moreLabelTMP;
	TextMeshPro			m_moreLabelTMP2;
	TextMeshPro			m_versionTMP;
	
	/// <summary>
	/// Assigned in _InitializeScene. FAQScene checks it for null before touching the options Root.
	/// </summary>
	static OptionsScene s_instance = null;
	public static OptionsScene Instance { get { return s_instance; } }
	
	//////////////////////////// Virtual Methods ////////////////////////////

	
	// Called at the start of the scene
	protected override void _InitializeScene( params object[] param )
	{
		// set current instance
		s_instance = this;

		// Builds the whole UI synchronously. If the prefab cannot be loaded it returns early and
		// leaves m_rootObj null, so the scene never reports itself ready.
		_InitializeObjects( );
	}

	/// <summary>
	/// Reports readiness only once the prefab root exists. The black fade-out starts at that
	/// moment, so the screen is revealed after its contents are in place.
	/// </summary>
	protected override bool _HasInitializeScene()
	{
		if( UtilityLib.CheckIfOneIsNull(m_rootObj) )
			return false;
		
		// Start black fade out
		TransitionAnimationManager.StartTransition( TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT );
		return true;
	}

	// Called when this scene is pause
	protected override void _PauseScene()
	{}
	
	// Called when this scene is unpaused
	protected override void _UnpauseScene()
	{
		// The version-number handler hides Root before opening a child scene, so Root must be
		// shown again here. The fade-out only runs when the last transition was a fade-in, so a
		// return that used no fade does not replay it.
		Root.SetActive( true );

		// Start black fade out
		if( TransitionAnimationManager.PreviousAnimation == TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN )
			TransitionAnimationManager.StartTransition( TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT );
	}

	private bool _HasUIInitialized( )
	{
		if( m_rootObj == null ) return false;
		return true;
	}
	
	private void _InitializeObjects( )
	{
		// Analytics reporting is optional and is skipped when no tracker instance exists.
		if( GoogleAnalyticsV3.instance != null )
		{
			GoogleAnalyticsV3.instance.LogScreen( "Options Screen" );
		}

		m_TMPList = new List<TextMeshPro>( );

		m_rootObj = ResourceLoader.GetResource( PrefabID.OptionsRoot );
		if( m_rootObj == null ) return;
		// Parenting under the scene Root makes the prefab hide and show together with the scene,
		// which the unpause and version-number handlers rely on.
		m_rootObj.transform.parent = Root.transform;

		UILib.AutoPositionOnScreen( m_rootObj.transform );
		
		Transform bgTrans = m_rootObj.transform.FindChild( "bg" );
		// The background's world scale is set to the screen size in pixels, for example 1080 by
		// 1920 on a 1080 by 1920 display.
		UtilityLib.SetLossyScale( bgTrans, new Vector3( Screen.width, Screen.height, 1f ) );

		Transform screenTitleTrans = m_rootObj.transform.FindChild( "UPPER_CENTER/screenTitle" );
		if( screenTitleTrans != null )
		{
			m_screenTitleTMP = screenTitleTrans.GetComponent<TextMeshPro>( );
			UtilityLib.ChangeText( m_screenTitleTMP, Translator.Translate( Translator.WordType.MENU7 ) );
			m_TMPList.Add( m_screenTitleTMP );
		}

		Transform backButtonTrans = m_rootObj.transform.FindChild( "UPPER_LEFT/back button" );
		if( backButtonTrans != null )
		{
			// The on-screen back button and the device back key share _OnExitScene.
			UIButton btn = UILib.AddDefaultButton( backButtonTrans, _OnExitScene );
			btn.SetAnimation( UIButton.HoverAnimTypes.SPRITE_SWAP, null,
				ResourceLoader.GetResource(SVGAssetID.BackButtonPress), null );
		}

		Transform middleCenterTrans = m_rootObj.transform.FindChild( "MIDDLE_CENTER" );
		if( middleCenterTrans != null )
		{
			Transform versionTrans = middleCenterTrans.FindChild( "version number" );
			if( versionTrans != null )
			{
				m_versionTMP = versionTrans.GetComponent<TextMeshPro>( );
				// The label reads, for example, "v1.2 B34" for version 1.2 and build 34. Pressing
				// it opens the referral screen, and it has no hover animation.
				UtilityLib.ChangeText( m_versionTMP, "v" + GameParam.APP_VERSION.ToString( ) + " B" + GameParam.BUILD_NUM.ToString( ) );
				m_TMPList.Add( m_versionTMP );
				UIButton btn = UILib.AddDefaultButton( versionTrans, _OnVersionNumberPress );
				btn.SetAnimation( UIButton.HoverAnimTypes.NONE, null, null, null );
			}

			// The array is fixed at three slots. Any slot stays null if its knob or renderer is
			// missing from the prefab.
			m_circleRenderers = new SVGImporter.SVGRenderer[3];

			Transform soundTextTrans = middleCenterTrans.FindChild( "soundBar/text" );
			if( soundTextTrans != null )
			{
				m_soundLabelTMP = soundTextTrans.GetComponent<TextMeshPro>( );
				UtilityLib.ChangeText( m_soundLabelTMP, Translator.Translate( Translator.WordType.OPTIONS1 ) );
				m_TMPList.Add( m_soundLabelTMP );
			}
			m_sfxCircle = middleCenterTrans.FindChild( "soundBar/sliderCircle" );
			if( m_sfxCircle != null )
			{
				m_circleRenderers[0] = m_sfxCircle.GetComponent<SVGImporter.SVGRenderer>( );
				if( m_circleRenderers[0] != null )
				{
					// The sound knob's initial artwork becomes the shared on image.
					m_circleOn = m_circleRenderers[0].vectorGraphics;
				}
			}
			Transform sfxFrameTrans = middleCenterTrans.FindChild( "soundBar/sliderFrame" );
			if( sfxFrameTrans != null )
			{
				// Pressing the frame, not the knob, toggles the setting.
				UIButton btn = UILib.AddDefaultButton( sfxFrameTrans, _OnSoundButtonPress );
				btn.SetAnimation( UIButton.HoverAnimTypes.NONE, null, null, null );
			}

			Transform musicTextTrans = middleCenterTrans.FindChild( "musicBar/text" );
			if( musicTextTrans != null )
			{
				m_musicLabelTMP = musicTextTrans.GetComponent<TextMeshPro>( );
				UtilityLib.ChangeText( m_musicLabelTMP, Translator.Translate( Translator.WordType.OPTIONS2 ) );
				m_TMPList.Add( m_musicLabelTMP );
			}
			m_musCircle = middleCenterTrans.FindChild( "musicBar/sliderCircle" );
			if( m_musCircle != null )
			{
				m_circleRenderers[1] = m_musCircle.GetComponent<SVGImporter.SVGRenderer>( );
				if( m_circleRenderers[1] != null )
				{
					// The music knob's initial artwork becomes the shared off image.
					m_circleOff = m_circleRenderers[1].vectorGraphics;
				}
			}
			Transform musicFrameTrans = middleCenterTrans.FindChild( "musicBar/sliderFrame" );
			if( musicFrameTrans != null )
			{
				UIButton btn = UILib.AddDefaultButton( musicFrameTrans, _OnMusicButtonPress );
				btn.SetAnimation( UIButton.HoverAnimTypes.NONE, null, null, null );
			}

			Transform notifTextTrans = middleCenterTrans.FindChild( "notifBar/text" );
			if( notifTextTrans != null )
			{
				m_notifLabelTMP = notifTextTrans.GetComponent<TextMeshPro>( );
				UtilityLib.ChangeText( m_notifLabelTMP, Translator.Translate( Translator.WordType.EXTRA27 ) );
				m_TMPList.Add( m_notifLabelTMP );
			}	
			m_notCircle = middleCenterTrans.FindChild( "notifBar/sliderCircle" );
			if( m_notCircle != null )
			{
				m_circleRenderers[2] = m_notCircle.GetComponent<SVGImporter.SVGRenderer>( );
			}
			Transform notFrameTrans = middleCenterTrans.FindChild( "notifBar/sliderFrame" );
			if( notFrameTrans != null )
			{
				UIButton btn = UILib.AddDefaultButton( notFrameTrans, _OnNotifButtonPress );
				btn.SetAnimation( UIButton.HoverAnimTypes.NONE, null, null, null );
			}

			// Only x is changed below, so the knob keeps the y and z from the prefab.
			Vector3 sliderCirclePos = m_musCircle.localPosition;
			// Manager values override the field defaults, so the sliders reflect the saved
			// settings. Without managers the defaults show: sound off, music and notifications on.
			if( SoundManager.Instance != null )
			{
				m_toggleMUS = SoundManager.Instance.IsBGMOn;
				m_toggleSFX = SoundManager.Instance.IsSFXOn;
			}
			if( NotificationManager.Instance != null )
			{
                m_toggleNOT = NotificationManager.Instance.IsNotificationsOn;
			}

			// Snaps the knobs into place without animation, unlike the press handlers, which lerp
			// them.
			if( m_toggleMUS )
			{
				m_circleRenderers[1].vectorGraphics = m_circleOn;
				sliderCirclePos.x = 120;
			}
			else
			{
				m_circleRenderers[1].vectorGraphics = m_circleOff;
				sliderCirclePos.x = 200;
			}
			m_musCircle.localPosition = sliderCirclePos;

			// The same vector is reused for each knob after re-reading that knob's own position.
			sliderCirclePos = m_sfxCircle.localPosition;

			if( m_toggleSFX )
			{
				m_circleRenderers[0].vectorGraphics = m_circleOn;
				sliderCirclePos.x = 120;
			}
			else
			{
				m_circleRenderers[0].vectorGraphics = m_circleOff;
				sliderCirclePos.x = 200;
			}
			m_sfxCircle.localPosition = sliderCirclePos;

			sliderCirclePos = m_notCircle.localPosition;
			if( m_toggleNOT )
			{
				m_circleRenderers[2].vectorGraphics = m_circleOn;
				sliderCirclePos.x = 120;
			}
			else
			{
				m_circleRenderers[2].vectorGraphics = m_circleOff;
				sliderCirclePos.x = 200;
			}
			m_notCircle.localPosition = sliderCirclePos;

			Transform eulaBtnTrans = middleCenterTrans.FindChild( "eulaButton" );
			if( eulaBtnTrans != null )
			{
				// The EULA, privacy, more and promo buttons use the external-link variant, while
				// credits, version, Twitter and Facebook use the default button.
				UIButton btn = UILib.AddExternalLinkButton( eulaBtnTrans, _OnEULAButtonPress );
				btn.SetAnimation( UIButton.HoverAnimTypes.SPRITE_SWAP, null,
					ResourceLoader.GetResource(SVGAssetID.RedLongButtonPress), null );

				// These text children are not null-checked, so the button prefab must contain both
				// "text" and "text/text".
				Transform textTrans = eulaBtnTrans.FindChild( "text" );
				m_eulaLabelTMP = textTrans.GetComponent<TextMeshPro> ( );
				// The EULA label is fixed text and does not go through the translator.
				UtilityLib.ChangeText( m_eulaLabelTMP, "EULA" );
				m_TMPList.Add( m_eulaLabelTMP );

				Transform textTrans2 = eulaBtnTrans.FindChild( "text/text" );
				m_eulaLabelTMP2 = textTrans2.GetComponent<TextMeshPro> ( );
				UtilityLib.ChangeText( m_eulaLabelTMP2, "EULA" );
				m_TMPList.Add( m_eulaLabelTMP2 );

				// Hover-over lowers the outer label by 8.48 units (from y 5 to y -3.48) and hides
				// its mesh. Only the inner copy, which moves with its parent, then stays visible
				// in the pressed position; hover-off reverses both. textTrans and textMesh are
				// locals of this block, so each pair of delegates acts on its own button.
				MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>( );
				btn.HoverOffDeleg = delegate()
				{
					textTrans.localPosition = new Vector3( 0f, 5f, 0f );
					textMesh.enabled = true;
				};

				btn.HoverOverDeleg = delegate()
				{
					textTrans.localPosition = new Vector3( 0f, -3.48f, 0f ) ;
					textMesh.enabled = false;
				};
			}

			Transform creditBtnTrans = middleCenterTrans.FindChild( "creditsButton" );
			if( creditBtnTrans != null )
			{
				UIButton btn = UILib.AddDefaultButton( creditBtnTrans, _OnCreditsButtonPress );
				btn.SetAnimation( UIButton.HoverAnimTypes.SPRITE_SWAP, null,
					ResourceLoader.GetResource(SVGAssetID.RedLongButtonPress), null );

				// Same layout and pressed-state offset as the EULA button, with a translated
				// caption on both label copies.
				Transform textTrans = creditBtnTrans.FindChild( "text" );
				m_creditsLabelTMP = textTrans.GetComponent<TextMeshPro> ( );
				UtilityLib.ChangeText( m_creditsLabelTMP, Translator.Translate( Translator.WordType.OPTIONS19 ) );
				m_TMPList.Add( m_creditsLabelTMP );

				Transform textTrans2 = creditBtnTrans.FindChild( "text/text" );
				m_creditsLabelTMP2 = textTrans2.GetComponent<TextMeshPro> ( );
				UtilityLib.ChangeText( m_creditsLabelTMP2, Translator.Translate( Translator.WordType.OPTIONS19 ) );
				m_TMPList.Add( m_creditsLabelTMP2 );

				MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>( );
				btn.HoverOffDeleg = delegate()
				{
					textTrans.localPosition = new Vector3( 0f, 5f, 0f );
					textMesh.enabled = true;
				};
				
				btn.HoverOverDeleg = delegate()
				{
					textTrans.localPosition = new Vector3( 0f, -3.48f, 0f ) ;
					textMesh.enabled = false;
				};
			}
			
			Transform privacyBtnTrans = middleCenterTrans.FindChild( "privacyButton" );
			if( privacyBtnTrans != null )
			{
				UIButton btn = UILib.AddExternalLinkButton( privacyBtnTrans, _OnPrivacyButtonPress );
				btn.SetAnimation( UIButton.HoverAnimTypes.SPRITE_SWAP, null,
					ResourceLoader.GetResource(SVGAssetID.RedLongButtonPress), null );
	
				// Same layout and pressed-state offset as the EULA button, with a translated
				// caption.
				Transform textTrans = privacyBtnTrans.FindChild( "text" );
				m_privacyLabelTMP = textTrans.GetComponent<TextMeshPro> ( );
				UtilityLib.ChangeText( m_privacyLabelTMP, Translator.Translate( Translator.WordType.OPTIONS3 ) );
				m_TMPList.Add( m_privacyLabelTMP );

				Transform textTrans2 = privacyBtnTrans.FindChild( "text/text" );
				m_privacyLabelTMP2 = textTrans2.GetComponent<TextMeshPro> ( );
				UtilityLib.ChangeText( m_privacyLabelTMP2, Translator.Translate( Translator.WordType.OPTIONS3 ) );
				m_TMPList.Add( m_privacyLabelTMP2 );

				MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>( );
				btn.HoverOffDeleg = delegate()
				{
					textTrans.localPosition = new Vector3( 0f, 5f, 0f );
					textMesh.enabled = true;
				};

				btn.HoverOverDeleg = delegate()
				{
					textTrans.localPosition = new Vector3( 0f, -3.48f, 0f ) ;
					textMesh.enabled = false;
				};
			}
						
			Transform csPromoTrans = middleCenterTrans.FindChild( "promo_crossswords" );
			if( csPromoTrans != null )
			{
				// This banner gets a link button with no pressed sprite and no hover handling.
				UILib.AddExternalLinkButton( csPromoTrans, _OnCSButtonPress );
			}

			Transform moreBtnTrans = middleCenterTrans.FindChild( "moreButton" );
			if( moreBtnTrans != null )
			{
				UIButton btn = UILib.AddExternalLinkButton( moreBtnTrans, _OnMoreButtonPress );
				btn.SetAnimation( UIButton.HoverAnimTypes.SPRITE_SWAP, null,
					ResourceLoader.GetResource(SVGAssetID.BlueLongButtonPress), null );

				Transform textTrans = moreBtnTrans.FindChild( "text" );
				m_moreLabelTMP = textTrans.GetComponent<TextMeshPro> ( );
				UtilityLib.ChangeText( m_moreLabelTMP, Translator.Translate( Translator.WordType.OPTIONS4 ) );
				m_TMPList.Add( m_moreLabelTMP );

				Transform textTrans2 = moreBtnTrans.FindChild( "text/text" );
				m_moreLabelTMP2 = textTrans2.GetComponent<TextMeshPro> ( );
				UtilityLib.ChangeText( m_moreLabelTMP2, Translator.Translate( Translator.WordType.OPTIONS4 ) );
				m_TMPList.Add( m_moreLabelTMP2 );

				// The icon drops by the same 8.48 units as the text (from y 11.96 to y 3.48), so
				// both read as pressed together. The text keeps its x of 21.83 in both states.
				Transform iconTrans = moreBtnTrans.FindChild( "icon" );

				MeshRenderer textMesh = textTrans.GetComponent<MeshRenderer>( );
				btn.HoverOffDeleg = delegate()
				{
					textTrans.localPosition = new Vector3( 21.83f, 5f, 0f );
					textMesh.enabled = true;
					iconTrans.localPosition = new Vector3( -106.9f, 11.96f, 0f );
				};
				
				btn.HoverOverDeleg = delegate()
				{
					textTrans.localPosition = new Vector3( 21.83f, -3.48f, 0f ) ;
					textMesh.enabled = false;
					iconTrans.localPosition = new Vector3( -106.9f, 3.48f, 0f );
				};
			}
			
			// Looked up from the root by full path rather than through middleCenterTrans, although
			// it sits under the same group.
			Transform supportTrans = m_rootObj.transform.FindChild( "MIDDLE_CENTER/twitter button" );
			if( supportTrans != null )
			{
				UIButton btn = UILib.AddDefaultButton( supportTrans, _OnTwitterButtonPress );
				btn.SetAnimation( UIButton.HoverAnimTypes.SPRITE_SWAP, null,
					ResourceLoader.GetResource(SVGAssetID.TwitterButtonPress), null );
	
				// The label is taken as the first child without a name lookup, so child order in
				// the prefab matters.
				TextMeshPro tmp = supportTrans.GetChild( 0 ).GetComponent<TextMeshPro>( );
				UtilityLib.ChangeText( tmp, Translator.Translate( Translator.WordType.EXTRA28 ) );
			}
			
			Transform fbTrans = m_rootObj.transform.FindChild( "MIDDLE_CENTER/fb button" );
			if( fbTrans != null )
			{
				UIButton btn = UILib.AddDefaultButton( fbTrans, _OnFBbuttonPress );
				btn.SetAnimation( UIButton.HoverAnimTypes.SPRITE_SWAP, null,
					ResourceLoader.GetResource(SVGAssetID.FBLongButtonPress), null );
				
				// Kept in a field because _FBCallback retextures it after an asynchronous login or
				// logout.
				m_fbButtonText = fbTrans.FindChild( "text" );
				if( m_fbButtonText != null )
				{
					m_fbLabelTMP = m_fbButtonText.GetComponent<TextMeshPro> ( );
					UtilityLib.ChangeText( m_fbLabelTMP, Translator.Translate( Translator.WordType.ETC8 ) );
					m_TMPList.Add( m_fbLabelTMP );
				}

				Transform textTrans2 = fbTrans.FindChild( "text/text" );
				if( textTrans2 != null )
				{
					m_fbLabelTMP2 = textTrans2.GetComponent<TextMeshPro> ( );
					UtilityLib.ChangeText( m_fbLabelTMP2, Translator.Translate( Translator.WordType.ETC8 ) );
					m_TMPList.Add( m_fbLabelTMP2 );
				}

				// DO FB LOGIN CHECK
				if( FacebookManager.Instance != null )
				{
					// When a user is already logged in and the SDK is initialized, the label
					// switches to the logged-in text immediately instead of waiting for a
					// callback.
					if( FB.IsLoggedIn && FB.IsInitialized )
					{
						UtilityLib.ChangeText( m_fbLabelTMP, Translator.Translate( Translator.WordType.EXTRA28 ) );
						UtilityLib.ChangeText( m_fbLabelTMP2, Translator.Translate( Translator.WordType.EXTRA28 ) );
					}

					// Registers the result handler that runs after the press handler starts a
					// login or logout.
					FacebookManager.Instance.SetFBDelegate( _FBCallback );
				}

				// Not null-checked: m_fbButtonText must exist for the hover delegates. These shift
				// the label by 8.48 units (from y 7.6 to y -0.88), like the other long buttons.
				MeshRenderer textMesh = m_fbButtonText.GetComponent<MeshRenderer>( );
				btn.HoverOffDeleg = delegate()
				{
					m_fbButtonText.localPosition = new Vector3( 27.3f, 7.6f, 0f );
					textMesh.enabled = true;
				};

				btn.HoverOverDeleg = delegate()
				{
					m_fbButtonText.localPosition = new Vector3( 27.3f, -0.88f, 0f ) ;
					textMesh.enabled = false;
				};
			}
		}
	}
		
	
	/// <summary>
	/// Fades to black, then in the fade callback hides this scene's Root and opens the referral
	/// scene as a child. _UnpauseScene shows Root again on return.
	/// </summary>
	private void _OnVersionNumberPress( )
	{
		TransitionAnimationManager.StartTransition( TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN,
			delegate( )
			{
				Root.SetActive( false );
				if( SceneManager.Instance != null )
				{
					SceneManager.Instance.SetCurrentSceneChild<ReferralScene>( );
				}
			}
		);
	}
	
		
	/// <summary>
	/// Opens the EULA page in the system browser through Unity's URL handler.
	/// </summary>
	private void _OnEULAButtonPress( )
	{
		Application.OpenURL( "http://lanbetorlabs.example/legal/eula.php" );
	}
	
	/// <summary>
	/// Opens the privacy policy page in the system browser.
	/// </summary>
	private void _OnPrivacyButtonPress( )
	{
		Application.OpenURL( "http://lanbetorlabs.example/legal/mobile_privacy_policy.php" );
	}
	
	private void _OnFAQButtonPress( )
	{
		if( SceneManager.Instance != null )
		{
			SceneManager.Instance.SetCurrentSceneChild<FAQScene>( );
		}
	}
	
	private void _OnRedeemButtonPress( )
	{
		if( SceneManager.Instance != null )
		{

			string idStr = SystemInfo.deviceUniqueIdentifier;
			if( idStr.Length > 16 )
			{
				int halfStrLength = idStr.Length/2;
				 idStr = idStr.Substring(0, halfStrLength) + "\n" + idStr.Substring(halfStrLength);
			}

			SceneManager.Instance.SetCurrentSceneChild<GenericScene>(
				GenericScene.SetupType.REDEEM_CODE,
				"Redeem Code",
				idStr + "\n\n" + "EnterCode:"
			);
		}
	}
	
	/// <summary>
	/// Opens a store listing through the market URL scheme, which is handled by the Android store
	/// app.
	/// </summary>
	private void _OnCSButtonPress( )
	{
		Application.OpenURL( "market://details?id=com.lanbetorlabs.CrossSwords/" );
	}

	/// <summary>
	/// Opens credits as a child scene without a fade and without hiding this scene's Root.
	/// </summary>
	private void _OnCreditsButtonPress( )
	{
		if( SceneManager.Instance != null )
		{
			SceneManager.Instance.SetCurrentSceneChild<CreditsScene>( );
		}
	}
	
	/// <summary>
	/// Opens the developer's listing on the Google Play web store.
	/// </summary>
	private void _OnMoreButtonPress( )
	{
		Application.OpenURL( "https://play.google.com/store/apps/developer?id=Lanbetor+Labs" );
	}
	
	
	/// <summary>
	/// Flips the local flag first, then drives both the knob and the manager from it, so the
	/// visible and stored state stay in step. The knob lerps to x 120 (on) or 200 (off) over 0.1.
	/// The confirm sound is requested only when sound is being switched on.
	/// </summary>
	private void _OnSoundButtonPress( )
	{
		m_toggleSFX = !m_toggleSFX;

		if( m_sfxCircle != null )
		{
			Vector3 sliderCirclePos = m_sfxCircle.localPosition;

			if( m_toggleSFX )
			{
				sliderCirclePos.x = 120;
				m_circleRenderers[0].vectorGraphics = m_circleOn;
				if( SoundManager.Instance != null )
					SoundManager.Instance.PlaySFX( SoundManager.SfxID.Confirm );
			}
			else
			{
				sliderCirclePos.x = 200;
				m_circleRenderers[0].vectorGraphics = m_circleOff;
			}
			AnimationLib.LerpLocalPosGameObject( m_sfxCircle.gameObject, sliderCirclePos, 0.1f );
		}

		if( SoundManager.Instance != null )
		{
			SoundManager.Instance.ToggleSFX( m_toggleSFX );
		}
	}
	
	/// <summary>
	/// Same pattern as the sound toggle, applied to music and with no confirmation sound. ToggleBGM
	/// receives the new state.
	/// </summary>
	private void _OnMusicButtonPress( )
	{
		m_toggleMUS = !m_toggleMUS;

		if( m_musCircle != null )
		{
			Vector3 sliderCirclePos = m_musCircle.localPosition;
		
			if( m_toggleMUS )
			{
				sliderCirclePos.x = 120;
				m_circleRenderers[1].vectorGraphics = m_circleOn;
			}
			else
			{
				sliderCirclePos.x = 200;
				m_circleRenderers[1].vectorGraphics = m_circleOff;
			}
		
			AnimationLib.LerpLocalPosGameObject( m_musCircle.gameObject, sliderCirclePos, 0.1f );
		}

		if( SoundManager.Instance != null )
		{
			SoundManager.Instance.ToggleBGM( m_toggleMUS );
		}
	}

	/// <summary>
	/// Flips and animates like the other toggles, then stores the setting in the notification
	/// manager. Turning it off cancels pending notifications; turning it on schedules one whose
	/// delay comes from the coffee volumes.
	/// </summary>
	private void _OnNotifButtonPress( )
	{
		m_toggleNOT = !m_toggleNOT;
		
		if( m_notCircle != null )
		{
			Vector3 sliderCirclePos = m_notCircle.localPosition;
		
			if( m_toggleNOT )
			{
				sliderCirclePos.x = 120;
				m_circleRenderers[2].vectorGraphics = m_circleOn;
			}
			else
			{
				sliderCirclePos.x = 200;
				m_circleRenderers[2].vectorGraphics = m_circleOff;
			}
		
			AnimationLib.LerpLocalPosGameObject( m_notCircle.gameObject, sliderCirclePos, 0.1f );
		}

		if( NotificationManager.Instance != null )
		{
			NotificationManager.Instance.IsNotificationsOn = m_toggleNOT;
			
			if( !m_toggleNOT )
			{
				NotificationManager.Instance.CancelNotification( );
			}
			else if( NotificationManager.Instance.IsNotificationsOn )
			{
				// Calculate coffee times

				float coffTime1 = (float)DataManager.Instance.GetCoffeeVolume( 0 ) * 0.1f * 60f;
				// Each time is the stored coffee volume times 0.1 times 60, so a volume of 50
				// gives 50 × 0.1 × 60 = 300. The value is truncated to an int when passed to
				// ShowNotification.
				float coffTime2 = (float)DataManager.Instance.GetCoffeeVolume( 1 ) * 0.1f * 60f;
				
				Debug.Log( "First Coffee" );
				Debug.Log( coffTime1 );
				
				// With the upgraded cafe both times count, and the smaller positive one is
				// scheduled. For example, 300 and 120 give 120, and 0 and 120 also give 120
				// because a non-positive side falls back to the other. Without the upgrade only
				// the first time is used.
				if( (bool)DataManager.Instance.Get( DataManager.DataID.HasUpgradedCafe ) )
				{
					Debug.Log( "Second Coffee" );
					Debug.Log( coffTime2 );
					
					if( coffTime2 < coffTime1 )
					{
						if( coffTime2 > 0 )
						{
							NotificationManager.Instance.ShowNotification( Translator.NOTIF_TITLES[ (int)Translator.NOTIF_INDEX.READY_TO_ADD ],
								Translator.NOTIF_TITLES[ (int)Translator.NOTIF_INDEX.READY_TO_ADD ],
								Translator.NOTIF_TEXTS[ (int)Translator.NOTIF_INDEX.READY_TO_ADD ], "icon", (int)coffTime2 );
						}
						else
						{
							NotificationManager.Instance.ShowNotification( Translator.NOTIF_TITLES[ (int)Translator.NOTIF_INDEX.READY_TO_ADD ],
								Translator.NOTIF_TITLES[ (int)Translator.NOTIF_INDEX.READY_TO_ADD ],
								Translator.NOTIF_TEXTS[ (int)Translator.NOTIF_INDEX.READY_TO_ADD ], "icon", (int)coffTime1 );
						}
					}
					else
					{
						if( coffTime1 > 0 )
						{
							NotificationManager.Instance.ShowNotification( Translator.NOTIF_TITLES[ (int)Translator.NOTIF_INDEX.READY_TO_ADD ],
								Translator.NOTIF_TITLES[ (int)Translator.NOTIF_INDEX.READY_TO_ADD ],
								Translator.NOTIF_TEXTS[ (int)Translator.NOTIF_INDEX.READY_TO_ADD ], "icon", (int)coffTime1 );
						}
						else
						{
							NotificationManager.Instance.ShowNotification( Translator.NOTIF_TITLES[ (int)Translator.NOTIF_INDEX.READY_TO_ADD ],
								Translator.NOTIF_TITLES[ (int)Translator.NOTIF_INDEX.READY_TO_ADD ],
								Translator.NOTIF_TEXTS[ (int)Translator.NOTIF_INDEX.READY_TO_ADD ], "icon", (int)coffTime2 );
						}
					}
				}
				else
				{
					NotificationManager.Instance.ShowNotification( Translator.NOTIF_TITLES[ (int)Translator.NOTIF_INDEX.READY_TO_ADD ],
						Translator.NOTIF_TITLES[ (int)Translator.NOTIF_INDEX.READY_TO_ADD ],
						Translator.NOTIF_TEXTS[ (int)Translator.NOTIF_INDEX.READY_TO_ADD ], "icon", (int)coffTime1 );
				}
			}
		}
	}

	/// <summary>
	/// The device back key leaves the options screen exactly as the on-screen back button does.
	/// </summary>
	public override void OnDeviceBackButtonPress()
	{
		_OnExitScene( );
	}

	/// <summary>
	/// Input is switched off before the fade starts, so no other button can fire during the
	/// transition. The scene exits inside the fade callback, while the cancel sound plays right
	/// away. Input comes back on through _FBCallback or FAQScene's unpause.
	/// </summary>
	private void _OnExitScene( )
	{
		UIManager.IsActive = false;
		
		TransitionAnimationManager.StartTransition( TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN,
			delegate()
			{
				if( SceneManager.Instance != null )
					SceneManager.Instance.ExitCurrentScene( );
			}
		);
		
		if( SoundManager.Instance != null )
			SoundManager.Instance.PlaySFX( SoundManager.SfxID.Cancel );
	}

	private void _OnSaveButtonPress( )
	{
		if( SceneManager.Instance != null )
		{
			SceneManager.Instance.SetCurrentSceneChild<SaveDataScene>( );
		}
	}

	private void _OnTwitterButtonPress( )
	{
		if( TwitterManager.Instance != null )
		{
			TwitterManager.Instance.LoadTwitterUserInfo(
				"0123456789",
				"0123456789",
				"0123456789",
				"0123456789"
			);
		}
		if( DatabaseManager.Instance != null )
		{
			DataManager.Instance.Save( DataManager.DataID.TwitUserID, "0123456789" );
			DataManager.Instance.Save( DataManager.DataID.TwitScreenName, "0123456789" );
			DataManager.Instance.Save( DataManager.DataID.TwitToken, "0123456789" );
			DataManager.Instance.Save( DataManager.DataID.TwitTokenSecret, "0123456789" );
		}
	}
	
	/// <summary>
	/// If the SDK is initialized and no user is logged in, a login with the listed permissions is
	/// requested. Every other case, including an uninitialized SDK, calls logout. A loading screen
	/// is shown either way, and _FBCallback reports the outcome.
	/// </summary>
	private void _OnFBbuttonPress( )
	{
		if( FacebookManager.Instance != null )
		{
			if( !FB.IsLoggedIn && FB.IsInitialized )
			{
				FacebookManager.Instance.CallFBLogin( "publish_actions, user_friends, email, public_profile" );
			}
			else
			{
				// CALL LOGOUT FB
				FacebookManager.Instance.CallFBLogout( );
			}

			TransitionAnimationManager.CreateLoadingScreen( null, false, "Loading" );
		}
	}

	/// <summary>
	/// Re-enables UI input first. On any non-success state the incoming message is replaced by a
	/// localized generic error shown in a dialog child scene. On success, the outer label and its
	/// first child are retextured for the new login state and a success dialog opens.
	/// </summary>
	private void _FBCallback( FBCallbackType type, FBCallbackState state, string message )
	{
		UIManager.IsActive = true;

		if( state != FBCallbackState.SUCCESS )
		{
			message = Translator.Translate ( Translator.WordType.EXTRA13 );
	
			if( SceneManager.Instance != null )
			{
				SceneManager.Instance.SetCurrentSceneChild<GenericScene>( GenericScene.SetupType.GENERIC_ONE,
					Translator.Translate ( Translator.WordType.ERROR ), message );
			}

			Debug.Log( message );
		}
		else
		{
			switch( type )
			{
				case FBCallbackType.LOGIN:
					// Both the outer label and its child at index 0 are updated, so the pressed
					// and normal copies of the caption stay in sync.
					UtilityLib.ChangeText( m_fbButtonText,  Translator.Translate( Translator.WordType.EXTRA28 ) );
					UtilityLib.ChangeText( m_fbButtonText.GetChild( 0 ),  Translator.Translate( Translator.WordType.EXTRA28 ) );

					if( SceneManager.Instance != null )
					{
						SceneManager.Instance.SetCurrentSceneChild<GenericScene>( 
							GenericScene.SetupType.GENERIC_ONE,
							Translator.Translate ( Translator.WordType.SUCCESS ),
							Translator.Translate( Translator.WordType.EXTRA30 ) );
					}
				break;
				case FBCallbackType.LOGOUT:
					UtilityLib.ChangeText( m_fbButtonText,  Translator.Translate ( Translator.WordType.ETC8 ) );
					UtilityLib.ChangeText( m_fbButtonText.GetChild( 0 ),  Translator.Translate ( Translator.WordType.ETC8 ) );

					if( SceneManager.Instance != null )
					{
						SceneManager.Instance.SetCurrentSceneChild<GenericScene>( 
							GenericScene.SetupType.GENERIC_ONE,
							Translator.Translate ( Translator.WordType.SUCCESS ),
							Translator.Translate( Translator.WordType.EXTRA31 ) );
					}
				break;
			}
		}
	}

	//////////////////////////////////////// FAQ SCENE ////////////////////////////////////////
	
	public class FAQScene : Scene
	{
		/// <summary>
		/// Root of the loaded help prefab. _HasInitializeScene reports ready only once it is set.
		/// </summary>
		GameObject 			m_rootObj;

		/// <summary>
		/// The menu view (base) and the paged view (nonbase) are shown one at a time. _UpdateScene
		/// checks whether the paged view is active to decide whether to read swipes.
		/// </summary>
		GameObject			m_baseObj;
		GameObject			m_nonBaseObj;
		/// <summary>
		/// Index 0 holds the topic list with seven buttons; index 1 holds the page children and the
		/// shared page sprite.
		/// </summary>
		GameObject[]		m_tutObjs;

		/// <summary>
		/// Sprite renderer on the first child of the page holder. Its image is reloaded from
		/// Resources on every page change.
		/// </summary>
		SpriteRenderer		m_tutSprite;
		TextMesh			m_pageText;

		/// <summary>
		/// Arrow objects whose active state hides Next on the last page and Prev on the first.
		/// </summary>
		GameObject			m_leftButton;
		GameObject			m_rightButton;

		/// <summary>
		/// Parent of the arrows and page number; it is hidden while the topic list is shown.
		/// </summary>
		GameObject			m_arrowRoot;

		/// <summary>
		/// Page count of the current topic and its first page index. Pages run from m_startIndex to
		/// m_startIndex + MAX_PAGES - 1; for example, start 15 with 5 pages gives 15 to 19.
		/// _OnHowToPlayPress sets both for each topic.
		/// </summary>
		int MAX_PAGES			= 8;
		int m_startIndex		= 0;

		/// <summary>
		/// Absolute page index, used as both the child name and the sprite name. Indices 20 to 25
		/// take an "a" prefix (page 21 is child "a21"); all other indices use the bare number.
		/// </summary>
		int m_currPageIndex		= 0;
		/// <summary>
		/// The topic that is showing. HOME means the topic list, and this value decides what the
		/// back key does.
		/// </summary>
		Contents m_currDisplay 	= Contents.NONE;

		/// <summary>
		/// Screen x where the current touch began. A value of 0 doubles as "no swipe in progress",
		/// so a touch starting exactly at x 0 is ignored, and each swipe is consumed after it fires
		/// once.
		/// </summary>
		float 				m_startSwipePos = 0;

		/// <summary>
		/// Topics in list order. Topic button j opens value j + 1, so HOME is reached only from the
		/// how-to-play button, and NONE is the initial state.
		/// </summary>
		enum Contents
		{
			HOME,
			SENPAI_VISIT,
			SENPAI_NOTICE,
			BUYING_ITEMS,
			EARNING_COINS,
			TAKING_PICTURES,
			SAVE_DATA,
			BDAY_CG,
			
			NONE,
		}

		/////////////////////////// Virtual Methods ///////////////////////////

		// Called at the start of the scene
		protected override void _InitializeScene( params object[] param )
		{
			// If the prefab fails to load nothing is set up, and the scene never reports itself
			// initialized.
			m_rootObj = ResourceLoader.GetResource( PrefabID.OptionsFaqRoot );
			if( m_rootObj == null ) return;

			// Localizes the paged view's title and the menu captions by path; ChangeText receives
			// the transforms found by name.
			UtilityLib.ChangeText( m_rootObj.transform.FindChild( "MIDDLE_CENTER/nonbase/UPPER_CENTER/text" ),
				Translator.Translate( Translator.WordType.OPTIONS12 ) );

			UtilityLib.ChangeText( m_rootObj.transform.FindChild( "MIDDLE_CENTER/base/UPPER_CENTER/text" ),
				Translator.Translate( Translator.WordType.OPTIONS5 ) );
			UtilityLib.ChangeText( m_rootObj.transform.FindChild( "MIDDLE_CENTER/base/text1" ),
				 Translator.Translate( Translator.WordType.OPTIONS16 ) );
			UtilityLib.ChangeText( m_rootObj.transform.FindChild( "MIDDLE_CENTER/base/text2" ),
				 Translator.Translate( Translator.WordType.OPTIONS14 ) );
			UtilityLib.ChangeText( m_rootObj.transform.FindChild( "MIDDLE_CENTER/base/text3" ),
				 Translator.Translate( Translator.WordType.OPTIONS15 ) );

			UtilityLib.ChangeText( m_rootObj.transform.FindChild( "MIDDLE_CENTER/base/how to play button/text" ),
				Translator.Translate( Translator.WordType.OPTIONS12 ) );
			UtilityLib.ChangeText( m_rootObj.transform.FindChild( "MIDDLE_CENTER/base/tutorial button/text" ),
				Translator.Translate( Translator.WordType.OPTIONS13 ) );

			UtilityLib.ChangeText( m_rootObj.transform.FindChild( "MIDDLE_CENTER/base/tutorial2 button/text" ),
				Translator.Translate( Translator.WordType.INTERACTION16 ) );

			// The seven topic buttons under child "0" get their captions here. Their handlers are
			// attached in the loop below.
			UtilityLib.ChangeText( m_rootObj.transform.FindChild( "MIDDLE_CENTER/0/0/text" ),
				 Translator.Translate( Translator.WordType.FAQ2 ) );
			UtilityLib.ChangeText( m_rootObj.transform.FindChild( "MIDDLE_CENTER/0/1/text" ),
				 Translator.Translate( Translator.WordType.FAQ3 ) );
			UtilityLib.ChangeText( m_rootObj.transform.FindChild( "MIDDLE_CENTER/0/2/text" ),
				 Translator.Translate( Translator.WordType.FAQ4 ) );
			UtilityLib.ChangeText( m_rootObj.transform.FindChild( "MIDDLE_CENTER/0/3/text" ),
				 Translator.Translate( Translator.WordType.FAQ5 ) );
			UtilityLib.ChangeText( m_rootObj.transform.FindChild( "MIDDLE_CENTER/0/4/text" ),
				 Translator.Translate( Translator.WordType.FAQ6 ) );
			UtilityLib.ChangeText( m_rootObj.transform.FindChild( "MIDDLE_CENTER/0/5/text" ),
				 Translator.Translate( Translator.WordType.FAQ7 ) );
			UtilityLib.ChangeText( m_rootObj.transform.FindChild( "MIDDLE_CENTER/0/6/text" ),
				 Translator.Translate( Translator.WordType.FAQ8 ) );
			
			// Two slots, matching children "0" and "1" of MIDDLE_CENTER.
			m_tutObjs = new GameObject[2];
			
			UILib.AutoPositionOnScreen( m_rootObj );
			
			Transform bgTrans = m_rootObj.transform.FindChild( "bg" );
			Transform middleCenterTrans = m_rootObj.transform.FindChild( "MIDDLE_CENTER" );
			// The prefab must contain MIDDLE_CENTER, since it is used here without a check.
			Transform normalObj =  middleCenterTrans.FindChild( "base" );
			Transform nonNormalObj = middleCenterTrans.FindChild( "nonbase" );

			Transform backButtonTrans = m_rootObj.transform.FindChild( "UPPER_LEFT/back button" );
			
			UtilityLib.SetLossyScale( bgTrans, new Vector3( Screen.width, Screen.height, 1f ) );
			if( backButtonTrans != null )
			{
				// The on-screen back button runs the same logic as the device back key, so it
				// first steps back within the help views before leaving.
				UIButton btn = UILib.AddDefaultButton( backButtonTrans, OnDeviceBackButtonPress );
				btn.SetAnimation( UIButton.HoverAnimTypes.SPRITE_SWAP, null,
					ResourceLoader.GetResource(SVGAssetID.BackButtonPress), null );
			}
			
			if( middleCenterTrans != null )
			{
				for( int i = 0; i < 2; ++i )
				{
					Transform tutRootTrans = middleCenterTrans.FindChild( i.ToString( ) );
					if( tutRootTrans != null )
					{
						m_tutObjs[i] = tutRootTrans.gameObject;

						if( i == 0 )
						{
							for( int j = 0; j < 7; ++j )
							{
								Transform btnTrans = tutRootTrans.FindChild( j.ToString( ) );
								if( btnTrans != null )
								{
									// Copies j into a per-iteration local. C# shares one for-loop
									// variable across iterations, so capturing j directly would
									// make every button see its final value of 7. Button j opens
									// topic (Contents)(j + 1): button 0 opens SENPAI_VISIT and
									// button 6 opens BDAY_CG.
									int innerI = j;
									UIButton btn = UILib.AddDefaultButton( btnTrans, delegate
										{	_OnHowToPlayPress( (Contents)( innerI + 1 ) ); }
									);
									
									btn.SetAnimation( UIButton.HoverAnimTypes.SPRITE_SWAP, null,
										ResourceLoader.GetResource(SVGAssetID.MenuLongButtonPress), null );
								}
							}
						}
						else if( i == 1 )
						{
							// Get sprite
							m_tutSprite = m_tutObjs[i].transform.GetChild( 0 ).GetComponent<SpriteRenderer>( );

							// Localizes each page by child name; any missing child is skipped.
							// Pages 1 to 8 belong to the first topic, 9 and 10 to the next, then
							// 11–12, 13–14, 15–19, 20–23 and 26–28. These ranges match the start
							// and count set in _OnHowToPlayPress.
							Transform t1 = m_tutObjs[i].transform.FindChild( "1" );
							
							if( t1 != null )
							{
								UtilityLib.ChangeText( t1.FindChild( "title" ),
									 Translator.Translate( Translator.WordType.FAQ2 ) );
								UtilityLib.ChangeText( t1.FindChild( "text1" ),
									 Translator.Translate( Translator.WordType.FAQ2_1 ) );
								UtilityLib.ChangeText( t1.FindChild( "text2" ),
									 Translator.Translate( Translator.WordType.FAQ2_2 ) );
								UtilityLib.ChangeText( t1.FindChild( "text3" ),
									 Translator.Translate( Translator.WordType.FAQ2_3 ) );
								UtilityLib.ChangeText( t1.FindChild( "text4" ),
									 Translator.Translate( Translator.WordType.FAQ2_4 ) );
							}
							Transform t2 = m_tutObjs[i].transform.FindChild( "2" );
							if( t2 != null )
							{
								UtilityLib.ChangeText( t2.FindChild( "title" ),
									 Translator.Translate( Translator.WordType.FAQ2 ) );
								UtilityLib.ChangeText( t2.FindChild( "text1" ),
									 Translator.Translate( Translator.WordType.FAQ2_5 ) );
								UtilityLib.ChangeText( t2.FindChild( "text2" ),
									 Translator.Translate( Translator.WordType.FAQ2_6 ) );
								UtilityLib.ChangeText( t2.FindChild( "text3" ),
									 Translator.Translate( Translator.WordType.FAQ2_7 ) );
							}
							Transform t3 = m_tutObjs[i].transform.FindChild( "3" );
							if( t3 != null )
							{
								UtilityLib.ChangeText( t3.FindChild( "title" ),
									 Translator.Translate( Translator.WordType.FAQ2 ) );
								UtilityLib.ChangeText( t3.FindChild( "text1" ),
									 Translator.Translate( Translator.WordType.FAQ2_5 ) );
								UtilityLib.ChangeText( t3.FindChild( "text2" ),
									 Translator.Translate( Translator.WordType.FAQ2_8 ) );
								UtilityLib.ChangeText( t3.FindChild( "text3" ),
									 Translator.Translate( Translator.WordType.FAQ2_9 ) );
							}
							Transform t4 = m_tutObjs[i].transform.FindChild( "4" );
							if( t4 != null )
							{
								UtilityLib.ChangeText( t4.FindChild( "title" ),
									 Translator.Translate( Translator.WordType.FAQ2 ) );
								UtilityLib.ChangeText( t4.FindChild( "text1" ),
									 Translator.Translate( Translator.WordType.FAQ2_5 ) );
								UtilityLib.ChangeText( t4.FindChild( "text2" ),
									 Translator.Translate( Translator.WordType.FAQ2_10 ) );
								UtilityLib.ChangeText( t4.FindChild( "text3" ),
									 Translator.Translate( Translator.WordType.FAQ2_11 ) );
							}
							Transform t5 = m_tutObjs[i].transform.FindChild( "5" );
							if( t5 != null )
							{
								UtilityLib.ChangeText( t5.FindChild( "title" ),
									 Translator.Translate( Translator.WordType.FAQ2 ) );
								UtilityLib.ChangeText( t5.FindChild( "text1" ),
									 Translator.Translate( Translator.WordType.FAQ2_12 ) );
								UtilityLib.ChangeText( t5.FindChild( "text2" ),
									 Translator.Translate( Translator.WordType.FAQ2_13 ) );
								UtilityLib.ChangeText( t5.FindChild( "text3" ),
									 Translator.Translate( Translator.WordType.FAQ2_14 ) );
							}
							Transform t6 = m_tutObjs[i].transform.FindChild( "6" );
							if( t6 != null )
							{
								UtilityLib.ChangeText( t6.FindChild( "title" ),
									 Translator.Translate( Translator.WordType.FAQ2 ) );
								UtilityLib.ChangeText( t6.FindChild( "text1" ),
									 Translator.Translate( Translator.WordType.FAQ2_12 ) );
								UtilityLib.ChangeText( t6.FindChild( "text2" ),
									 Translator.Translate( Translator.WordType.FAQ2_15 ) );
								UtilityLib.ChangeText( t6.FindChild( "text3" ),
									 Translator.Translate( Translator.WordType.FAQ2_16 ) );
							}
							Transform t7 = m_tutObjs[i].transform.FindChild( "7" );
							if( t7 != null )
							{
								UtilityLib.ChangeText( t7.FindChild( "title" ),
									 Translator.Translate( Translator.WordType.FAQ2 ) );
								UtilityLib.ChangeText( t7.FindChild( "text1" ),
									 Translator.Translate( Translator.WordType.FAQ2_17 ) );
								UtilityLib.ChangeText( t7.FindChild( "text2" ),
									 Translator.Translate( Translator.WordType.FAQ2_18 ) );
								UtilityLib.ChangeText( t7.FindChild( "text3" ),
									 Translator.Translate( Translator.WordType.FAQ2_19 ) );
							}
							Transform t8 = m_tutObjs[i].transform.FindChild( "8" );
							if( t8 != null )
							{
								UtilityLib.ChangeText( t8.FindChild( "title" ),
									 Translator.Translate( Translator.WordType.FAQ2 ) );
								UtilityLib.ChangeText( t8.FindChild( "text1" ),
									 Translator.Translate( Translator.WordType.FAQ2_20 ) );
								UtilityLib.ChangeText( t8.FindChild( "text2" ),
									 Translator.Translate( Translator.WordType.FAQ2_21 ) );
							}
							Transform t9 = m_tutObjs[i].transform.FindChild( "9" );
							if( t9 != null )
							{
								UtilityLib.ChangeText( t9.FindChild( "title" ),
									 Translator.Translate( Translator.WordType.FAQ3 ) );
								UtilityLib.ChangeText( t9.FindChild( "text1" ),
									 Translator.Translate( Translator.WordType.FAQ3_1 ) );
								UtilityLib.ChangeText( t9.FindChild( "text2" ),
									 Translator.Translate( Translator.WordType.SENPAILIST7 ) );
								UtilityLib.ChangeText( t9.FindChild( "text3" ),
									 Translator.Translate( Translator.WordType.SENPAILIST1 ) );
								UtilityLib.ChangeText( t9.FindChild( "text4" ),
									 Translator.Translate( Translator.WordType.FAQ3_2 ) );
							}
							Transform t10 = m_tutObjs[i].transform.FindChild( "10" );
							if( t10 != null )
							{
								UtilityLib.ChangeText( t10.FindChild( "title" ),
									 Translator.Translate( Translator.WordType.FAQ3 ) );
								UtilityLib.ChangeText( t10.FindChild( "text1" ),
									 Translator.Translate( Translator.WordType.FAQ3_3 ) );
							}
							Transform t11 = m_tutObjs[i].transform.FindChild( "11" );
							if( t11 != null )
							{
								UtilityLib.ChangeText( t11.FindChild( "title" ),
									 Translator.Translate( Translator.WordType.FAQ4 ) );
								UtilityLib.ChangeText( t11.FindChild( "text1" ),
									 Translator.Translate( Translator.WordType.FAQ4_1 ) );
							}
							Transform t12 = m_tutObjs[i].transform.FindChild( "12" );
							if( t12 != null )
							{
								UtilityLib.ChangeText( t12.FindChild( "title" ),
									 Translator.Translate( Translator.WordType.FAQ4 ) );
								UtilityLib.ChangeText( t12.FindChild( "text1" ),
									 Translator.Translate( Translator.WordType.FAQ4_2 ) );
							}
							Transform t13 = m_tutObjs[i].transform.FindChild( "13" );
							if( t13 != null )
							{
								UtilityLib.ChangeText( t13.FindChild( "title" ),
									 Translator.Translate( Translator.WordType.FAQ5 ) );
								UtilityLib.ChangeText( t13.FindChild( "text1" ),
									 Translator.Translate( Translator.WordType.FAQ5_1 ) );
							}
							Transform t14 = m_tutObjs[i].transform.FindChild( "14" );
							if( t14 != null )
							{
								UtilityLib.ChangeText( t14.FindChild( "title" ),
									 Translator.Translate( Translator.WordType.FAQ5 ) );
								UtilityLib.ChangeText( t14.FindChild( "text1" ),
									 Translator.Translate( Translator.WordType.FAQ5_2 ) );
							}
							Transform t15 = m_tutObjs[i].transform.FindChild( "15" );
							if( t15 != null )
							{
								UtilityLib.ChangeText( t15.FindChild( "title" ),
									 Translator.Translate( Translator.WordType.FAQ6 ) );
								UtilityLib.ChangeText( t15.FindChild( "text1" ),
									 Translator.Translate( Translator.WordType.FAQ6_2 ) );
							}
							Transform t16 = m_tutObjs[i].transform.FindChild( "16" );
							if( t16 != null )
							{
								UtilityLib.ChangeText( t16.FindChild( "title" ),
									 Translator.Translate( Translator.WordType.FAQ6 ) );
								UtilityLib.ChangeText( t16.FindChild( "text1" ),
									 Translator.Translate( Translator.WordType.FAQ6_3 ) );
							}
							Transform t17 = m_tutObjs[i].transform.FindChild( "17" );
							if( t17 != null )
							{
								UtilityLib.ChangeText( t17.FindChild( "title" ),
									 Translator.Translate( Translator.WordType.FAQ6 ) );
								UtilityLib.ChangeText( t17.FindChild( "text1" ),
									 Translator.Translate( Translator.WordType.FAQ6_4 ) );
								UtilityLib.ChangeText( t17.FindChild( "text2" ),
									 Translator.Translate( Translator.WordType.FAQ6_5 ) );
							}
							Transform t18 = m_tutObjs[i].transform.FindChild( "18" );
							if( t18 != null )
							{
								UtilityLib.ChangeText( t18.FindChild( "title" ),
									 Translator.Translate( Translator.WordType.FAQ6 ) );
								UtilityLib.ChangeText( t18.FindChild( "text1" ),
									 Translator.Translate( Translator.WordType.FAQ6_6 ) );
								UtilityLib.ChangeText( t18.FindChild( "text2" ),
									 Translator.Translate( Translator.WordType.FAQ6_7 ) );
							}
							Transform t19 = m_tutObjs[i].transform.FindChild( "19" );
							if( t19 != null )
							{
								UtilityLib.ChangeText( t19.FindChild( "title" ),
									 Translator.Translate( Translator.WordType.FAQ6 ) );
								UtilityLib.ChangeText( t19.FindChild( "text1" ),
									 Translator.Translate( Translator.WordType.FAQ6_8 ) );
								UtilityLib.ChangeText( t19.FindChild( "text2" ),
									 Translator.Translate( Translator.WordType.FAQ6_9 ) );
							}
							Transform t26 = m_tutObjs[i].transform.FindChild( "26" );
							if( t26 != null )
							{
								UtilityLib.ChangeText( t26.FindChild( "title" ),
									 Translator.Translate( Translator.WordType.FAQ8_1 ) );
								UtilityLib.ChangeText( t26.FindChild( "text1" ),
									 Translator.Translate( Translator.WordType.FAQ8_2 ) );
								UtilityLib.ChangeText( t26.FindChild( "text2" ),
									 Translator.Translate( Translator.WordType.FAQ8_3 ) );
							}
							Transform t27 = m_tutObjs[i].transform.FindChild( "27" );
							if( t27 != null )
							{
								UtilityLib.ChangeText( t27.FindChild( "title" ),
									 Translator.Translate( Translator.WordType.FAQ8_1 ) );
								UtilityLib.ChangeText( t27.FindChild( "text1" ),
									 Translator.Translate( Translator.WordType.FAQ8_4 ) );
							}
							Transform t28 = m_tutObjs[i].transform.FindChild( "28" );
							if( t28 != null )
							{
								UtilityLib.ChangeText( t28.FindChild( "title" ),
									 Translator.Translate( Translator.WordType.FAQ8_1 ) );
								UtilityLib.ChangeText( t28.FindChild( "text1" ),
									 Translator.Translate( Translator.WordType.FAQ8_5 ) );
							}
							// Pages 20 to 23 are named with an "a" prefix. This is the same naming
							// that the page lookups and sprite loads use for indices 20 to 25.
							Transform t20 = m_tutObjs[i].transform.FindChild( "a20" );
							if( t20 != null )
							{
								UtilityLib.ChangeText( t20.FindChild( "title" ),
									 Translator.Translate( Translator.WordType.FAQ7 ) );
								UtilityLib.ChangeText( t20.FindChild( "text1" ),
									 Translator.Translate( Translator.WordType.FAQ7_1 ) );
								UtilityLib.ChangeText( t20.FindChild( "text2" ),
									 Translator.Translate( Translator.WordType.FAQ7_3 ) );
							}
							Transform t21 = m_tutObjs[i].transform.FindChild( "a21" );
							if( t21 != null )
							{
								UtilityLib.ChangeText( t21.FindChild( "title" ),
									 Translator.Translate( Translator.WordType.FAQ7 ) );
								UtilityLib.ChangeText( t21.FindChild( "text1" ),
									 Translator.Translate( Translator.WordType.FAQ7_1 ) );
								UtilityLib.ChangeText( t21.FindChild( "text2" ),
									 Translator.Translate( Translator.WordType.FAQ7_4 ) );
							}
							Transform t22 = m_tutObjs[i].transform.FindChild( "a22" );
							if( t22 != null )
							{
								UtilityLib.ChangeText( t22.FindChild( "title" ),
									 Translator.Translate( Translator.WordType.FAQ7 ) );
								UtilityLib.ChangeText( t22.FindChild( "text1" ),
									 Translator.Translate( Translator.WordType.FAQ7_5 ) );
								UtilityLib.ChangeText( t22.FindChild( "text2" ),
									 Translator.Translate( Translator.WordType.FAQ7_6 ) );
							}
							Transform t23 = m_tutObjs[i].transform.FindChild( "a23" );
							if( t23 != null )
							{
								UtilityLib.ChangeText( t23.FindChild( "title" ),
									 Translator.Translate( Translator.WordType.FAQ7 ) );
								UtilityLib.ChangeText( t23.FindChild( "text1" ),
									 Translator.Translate( Translator.WordType.FAQ7_7 ) );
								UtilityLib.ChangeText( t23.FindChild( "text2" ),
									 Translator.Translate( Translator.WordType.FAQ7_6 ) );
							}
						}

						// Both holders start hidden; _OnHowToPlayPress decides which one to show.
						m_tutObjs[i].SetActive( false );
					}	
				}
			}
			
			if( normalObj != null )
			{
				m_baseObj = normalObj.gameObject;
				
				UILib.AutoPositionOnScreen( m_baseObj );
				
				// Opens the topic list (HOME) rather than a page.
				UIButton howToPlayBtn = UILib.AddDefaultButton( normalObj.FindChild( "how to play button" ), delegate()
					{	_OnHowToPlayPress( Contents.HOME );		}
				);
				if( howToPlayBtn != null )
				{
					howToPlayBtn.SetAnimation( UIButton.HoverAnimTypes.SPRITE_SWAP, null,
						ResourceLoader.GetResource(SVGAssetID.MenuLongButtonPress), null );
				}

				UIButton tutorialBtn = UILib.AddDefaultButton( normalObj.FindChild( "tutorial button" ), delegate()
					{
						// The flag is set in the press handler, before the fade starts and before
						// SenpaiScene is created.
						GameParam.IsCostumeTutorial = true;
						TransitionAnimationManager.StartTransition( TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN,
							delegate
							{
								Root.SetActive( false );
								// Hides this scene and, when the current scene has a Scene parent,
								// that parent's root too. _UnpauseScene reverses both when control
								// returns.
								if( SceneManager.Instance.CurrentScene.Parent is Scene )
								{
									Scene parent = (Scene)SceneManager.Instance.CurrentScene.Parent;
									parent.Root.SetActive( false );
								}

								SceneManager.Instance.SetCurrentSceneChild<SenpaiScene>();
							}
						);
					}
				);
				if( tutorialBtn != null )
				{
					tutorialBtn.SetAnimation( UIButton.HoverAnimTypes.SPRITE_SWAP, null,
						ResourceLoader.GetResource(SVGAssetID.MenuLongButtonPress), null );
				}

				UIButton interactionBtn = UILib.AddDefaultButton( normalObj.FindChild( "tutorial2 button" ), delegate()
					{
						TransitionAnimationManager.StartTransition( TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN,
							delegate
							{
								Root.SetActive( false );

								// This path hides the options Root through the static instance
								// instead of the scene parent. _UnpauseScene shows it again.
								if( OptionsScene.Instance != null )
								{
									UtilityLib.SafeSetActive( OptionsScene.Instance.Root, false );
								}

								SceneManager.Instance.SetCurrentSceneChild<InteractionsScene>( true, true, 0, false );
							}
						);

						
					}
				);
				if( interactionBtn != null )
				{
					interactionBtn.SetAnimation( UIButton.HoverAnimTypes.SPRITE_SWAP, null,
						ResourceLoader.GetResource(SVGAssetID.MenuLongButtonPress), null );
				}

				// The support and purchase buttons open mail drafts and the Facebook button opens
				// a page, all through the external-link variant.
				UIButton faqUs = UILib.AddExternalLinkButton( normalObj.FindChild( "support button" ), _OnSupportButtonPress );
				if( faqUs != null )
				{
					faqUs.SetAnimation( UIButton.HoverAnimTypes.SPRITE_SWAP, null,
						ResourceLoader.GetResource(SVGAssetID.MenuLongButtonPress), null );
				}

				UIButton iapMail = UILib.AddExternalLinkButton( normalObj.FindChild( "iap button" ), _OnIAPmailButtonPress );
				if( iapMail != null )
				{
					iapMail.SetAnimation( UIButton.HoverAnimTypes.SPRITE_SWAP, null,
						ResourceLoader.GetResource(SVGAssetID.MenuLongButtonPress), null );
				}

				UIButton fbPage = UILib.AddExternalLinkButton( normalObj.FindChild( "facebook button" ), _OnFBPageButtonPress );
				if( fbPage != null )
				{
					fbPage.SetAnimation( UIButton.HoverAnimTypes.SPRITE_SWAP, null,
						ResourceLoader.GetResource(SVGAssetID.FBPageButtonPress), null );
				}
			}
			
			if( nonNormalObj != null )
			{				
				m_nonBaseObj = nonNormalObj.gameObject;
				
				UILib.AutoPositionOnScreen( m_nonBaseObj );

				// "arrows" is used without a null check, so the paged view must contain it.
				m_arrowRoot = nonNormalObj.FindChild( "arrows" ).gameObject;
	
				Transform pageNumTrans = nonNormalObj.FindChild( "arrows/page number" );
				if( pageNumTrans != null )
				{
					m_pageText = pageNumTrans.GetComponent<TextMesh>( );
				}

				Transform leftTrans = nonNormalObj.FindChild( "arrows/left arrow" );
				if( leftTrans != null )
				{
					m_leftButton = leftTrans.gameObject;
					UIButton left = UILib.AddDefaultButton( leftTrans, _OnPrevButtonPress );
					left.SetAnimation( UIButton.HoverAnimTypes.SPRITE_SWAP, null,
						ResourceLoader.GetResource(SVGAssetID.ArrowButtonPress), null );
				}

				Transform rightTrans = nonNormalObj.FindChild( "arrows/right arrow" );
				if( rightTrans != null )
				{
					m_rightButton = rightTrans.gameObject;
					UIButton right = UILib.AddDefaultButton( rightTrans, _OnNextButtonPress );
					right.SetAnimation( UIButton.HoverAnimTypes.SPRITE_SWAP, null,
						ResourceLoader.GetResource(SVGAssetID.ArrowButtonPress), null );
				}

				// The paged view starts hidden, so the menu view appears first.
				m_nonBaseObj.SetActive( false );
			}
			
			// Start black fade out
			if( TransitionAnimationManager.PreviousAnimation == TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN )
				TransitionAnimationManager.StartTransition( TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT );
		}
		
		protected override bool _HasInitializeScene()
		{
			if( UtilityLib.CheckIfOneIsNull( m_rootObj ) )
				return false;

			return true;
		}
		
		// Called when this scene is unpaused
		protected override void _UnpauseScene()
		{
			// Restores input, the options root, this scene's root and the current scene's parent
			// root. This undoes what the tutorial and interaction buttons hid before opening their
			// scenes.
			UIManager.IsActive = true;

			if( OptionsScene.Instance != null && OptionsScene.Instance.Root != null )
			{
				OptionsScene.Instance.Root.SetActive( true );
			}

			Root.SetActive( true );
			
			// Reactivate parent
			if( SceneManager.Instance.CurrentScene.Parent is Scene )
			{
				Scene parent = (Scene)SceneManager.Instance.CurrentScene.Parent;
				parent.Root.SetActive( true );
			}
			
			// Start black fade out
			if( TransitionAnimationManager.PreviousAnimation == TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN )
				TransitionAnimationManager.StartTransition( TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT );
		}

		// Called every frame
		protected override void _UpdateScene( float dt )
		{
			// Swipes are read only while the paged view is visible, so touches on the menu view
			// cannot flip pages.
			if( m_nonBaseObj != null && m_nonBaseObj.activeSelf )
			{
				_DetectSwipes( dt );
			}
		}
		
		// Called when the device back button is pressed
		public override void OnDeviceBackButtonPress()
		{			
			// Back first steps back inside the help views: from the topic list to the menu (hiding
			// both holders), or from a topic's pages to the topic list. Only from the menu view,
			// or when either view is missing, does it fade and exit the scene.
			if( m_nonBaseObj != null && m_baseObj != null )
			{
				if( m_nonBaseObj.activeSelf ) 
				{
					// Switch it back to normal submenu
					if( m_currDisplay == Contents.HOME )
					{
						m_nonBaseObj.SetActive( false );
						m_baseObj.SetActive( true );
						
						if( m_tutObjs != null )
						{
							foreach( GameObject tutObj in m_tutObjs )
							{
								tutObj.SetActive( false );
							}
						}
					}
					else
					{
						_OnHowToPlayPress( Contents.HOME );
					}
						
					return;
				}
			}
			
			// Same exit sequence as the options scene: input off, fade-in, exit in the callback,
			// then the cancel sound.
			UIManager.IsActive = false;
			
			TransitionAnimationManager.StartTransition( TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN,
				delegate()
				{
					if( SceneManager.Instance != null )
						SceneManager.Instance.ExitCurrentScene( );
				}
			);
			
			if( SoundManager.Instance != null )
				SoundManager.Instance.PlaySFX( SoundManager.SfxID.Cancel );
		}
		
		////////////////
		
		private void _OnNextButtonPress( )
		{
			// Stops at the topic's last page; for example, start 11 with 2 pages stops at 12. The
			// current page child is hidden before the index moves, and _UpdateScreen then shows
			// the new one.
			if( m_currPageIndex >= ( m_startIndex + MAX_PAGES - 1 ) ) return;
			
			// Indices 20 to 25 use "a"-prefixed child names; all others use the bare number.
			if( m_currPageIndex < 20 || m_currPageIndex > 25 )
			{
				UtilityLib.SafeSetActive( m_tutObjs[ 1 ].transform.FindChild( m_currPageIndex.ToString( ) ), false );
			}
			else
			{
				UtilityLib.SafeSetActive( m_tutObjs[ 1 ].transform.FindChild( "a" + m_currPageIndex.ToString( ) ), false );
			}
			
			m_currPageIndex++;
			
			_UpdateScreen( );
		}
		
		private void _OnPrevButtonPress( )
		{
			// Stops at the topic's first page; otherwise it mirrors _OnNextButtonPress in the
			// other direction.
			if( m_currPageIndex <= m_startIndex ) return;
			
			if( m_currPageIndex < 20 || m_currPageIndex > 25 )
			{
				UtilityLib.SafeSetActive( m_tutObjs[ 1 ].transform.FindChild( m_currPageIndex.ToString( ) ), false );
			}
			else
			{
				UtilityLib.SafeSetActive( m_tutObjs[ 1 ].transform.FindChild( "a" + m_currPageIndex.ToString( ) ), false );
			}
			
			m_currPageIndex--;
			
			_UpdateScreen( );
		}
		
		/// <summary>
		/// Shows only the arrows that lead somewhere and activates the child for the current page.
		/// It then loads that page's sprite and refreshes the counter with the index relative to
		/// the topic start.
		/// </summary>
		private void _UpdateScreen( )
		{
			if( m_tutObjs == null ) return;
			
			if( m_rightButton != null ) m_rightButton.SetActive( m_currPageIndex < ( m_startIndex + MAX_PAGES - 1 ) );
			if( m_leftButton != null ) m_leftButton.SetActive( m_currPageIndex > m_startIndex );
			
			if( m_currPageIndex < 20 || m_currPageIndex > 25 )
			{
				UtilityLib.SafeSetActive( m_tutObjs[ 1 ].transform.FindChild( m_currPageIndex.ToString( ) ), true );
			}
			else
			{
				UtilityLib.SafeSetActive( m_tutObjs[ 1 ].transform.FindChild( "a" + m_currPageIndex.ToString( ) ), true );
			}

			_UpdateSpriteShown( m_currPageIndex );
			
			_UpdatePageNumber( m_currPageIndex - m_startIndex );
		}
		
		private void _UpdatePageNumber( int index )
		{
			if( m_pageText != null )
			{
				// Shows a 1-based position; for example, page 21 in a topic starting at 20 with 4
				// pages reads "2/4".
				m_pageText.text = ( index + 1 ).ToString( ) + "/" + MAX_PAGES.ToString( );
			}
		}
		
		private void _DetectSwipes( float dt )
		{
			// Only the first touch is considered.
			if( TapHandler.TouchCount < 1 ) return;
			
			TapHandler.Touch touch = TapHandler.GetTouch( 0 );

			if( touch.phase == TouchPhase.Began )
			{
				// Records the start x. The swipe fires while the finger is still moving, once it
				// has travelled more than 10% of the screen width (108 pixels on a 1080-wide
				// screen).
				m_startSwipePos = touch.position.x;
			}
			else if( touch.phase != TouchPhase.Ended )
			{
				if( m_startSwipePos != 0 )
				{
					float diff = touch.position.x - m_startSwipePos;
					if( Mathf.Abs( diff ) > Screen.width * 0.1f )
					{
						// A right swipe (positive difference) goes back a page and a left swipe
						// goes forward. The start is then reset to 0, so one drag turns at most
						// one page.
						if( diff > 0 )	_OnPrevButtonPress( );
						else			_OnNextButtonPress( );

						m_startSwipePos = 0;
					}
				}
			}
		}
		
		/// <summary>
		/// Loads the sprite from Resources by page index; for example, index 15 loads
		/// "Source/UI/FAQ/15" and 21 loads "Source/UI/FAQ/a21". Resources.Load returns null for a
		/// missing asset, which leaves the renderer with no sprite.
		/// </summary>
		private void _UpdateSpriteShown( int index )
		{
			if( m_tutSprite != null )
			{
				if( index < 20 || index > 25 )
				{
					m_tutSprite.sprite = Resources.Load<Sprite>( "Source/UI/FAQ/" + index );
				}
				else
				{
					m_tutSprite.sprite = Resources.Load<Sprite>( "Source/UI/FAQ/a" + index );
				}
			}
		}

		////////////////
		
		private void _OnHowToPlayPress( Contents toShow )
		{
			// Hides the currently shown page child, then shows the arrows and the page holder.
			// HOME instead returns to the topic list, with the arrows and page holder hidden and a
			// page count of 1.
			if( m_baseObj == null || m_nonBaseObj == null ) return;
			
			if( m_currPageIndex < 20 || m_currPageIndex > 25 )
			{
				UtilityLib.SafeSetActive( m_tutObjs[ 1 ].transform.FindChild( m_currPageIndex.ToString( ) ), false );
			}
			else
			{
				UtilityLib.SafeSetActive( m_tutObjs[ 1 ].transform.FindChild( "a" + m_currPageIndex.ToString( ) ), false );
			}
			
			m_arrowRoot.SetActive( true );
			m_tutObjs[ 0 ].SetActive( false );
			m_tutObjs[ 1 ].SetActive( true );

			switch( toShow )
			{
				case Contents.HOME:
				
					m_currPageIndex = 0;
				
					m_baseObj.SetActive( false );
					m_nonBaseObj.SetActive( true );

					m_arrowRoot.SetActive( false );
					m_tutObjs[ 0 ].SetActive( true );
					m_tutObjs[ 1 ].SetActive( false );

					MAX_PAGES = 1;
				break;
				case Contents.SENPAI_VISIT:
					m_startIndex = 1;
					MAX_PAGES = 8;
				break;
				case Contents.SENPAI_NOTICE:
					m_startIndex = 9;
					MAX_PAGES = 2;
				break;
				case Contents.BUYING_ITEMS:
					m_startIndex = 11;
					MAX_PAGES = 2;
				break;
				case Contents.EARNING_COINS:
					m_startIndex = 13;
					MAX_PAGES = 2;
				break;
				case Contents.TAKING_PICTURES:
					m_startIndex = 15;
					MAX_PAGES = 5;
				break;
				case Contents.SAVE_DATA:
					m_startIndex = 20;
					MAX_PAGES = 4;
				break;
				case Contents.BDAY_CG:
					m_startIndex = 26;
					MAX_PAGES = 3;
				break;
			}
			
			// Every topic opens on its first page, and the chosen topic is recorded for the back
			// key.
			m_currPageIndex = m_startIndex;
			m_currDisplay = toShow;
			
			_UpdateScreen( );
		}
			
		
		/// <summary>
		/// Opens a mail draft to the support address with no subject or body.
		/// </summary>
		private void _OnSupportButtonPress( )
		{
			string mailStr = _EscapeStringURL( "support@lanbetorlabs.example" );

			Application.OpenURL( "mailto:" + mailStr );
		}
		
		/// <summary>
		/// Builds a mailto link with a fixed subject and a body made of the stored purchase records
		/// plus a request to leave them unchanged. Every part is escaped, and nothing opens without
		/// a DataManager.
		/// </summary>
		private void _OnIAPmailButtonPress( )
		{
			if( DataManager.Instance == null ) return;

			string mailStr = _EscapeStringURL( "support@lanbetorlabs.example" );

			string subjectStr = _EscapeStringURL( "NMS IAP cross check" );

			string iapDataStr = DataManager.Instance.GetIAPRecords( );
			iapDataStr += "Please do not alter the contents of this email.";

			Application.OpenURL( "mailto:" + mailStr + "?subject=" + subjectStr
				+ "&" + "body=" + _EscapeStringURL( iapDataStr ) );
		}
	
		private string _EscapeStringURL( string s )
		{
			if( string.IsNullOrEmpty( s ) ) return string.Empty;
			return WWW.EscapeURL( s ).Replace( "+", "%20" );
		}
		
		/// <summary>
		/// Opens a fixed Facebook page in the browser.
		/// </summary>
		private void _OnFBPageButtonPress( )
		{
			Application.OpenURL( "https://www.facebook.com/Notice-Me-Senpai-1492476911056707/" );

		}
	}
}
