/*
 * Runs the daily reward screen. Initialization loads a root prefab, translates its texts and works
 * out the day to unlock from DataManager. It then prepares an intro panel, a day grid, a reward
 * popup, a final popup and a connection error panel, leaving only the intro showing.
 * _OnOkButtonPress shows the grid and resumes a paused shake on the current day's lock, whose
 * chained callbacks end in _OnFinishAnim; that shows the reward popup and runs the stored reward
 * action, or on the last day shows the final popup. _UpdateScene polls the connection flags each
 * frame, and all popup buttons leave through _OnExitScene.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using PRIRORA;
using PRIRORA.UI;
using PRIRORA.Animation;
using TMPro;

public class DailyScene : Scene {

	// -= Member Properties =-
	private List< TextMeshPro > m_TMPList	= new List< TextMeshPro >();

	/// <summary>
	/// Instance of the DailyRoot prefab; when it is null, initialization stops early and
	/// _HasInitializeScene reports false.
	/// </summary>
	private GameObject m_rootObj			= null;
	/// <summary>
	/// Intro panel "MIDDLE_CENTER/0" with the first OK button; hidden on that press, or at once
	/// when rewards are already completed.
	/// </summary>
	private GameObject m_firstObj			= null;
	/// <summary>
	/// Day grid "MIDDLE_CENTER/1"; hidden at the end of initialization and shown by
	/// _OnOkButtonPress.
	/// </summary>
	private GameObject m_secondObj			= null;
	/// <summary>
	/// Reward popup "MIDDLE_CENTER/2"; shown by _OnFinishAnim on every day but the last.
	/// </summary>
	private GameObject m_thirdObj			= null;
	/// <summary>
	/// Frame holding the ribbon title; hidden together with the grid when the unlock animation
	/// ends.
	/// </summary>
	private GameObject m_frameObj			= null;
	/// <summary>
	/// Final popup "MIDDLE_CENTER/3"; shown by _OnFinishAnim instead of the reward popup when
	/// m_isLast is set.
	/// </summary>
	private GameObject m_fourthObj			= null;
	/// <summary>
	/// Connection error panel; _OnOkButtonPress shows it when offline, and _UpdateScene hides it
	/// once the connection returns.
	/// </summary>
	private GameObject m_errorObj			= null;	
	/// <summary>
	/// True when the derived day index is 15. In that case _OnFinishAnim marks daily rewards
	/// complete instead of running m_deleg.
	/// </summary>
	private bool m_isLast					= false;
	/// <summary>
	/// Reward action picked by the switch on the day index and run once by _OnFinishAnim. It stays
	/// null when the index is outside 0 to 15.
	/// </summary>
	private AddReward m_deleg				= null;	
	/// <summary>
	/// Kept so _UpdateScene can require that the intro was built before it acts on the error panel.
	/// </summary>
	private UIButton m_okButton				= null;
	/// <summary>
	/// Set only when a loading overlay was opened here, so _UpdateScene closes the overlay once.
	/// </summary>
	private bool m_isLoadingShown			= false;

	// _-_-_-_-_-_-_-_ First _-_-_-_-_-_-_-_

	private TextMeshPro m_screenTitleTMP	= null;
	private TextMeshPro m_info0TMP			= null;
	private TextMeshPro m_okButton0TMP		= null;
	private TextMeshPro m_okButton0TMP2		= null;

	// = = = = = Day 16 = = = = =
	private TextMeshPro m_day16Label		= null;
	private TextMeshPro m_day16Info			= null;

	// _-_-_-_-_-_-_-_ Second _-_-_-_-_-_-_-_

	private TextMeshPro[] m_dayLabels		= new TextMeshPro[15];
	private TextMeshPro[] m_dayNumLabels	= new TextMeshPro[15];
	private TextMeshPro[] m_prizeLabels		= new TextMeshPro[15];
	/// <summary>
	/// Prize text per zero-based day, matching what the switch grants. For example, index 1 is
	/// "150" and case 1 adds 150 coins; "x3" marks a coffee given three times.
	/// </summary>
	private string[] m_prizeLabelTexts		= new string[]{ "x3", "150", "30", "200", "250", "x3", "30", "200", "x3", "x3", "300", "500",  "50", "50", "1000" };
	/// <summary>
	/// Shake animation on the current day's lock. It is created paused and resumed in
	/// _OnOkButtonPress, and stays null when no grid cell matches the day index.
	/// </summary>
	private AnimationBehavior m_unlockAnim	= null;
	
	/// <summary>
	/// Reward popup texts; m_moneyCount2TMP shows the coin or gem amount written by the switch.
	/// </summary>
	private TextMeshPro m_frame2Title		= null;
	private TextMeshPro m_moneyCount2TMP	= null;
	private TextMeshPro m_label2TMP			= null;
	private TextMeshPro m_okButton2TMP		= null;
	private TextMeshPro m_okButton2TMP2		= null;

	// _-_-_-_-_-_-_-_ Third _-_-_-_-_-_-_-_

	private TextMeshPro m_frame3Title		= null;
	private TextMeshPro	m_info3TMP		= null;
	private TextMeshPro m_okButton3TMP		= null;
	private TextMeshPro m_okButton3TMP2		= null;

	/// <summary>
	/// Error panel message and the two layered texts of its button.
	/// </summary>
	private TextMeshPro m_errorMessageTMP	= null;
	private TextMeshPro m_tryButtonTMP		= null;
	private TextMeshPro m_tryButtonTMP2		= null;

	/// <summary>
	/// Parameterless action type used for m_deleg.
	/// </summary>
	private delegate void AddReward();
	private static AddReward addReward1			= null; 
	private static AddReward addReward2			= null; 
	private static AddReward addReward3			= null; 
	private static AddReward addReward4			= null; 
	private static AddReward addReward5			= null; 
	private static AddReward addReward6			= null; 
	private static AddReward addReward7			= null; 
	private static AddReward addReward8			= null; 
	private static AddReward addReward9			= null; 
	private static AddReward addReward10		= null; 
	private static AddReward addReward11		= null; 
	private static AddReward addReward12		= null; 
	private static AddReward addReward13		= null; 
	private static AddReward addReward14		= null; 
	private static AddReward addReward15		= null; 
	private static AddReward addReward16		= null; 

	private static TransitionAnimationManager.OnFinishTransitionAnim m_onFinFunc	= null; 


	protected override void _InitializeScene( params System.Object[] param ) {
		// Cleared on entry; _OnExitScene and _OnFinishAnim set it back to true.
		GameParam.WillReset = false;
		m_rootObj = ResourceLoader.GetResource( PrefabID.DailyRoot );

		// Returns before any panel is built, so m_firstObj and m_secondObj stay null and
		// _HasInitializeScene reports false.
		if ( m_rootObj == null || DataManager.Instance == null ) {
			return;
		}

		UILib.AutoPositionOnScreen( m_rootObj );
		// Stretches the background to the screen size in pixels.
		UtilityLib.SetLossyScale( m_rootObj.transform.FindChild( "bg" ), new Vector3( Screen.width, Screen.height, 1.0f ) );

		UtilityLib.SafeSetActive( m_rootObj.transform.FindChild( "UPPER_LEFT" ), false );
		UtilityLib.SafeSetActive( m_rootObj.transform.FindChild( "MIDDLE_CENTER/1/menu" ), false );

		Transform framesTrans = m_rootObj.transform.FindChild( "MIDDLE_CENTER/frame" );

		if ( framesTrans != null ) {
			m_frameObj = framesTrans.gameObject;

			// <><><><><><><><><>< Title ><><><><><><><><>

			Transform screenTitleTrans = framesTrans.FindChild( "ribbon/screenTitle" );

			if ( screenTitleTrans != null ) {
				m_screenTitleTMP = screenTitleTrans.GetComponent< TextMeshPro >();

				// For these three languages the two title words are joined in reverse order.
				if ( Translator.APP_LANGUAGE == GameParam.Language.SPANISH || Translator.APP_LANGUAGE == GameParam.Language.FRENCH || Translator.APP_LANGUAGE == GameParam.Language.INDONESIAN ) {
					UtilityLib.ChangeText( m_screenTitleTMP, Translator.Translate( Translator.WordType.DAILY2 ) + " " + Translator.Translate( Translator.WordType.DAILY1 ) );
				} else {
					UtilityLib.ChangeText( m_screenTitleTMP, Translator.Translate( Translator.WordType.DAILY1 ) + " " + Translator.Translate( Translator.WordType.DAILY2 ) );
				}

				m_TMPList.Add( m_screenTitleTMP );
			}
		}

		// _-_-_-_-_-_-_-_-_-_-_-_ First  _-_-_-_-_-_-_-_-_-_-_-_

		Transform firstTrans = m_rootObj.transform.FindChild( "MIDDLE_CENTER/0" );

		if ( firstTrans != null ) {
			Transform info0Trans = firstTrans.FindChild( "infoMessage" );

			if ( info0Trans != null ) {
				m_info0TMP = info0Trans.GetComponent< TextMeshPro >();
				UtilityLib.ChangeText( m_info0TMP, Translator.Translate( Translator.WordType.DAILY3 ) );
				m_TMPList.Add( m_info0TMP );
			}

			Transform okButtonTrans = firstTrans.FindChild( "ok button" );

			if ( okButtonTrans != null ) {
				// Kept as a field because _UpdateScene checks it before acting on the error panel.
				m_okButton = UILib.AddDefaultButton( okButtonTrans, () => { _OnOkButtonPress(); }, true );
				m_okButton.SetAnimation( UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource( SVGAssetID.BlueButtonPress ) );
				// The button has two texts, "text" and "text/text", and both get the same
				// translated word.
				Transform okButtonTextTrans = okButtonTrans.FindChild( "text" );

				m_okButton0TMP = okButtonTextTrans.GetComponent< TextMeshPro >();
				UtilityLib.ChangeText( m_okButton0TMP, Translator.Translate( Translator.WordType.OK ) );
				m_TMPList.Add( m_okButton0TMP );

				Transform okButtonTextTrans2 = okButtonTrans.FindChild( "text/text" );

				m_okButton0TMP2 = okButtonTextTrans2.GetComponent< TextMeshPro >();
				UtilityLib.ChangeText( m_okButton0TMP2, Translator.Translate( Translator.WordType.OK ) );
				m_TMPList.Add( m_okButton0TMP2 );

				MeshRenderer textMesh = okButtonTextTrans.GetComponent< MeshRenderer >();

				// While hovered, the outer text drops from y 5 to y -3.48 and its renderer is
				// hidden; leaving the button restores both.
				m_okButton.HoverOffDeleg = () => {
					okButtonTextTrans.localPosition = new Vector3( 0.0f, 5.0f, 0.0f );
					textMesh.enabled = true;
				};

				m_okButton.HoverOverDeleg = () => {
					okButtonTextTrans.localPosition = new Vector3( 0.0f, -3.48f, 0.0f );
					textMesh.enabled = false;
				};
			}

			m_firstObj = firstTrans.gameObject;
		}

		// _-_-_-_-_-_-_-_-_-_-_-_ End First  _-_-_-_-_-_-_-_-_-_-_-_

		int daysPlaying		= DataManager.Instance.GetDaysPlaying();

		if ( daysPlaying > 15 && DataManager.Instance != null ) {
			if ( DataManager.Instance.HasCompletedDailyRewards ) {
				DataManager.Instance.ResetDaysPlaying();
				daysPlaying = 1;	
			} else {
				daysPlaying = 15;
			}
		}

		if ( daysPlaying == -1 ) {
			DataManager.Instance.SetHasGotFirstReward();

			daysPlaying = 0;
		}

		// Read after any reset above. It hides the day 16 cell, skips the intro, and sends the
		// scene straight to the grid.
		bool hasCompleteDailyRewards = DataManager.Instance.HasCompletedDailyRewards;

		// _-_-_-_-_-_-_-_-_-_-_-_ Second  _-_-_-_-_-_-_-_-_-_-_-_

		Transform secondTrans = m_rootObj.transform.FindChild( "MIDDLE_CENTER/1" );

		if ( secondTrans != null ) {
			m_secondObj = secondTrans.gameObject;
			
			Transform firstRootTrans = secondTrans.FindChild( "root1" );
			Transform secondRootTrans = secondTrans.FindChild( "root2" );
			Transform starTrans			= secondTrans.FindChild( "star root" );
			// The day 16 cell is the child named "15" under root2.
			Transform day16				= secondRootTrans.FindChild( "15" );

			if ( daysPlaying == 15 ) {
				m_isLast = true;
			}

			if ( hasCompleteDailyRewards && day16.gameObject != null ) {
				day16.gameObject.SetActive( false );
			}

			// Indices 0 to 8 use root1, which holds cells 0 to 8. Higher indices use root2, which
			// holds cells 9 to 15. The unused root is hidden.
			if ( daysPlaying < 9 ) {
				if ( secondRootTrans.gameObject != null ) {
					secondRootTrans.gameObject.SetActive( false );
				}

				for ( int i = 0; i < 9; ++i ) {
					Transform currLoopTrans = firstRootTrans.FindChild( i.ToString() );
					Transform dayLabelTrans = currLoopTrans.FindChild( "0/dayLabel" );

					if ( dayLabelTrans != null ) {
						m_dayLabels[ i ] = dayLabelTrans.GetComponent< TextMeshPro >();
						// The translated day word carries a "(number)" placeholder, which is
						// replaced with the one-based day: i 0 gives "1".
						UtilityLib.ChangeText( m_dayLabels[ i ], Translator.Translate( Translator.WordType.EXTRA43 ).Replace( "(number)", ( i + 1 ).ToString() ) );
						m_TMPList.Add( m_dayLabels[ i ] );
					}

					Transform prizeTrans = currLoopTrans.FindChild( "0/0/prizeNumber" );

					if ( prizeTrans != null ) {
						m_prizeLabels[ i ] = prizeTrans.GetComponent< TextMeshPro >();
						UtilityLib.ChangeText( m_prizeLabels[ i ], m_prizeLabelTexts[ i ] );
						m_TMPList.Add( m_prizeLabels[ i ] );
					}

					// The "closed" overlay relies on child order: after the shake, children 0, 1
					// and 3 are hidden, and the renderer on child 2 is faded.
					Transform closeTrans = currLoopTrans.FindChild( "closed" );
					SVGImporter.SVGRenderer block = null;

					if ( closeTrans != null && closeTrans.GetChild( 2 ) != null ) {
						Transform dayNumberTrans = closeTrans.FindChild( "dayNumber" );

						if ( dayNumberTrans != null ) {
							m_dayNumLabels[ i ] = dayNumberTrans.GetComponent< TextMeshPro >();	
						}

						block = closeTrans.GetChild( 2 ).GetComponent< SVGImporter.SVGRenderer >();
					}

					// Days already claimed lose their overlay entirely.
					if ( i < daysPlaying ) {
						if ( closeTrans.gameObject != null ) {
							closeTrans.gameObject.SetActive( false );
						}
					} else if ( closeTrans != null ) {
						// Each still-locked cell raises the sorting order of its overlay renderers
						// and texts by 10.
						SVGImporter.SVGRenderer[] renderers = closeTrans.GetComponentsInChildren< SVGImporter.SVGRenderer >();

						if ( renderers != null ) {
							foreach ( SVGImporter.SVGRenderer currRenderer in renderers ) {
								if ( currRenderer != null ) {
									currRenderer.sortingOrder += 10;
								}
							}
						}
						
						TextMeshPro numberTMP = closeTrans.GetComponentInChildren< TextMeshPro >();

						if ( numberTMP != null ) {
							numberTMP.renderer.sortingOrder += 10;
							numberTMP.text = ( i + 1 ).ToString();
						}

						TextMeshPro dayTMP = closeTrans.FindChild( "dayText" ).GetComponent< TextMeshPro >();

						if ( dayTMP != null ) {
							dayTMP.renderer.sortingOrder += 10;
							// The placeholder is removed here, because the number is written into
							// a separate text just above.
							dayTMP.text = Translator.Translate( Translator.WordType.EXTRA43 ).Replace( "(number)", string.Empty );
						}

						// Current day: the star is moved into this cell and shrunk to zero. The
						// shake is built and paused until the OK press resumes it.
						if ( i == daysPlaying ) {
							starTrans.parent		= currLoopTrans;
							starTrans.localScale	= Vector3.zero;
							starTrans.localPosition = Vector3.zero;

							m_unlockAnim = AnimationLib.PingPongRotationGameObject( closeTrans.gameObject, Vector3.forward * 2.5f, Vector3.forward * -2.5f, 20.0f );
							// After the shake, the lock pieces are hidden and the star grows to
							// full size over 1.0. The block fade with arguments 1.0, 0.0, 0.3
							// starts at the same moment. When the star finishes, it is reset to
							// zero and a second fade starts whose onEnd calls _OnFinishAnim.
							m_unlockAnim.onEnd = () => {
								UtilityLib.SafeSetActive( closeTrans.GetChild( 0 ), false );
								UtilityLib.SafeSetActive( closeTrans.GetChild( 1 ), false );
								UtilityLib.SafeSetActive( closeTrans.GetChild( 3 ), false );

								AnimationBehavior lerpAB = AnimationLib.LerpLocalScaleGameObject( starTrans.gameObject, Vector3.one, 1.0f );
								lerpAB.onEnd = () => {
									starTrans.localScale = Vector3.zero;
									AnimationBehavior openAB = AnimationLib.LerpAlphaColorChange( block, 0.0f, 0.001f, 0.3f );
									openAB.onEnd = _OnFinishAnim;
								};

								AnimationBehavior closeAB = AnimationLib.LerpAlphaColorChange( block, 1.0f, 0.0f, 0.3f );
							};

							m_unlockAnim.Pause();
						}
					} 
				}
			} else {

				if ( firstRootTrans.gameObject != null ) {
					firstRootTrans.gameObject.SetActive( false );
				}

				Transform day16Trans = secondRootTrans.FindChild( "15" );

				if ( day16Trans != null ) {
					Transform label = day16Trans.FindChild( "ribbon/label" );
					m_day16Label = label.GetComponent< TextMeshPro >();
					// The day 16 ribbon combines the day word numbered 16 with a second translated
					// word; its info text is fixed English.
					UtilityLib.ChangeText( m_day16Label, Translator.Translate( Translator.WordType.EXTRA43 ).Replace( "(number)", 16.ToString() ) + ": " + Translator.Translate( Translator.WordType.EXTRA44 ) );
					m_TMPList.Add( m_day16Label );

					Transform info = day16Trans.FindChild( "info" );
					m_day16Info = info.GetComponent< TextMeshPro >();
					UtilityLib.ChangeText( m_day16Info, "Upgrades the PC Cafe\nitem to attract a\nnew senpai!" );
					m_TMPList.Add( m_day16Info );
				}

				// Covers cells 9 to 15. Index 15 is the day 16 cell, which gets no day or prize
				// label because the arrays stop at 14.
				for ( int i =  9; i < 16; ++i ) {
					Transform currLoopTrans = secondRootTrans.FindChild( i.ToString() );

					if ( i < 15 ) {
						Transform dayLabelTrans = currLoopTrans.FindChild( "0/dayLabel" );

						if ( dayLabelTrans != null ) {
							m_dayLabels[ i ] = dayLabelTrans.GetComponent< TextMeshPro >();
							UtilityLib.ChangeText( m_dayLabels[ i ], Translator.Translate( Translator.WordType.EXTRA43 ).Replace( "(number)", ( i + 1 ).ToString() ) );
							m_TMPList.Add( m_dayLabels[ i ] );
						}

						Debug.Log( dayLabelTrans == null );

						Transform prizeTrans = currLoopTrans.FindChild( "0/0/prizeNumber" );

						if ( prizeTrans != null ) {
							m_prizeLabels[ i ] = prizeTrans.GetComponent< TextMeshPro >();
							UtilityLib.ChangeText( m_prizeLabels[ i ], m_prizeLabelTexts[ i ] );
							m_TMPList.Add( m_prizeLabels[ i ] );
						}
					}

					Transform closeTrans = currLoopTrans.FindChild( "closed" );
					SVGImporter.SVGRenderer block = null;

					// When a cell has no "closed" child, its first child serves as the overlay,
					// and that child's own renderer is the block to fade.
					if ( closeTrans == null ) {
						closeTrans = currLoopTrans.GetChild( 0 );

						if ( closeTrans != null ) {
							block = closeTrans.GetComponent< SVGImporter.SVGRenderer >();
						}
					} else {
						Transform dayNumberTrans = closeTrans.FindChild( "dayNumber" );

						if ( dayNumberTrans != null ) {
							m_dayNumLabels[ i ] = dayNumberTrans.GetComponent< TextMeshPro >();	
						}

						block = closeTrans.GetChild( 2 ).GetComponent< SVGImporter.SVGRenderer >();
					}

					if ( i < daysPlaying ) {
						if ( closeTrans != null ) {
							closeTrans.gameObject.SetActive( false );
						}
					} else {
						// The day 16 cell keeps its original sorting and texts.
						if ( i != 15 && closeTrans != null ) {
							SVGImporter.SVGRenderer[] renderers = closeTrans.GetComponentsInChildren< SVGImporter.SVGRenderer >();

							if ( renderers != null ) {
								foreach ( SVGImporter.SVGRenderer currRenderer in renderers ) {
									if ( currRenderer != null ) {
										currRenderer.sortingOrder += 10;
									}
								}
							}
							
							TextMeshPro numberTMP = closeTrans.GetComponentInChildren< TextMeshPro >();

							if ( numberTMP != null ) {
								numberTMP.renderer.sortingOrder += 10;
								numberTMP.text = ( i + 1 ).ToString();
							}

							TextMeshPro dayTMP = closeTrans.FindChild( "dayText" ).GetComponent< TextMeshPro >();

							if ( dayTMP != null ) {
								dayTMP.renderer.sortingOrder += 10;
								dayTMP.text = Translator.Translate( Translator.WordType.EXTRA43 ).Replace( "(number)", string.Empty );
							}
						}

						if ( i == daysPlaying ) {
							starTrans.parent		= currLoopTrans;
							starTrans.localScale	= Vector3.zero;
							starTrans.localPosition = Vector3.zero;

							// Copies the loop variable because a for loop shares one variable
							// across iterations. Without the copy, the callback would read i after
							// the loop ends, which is 16.
							int index = i;
							m_unlockAnim = AnimationLib.PingPongRotationGameObject( closeTrans.gameObject, Vector3.forward * 2.5f, Vector3.forward * -2.5f, 20.0f );
							m_unlockAnim.onEnd = () => {
								// Only regular cells hide lock pieces 0, 1 and 3; the day 16
								// overlay only shakes and fades.
								if ( index != 15 ) {
									UtilityLib.SafeSetActive( closeTrans.GetChild( 0 ), false );
									UtilityLib.SafeSetActive( closeTrans.GetChild( 1 ), false );
									UtilityLib.SafeSetActive( closeTrans.GetChild( 3 ), false );
								}

								AnimationBehavior lerpAB = AnimationLib.LerpLocalScaleGameObject( starTrans.gameObject, Vector3.one, 1.0f );
								lerpAB.onEnd = () => {
									starTrans.localScale = Vector3.zero;
									AnimationBehavior openAB = AnimationLib.LerpAlphaColorChange( block, 0.0f, 0.001f, 0.3f );
									openAB.onEnd = _OnFinishAnim;
								};

								AnimationBehavior closeAB = AnimationLib.LerpAlphaColorChange( block, 1.0f, 0.0f, 0.3f );
							};

							m_unlockAnim.Pause();
						}
					}
				}
			}

			// Hidden until _OnOkButtonPress runs.
			m_secondObj.SetActive( false );
		}

		// _-_-_-_-_-_-_-_-_-_-_-_ End Second  _-_-_-_-_-_-_-_-_-_-_-_

		// _-_-_-_-_-_-_-_-_-_-_-_ Third  _-_-_-_-_-_-_-_-_-_-_-_

		Transform thirdTrans = m_rootObj.transform.FindChild( "MIDDLE_CENTER/2" );

		if ( thirdTrans != null ) {
			m_thirdObj = thirdTrans.gameObject;
			Transform frameTitleTrans = thirdTrans.FindChild( "popup/frameTitle" );

			if ( frameTitleTrans != null ) {
				m_frame2Title = frameTitleTrans.GetComponent< TextMeshPro >();
				UtilityLib.ChangeText( m_frame2Title, Translator.Translate( Translator.WordType.DAILY8 ) );
				m_TMPList.Add( m_frame2Title );
			}

			Transform labelTrans = thirdTrans.FindChild( "popup/label" );

			if ( labelTrans != null ) {
				m_label2TMP = labelTrans.GetComponent< TextMeshPro >();
				UtilityLib.ChangeText( m_label2TMP, Translator.Translate( Translator.WordType.RECEIVE) );
				m_TMPList.Add( m_label2TMP );
			}

			Transform okButtonTrans = thirdTrans.FindChild( "ok button" );

			if ( okButtonTrans != null ) {
				// Closes the scene once the reward popup has been seen.
				UIButton okButton = UILib.AddDefaultButton( okButtonTrans, () => { _OnExitScene(); }, true );
				okButton.SetAnimation( UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource( SVGAssetID.BlueButtonPress ) );
				Transform okButtonTextTrans = okButtonTrans.FindChild( "text" );

				m_okButton2TMP = okButtonTextTrans.GetComponent< TextMeshPro >();
				UtilityLib.ChangeText( m_okButton2TMP, Translator.Translate( Translator.WordType.OK ) );
				m_TMPList.Add( m_okButton2TMP );

				Transform okButtonTextTrans2 = okButtonTrans.FindChild( "text/text" );

				m_okButton2TMP2 = okButtonTextTrans2.GetComponent< TextMeshPro >();
				UtilityLib.ChangeText( m_okButton2TMP2, Translator.Translate( Translator.WordType.OK ) );
				m_TMPList.Add( m_okButton2TMP2 );
				MeshRenderer textMesh = okButtonTextTrans.GetComponent< MeshRenderer >();

				okButton.HoverOffDeleg = () => {
					okButtonTextTrans.localPosition = new Vector3( 0.0f, 5.0f, 0.0f );
					textMesh.enabled = true;
				};

				okButton.HoverOverDeleg = () => {
					okButtonTextTrans.localPosition = new Vector3( 0.0f, -3.48f, 0.0f );
					textMesh.enabled = false;
				};
			}

			// Each day shows either the money line with its icon or the item line with its
			// graphic; the switch hides the other one.
			Transform iconTrans = thirdTrans.FindChild( "icon" );
			Transform moneyTrans = thirdTrans.FindChild( "money" );
			m_moneyCount2TMP = moneyTrans.GetComponent< TextMeshPro >();
			m_TMPList.Add( m_moneyCount2TMP );
			
			Transform detailTrans = thirdTrans.FindChild( "itemInfo" );
			m_label2TMP = detailTrans.GetComponent< TextMeshPro >();
			m_TMPList.Add( m_label2TMP );

			Transform itemTrans = thirdTrans.FindChild( "item" );
			SVGImporter.SVGRenderer icon = iconTrans.GetComponent< SVGImporter.SVGRenderer >();
			SVGImporter.SVGRenderer item = itemTrans.GetComponent<SVGImporter.SVGRenderer >();

			// Fills the popup and stores the matching grant. For example, index 2 hides the item,
			// swaps the icon to a gem, writes "30" and stores a grant of 30 gems. Coin days keep
			// the prefab's default icon.
			switch ( daysPlaying ) {
				case 0: {
						iconTrans.gameObject.SetActive( false );
						// Coffee days write the translated name plus " x3" into the item text.
						UtilityLib.ChangeText( detailTrans, Translator.TranslateCoffeeName( 1 ) + " x3" );

						m_deleg = () => {
							if ( GameManager.Instance != null ) {
								// Adding 1 three times grants the three items named in the " x3"
								// text.
								GameManager.Instance.GetCafe.CoffeeList[ 1 ].AddCount( 1 );
								GameManager.Instance.GetCafe.CoffeeList[ 1 ].AddCount( 1 );
								GameManager.Instance.GetCafe.CoffeeList[ 1 ].AddCount( 1 );
							}
						};
					}
					break;
				case 1: {	
						itemTrans.gameObject.SetActive( false );
						UtilityLib.ChangeText( moneyTrans, "150" );
						
						m_deleg = () => {
							if ( DataManager.Instance != null ) {
								DataManager.Instance.IncreaseCoins( 150 );
							}
						};
					}
					break;
				case 2: {	
						itemTrans.gameObject.SetActive( false );
						icon.vectorGraphics = ResourceLoader.GetResource( SVGAssetID.IconGem );
						UtilityLib.ChangeText( moneyTrans, "30" );

						m_deleg = () => {
							if ( DataManager.Instance != null ) {
								DataManager.Instance.IncreaseGems( 30 );
							}
						};
					}
					break;
				case 3: {	
						itemTrans.gameObject.SetActive( false );
						UtilityLib.ChangeText( moneyTrans, "200" );

						m_deleg = () => {
							if ( DataManager.Instance != null ) {
								DataManager.Instance.IncreaseCoins( 200 );
							}
						};
					}
					break;
				case 4: {	
						itemTrans.gameObject.SetActive( false );
						UtilityLib.ChangeText( moneyTrans, "250" );

						m_deleg = () => {
							if ( DataManager.Instance != null ) {
								DataManager.Instance.IncreaseCoins( 250 );
							}
						};
					}
					break;
				case 5: {
						iconTrans.gameObject.SetActive( false );
						UtilityLib.ChangeText( detailTrans, Translator.TranslateCoffeeName( 2 ) + " x3" );
						// Days 5, 8 and 9 swap in their bean graphic; day 0 keeps the prefab's
						// default item graphic.
						item.vectorGraphics = ResourceLoader.GetResource( SVGAssetID.Gourmet_Beans );

						m_deleg = () => {
							if ( GameManager.Instance != null ) {
								GameManager.Instance.GetCafe.CoffeeList[ 2 ].AddCount( 1 );
								GameManager.Instance.GetCafe.CoffeeList[ 2 ].AddCount( 1 );
								GameManager.Instance.GetCafe.CoffeeList[ 2 ].AddCount( 1 );
							}
						};
					}
					break;
				case 6: {	
						itemTrans.gameObject.SetActive( false );
						icon.vectorGraphics = ResourceLoader.GetResource( SVGAssetID.IconGem );
						UtilityLib.ChangeText( moneyTrans, "30" );

						m_deleg = () => {
							if ( DataManager.Instance != null ) {
								DataManager.Instance.IncreaseGems( 30 );
							}
						};
					}
					break;
				case 7: {	
						itemTrans.gameObject.SetActive( false );
						UtilityLib.ChangeText( moneyTrans, "200" );

						m_deleg = () => {
							if ( DataManager.Instance != null ) {
								DataManager.Instance.IncreaseCoins( 200 );
							}
						};
					}
					break;
				case 8: {
						iconTrans.gameObject.SetActive( false );
						UtilityLib.ChangeText( detailTrans, Translator.TranslateCoffeeName( 3 ) + " x3" );
						item.vectorGraphics = ResourceLoader.GetResource( SVGAssetID.Golden_Beans );

						m_deleg = () => {
							if ( GameManager.Instance != null ) {
								GameManager.Instance.GetCafe.CoffeeList[ 3 ].AddCount( 1 );
								GameManager.Instance.GetCafe.CoffeeList[ 3 ].AddCount( 1 );
								GameManager.Instance.GetCafe.CoffeeList[ 3 ].AddCount( 1 );
							}
						};
					}
					break;
				case 9: {
						iconTrans.gameObject.SetActive( false );
						UtilityLib.ChangeText( detailTrans, Translator.TranslateCoffeeName( 4 ) + " x3" );
						item.vectorGraphics = ResourceLoader.GetResource( SVGAssetID.Magic_Beans );

						m_deleg = () => {
							if ( GameManager.Instance != null ) {
								GameManager.Instance.GetCafe.CoffeeList[ 4 ].AddCount( 1 );
								GameManager.Instance.GetCafe.CoffeeList[ 4 ].AddCount( 1 );
								GameManager.Instance.GetCafe.CoffeeList[ 4 ].AddCount( 1 );
							}
						};
					}
					break;
				case 10: {	
						itemTrans.gameObject.SetActive( false );
						UtilityLib.ChangeText( moneyTrans, "300" );

						m_deleg = () => {
							if ( DataManager.Instance != null ) {
								DataManager.Instance.IncreaseCoins( 300 );
							}
						};
					}
					break;
				case 11: {	
						itemTrans.gameObject.SetActive( false );
						UtilityLib.ChangeText( moneyTrans, "500" );

						m_deleg = () => {
							if ( DataManager.Instance != null ) {
								DataManager.Instance.IncreaseCoins( 500 );
							}
						};
					}
					break;
				case 12: {	
						itemTrans.gameObject.SetActive( false );
						icon.vectorGraphics = ResourceLoader.GetResource( SVGAssetID.IconGem );
						UtilityLib.ChangeText( moneyTrans, "50" );

						m_deleg = () => {
							if ( DataManager.Instance != null ) {
								DataManager.Instance.IncreaseGems( 50 );
							}
						};
					}
					break;
				case 13: {	
						itemTrans.gameObject.SetActive( false );
						icon.vectorGraphics = ResourceLoader.GetResource( SVGAssetID.IconGem );
						UtilityLib.ChangeText( moneyTrans, "50" );

						m_deleg = () => {
							if ( DataManager.Instance != null ) {
								DataManager.Instance.IncreaseGems( 50 );
							}
						};
					}
					break;
				case 14: {	
						itemTrans.gameObject.SetActive( false );
						UtilityLib.ChangeText( moneyTrans, "1000" );

						m_deleg = () => {
							if ( DataManager.Instance != null ) {
								DataManager.Instance.IncreaseCoins( 1000 );
							}
						};
					}
					break;
				case 15: {	

						// The last day grants nothing here, because _OnFinishAnim takes the
						// m_isLast branch instead.
						m_deleg = () => { };
					}
					break;
				default :
					break;
			}

			// Hidden until _OnFinishAnim shows it.
			m_thirdObj.SetActive( false );
		}

		// _-_-_-_-_-_-_-_-_-_-_-_ End Third  _-_-_-_-_-_-_-_-_-_-_-_

		// _-_-_-_-_-_-_-_-_-_-_ Fourth  _-_-_-_-_-_-_-_-_-_-_-_
		Transform fourthTrans = m_rootObj.transform.FindChild( "MIDDLE_CENTER/3" );

		if ( fourthTrans != null ) {
			Transform frameTitleTrans = fourthTrans.FindChild( "popup/frameTitle" );

			if ( frameTitleTrans != null ) {
				m_frame3Title = frameTitleTrans.GetComponent< TextMeshPro >();
				UtilityLib.ChangeText( m_frame3Title, Translator.Translate( Translator.WordType.EXTRA46 ) );
				m_TMPList.Add( m_frame3Title );
			}

			Transform infoTrans = fourthTrans.FindChild( "info" );

			if ( infoTrans != null ) {
				m_info3TMP = infoTrans.GetComponent< TextMeshPro >();
				UtilityLib.ChangeText( m_info3TMP, Translator.Translate( Translator.WordType.EXTRA47 ) );
				m_TMPList.Add( m_info3TMP );
			}

			// Final popup shown instead of the reward popup on the last day; its OK button also
			// exits the scene.
			m_fourthObj = fourthTrans.gameObject;

			Transform okButtonTrans = fourthTrans.FindChild( "ok button" );

			if ( okButtonTrans != null ) {
				UIButton okButton = UILib.AddDefaultButton( okButtonTrans, () => { _OnExitScene(); }, true );
				okButton.SetAnimation( UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource( SVGAssetID.BlueButtonPress ) );
				Transform okButtonTextTrans = okButtonTrans.FindChild( "text" );

				m_okButton3TMP = okButtonTextTrans.GetComponent< TextMeshPro >();
				UtilityLib.ChangeText( m_okButton3TMP, Translator.Translate( Translator.WordType.OK ) );
				m_TMPList.Add( m_okButton3TMP );

				Transform okButtonTextTrans2 = okButtonTrans.FindChild( "text/text" );

				m_okButton3TMP2 = okButtonTextTrans2.GetComponent< TextMeshPro >();
				UtilityLib.ChangeText( m_okButton3TMP2, Translator.Translate( Translator.WordType.OK ) );
				m_TMPList.Add( m_okButton3TMP2 );
				MeshRenderer textMesh = okButtonTextTrans.GetComponent< MeshRenderer >();

				okButton.HoverOffDeleg = () => {
					okButtonTextTrans.localPosition = new Vector3( 0.0f, 5.0f, 0.0f );
					textMesh.enabled = true;
				};

				okButton.HoverOverDeleg = () => {
					okButtonTextTrans.localPosition = new Vector3( 0.0f, -3.48f, 0.0f );
					textMesh.enabled = false;
				};
			}

			fourthTrans.gameObject.SetActive( false );
		}
		// _-_-_-_-_-_-_-_-_-_-_-_ End Fourth  _-_-_-_-_-_-_-_-_-_-_-_

		Transform errorTrans = m_rootObj.transform.FindChild( "MIDDLE_CENTER/no internet" );

		if ( errorTrans != null ) {
			m_errorObj = errorTrans.gameObject;

			Transform errorMessageTrans = errorTrans.FindChild( "errorMessage" );

			if ( errorMessageTrans != null ) {
				m_errorMessageTMP = errorMessageTrans.GetComponent< TextMeshPro >();
				UtilityLib.ChangeText( m_errorMessageTMP, Translator.Translate( Translator.WordType.DAILY5 ) );
				m_TMPList.Add( m_errorMessageTMP );
			}
			
			// The error panel's "bg" is stretched to the full screen.
			UtilityLib.SetLossyScale( errorTrans.FindChild( "bg" ), new Vector3( Screen.width, Screen.height, 1.0f ) );

			// "bg2" is stretched to screen width, then its old y scale is restored. For example,
			// if y was 2 before, it is 2 again afterwards, and only x follows the screen.
			Transform errorBG2Trans					= errorTrans.FindChild( "bg2" );
			Vector3 errorBG2Vec						= errorBG2Trans.localScale;
			UtilityLib.SetLossyScale( errorBG2Trans, new Vector3( Screen.width, Screen.height, 1.0f ) );
			Vector3 errorBG2Vec2					= errorBG2Trans.localScale;
			errorBG2Vec2.y = errorBG2Vec.y;
			errorBG2Trans.localScale = errorBG2Vec2;
			
			// The error panel's "cancel button" shows the DAILY6 text and exits the scene.
			UIButton tryButton = UILib.AddDefaultButton( errorTrans.FindChild( "cancel button" ), () => { _OnExitScene(); }, true );
			tryButton.SetAnimation( UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource( SVGAssetID.RedButtonPress ) );
			Transform tryButtonTextTrans = errorTrans.FindChild( "cancel button" ).FindChild( "text" );

			m_tryButtonTMP = tryButtonTextTrans.GetComponent< TextMeshPro >();
			UtilityLib.ChangeText( m_tryButtonTMP, Translator.Translate( Translator.WordType.DAILY6 ) );
			m_TMPList.Add( m_tryButtonTMP );

			Transform tryButtonTextTrans2 = tryButtonTextTrans.FindChild( "text" );

			m_tryButtonTMP2 = tryButtonTextTrans2.GetComponent< TextMeshPro >();
			UtilityLib.ChangeText( m_tryButtonTMP2, Translator.Translate( Translator.WordType.DAILY6 ) );
			m_TMPList.Add( m_tryButtonTMP2 );

			MeshRenderer textMesh = tryButtonTextTrans.GetComponent< MeshRenderer >();

			tryButton.HoverOffDeleg = () => {
				tryButtonTextTrans.localPosition = new Vector3( 0.0f, 5.0f, 0.0f );
				textMesh.enabled = true;
			};

			tryButton.HoverOverDeleg = () => {
				tryButtonTextTrans.localPosition = new Vector3( 0.0f, -3.48f, 0.0f );
				textMesh.enabled = false;
			};

			m_errorObj.SetActive( false );
		}

		// The loading overlay covers the connection check; _UpdateScene closes it once the check
		// ends.
		if ( GameParam.IsCheckingInternet ) {
			TransitionAnimationManager.CreateLoadingScreen( null, false, "Loading" );
			m_isLoadingShown = true;
		}
	
		// A held black screen from the previous scene is faded out here.
		if ( TransitionAnimationManager.PreviousAnimation == TransitionAnimationManager.TransitionTypes.BLACK_HOLD ) {
			TransitionAnimationManager.StartTransition( TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT );
		}

		// Rewards already completed: the intro is skipped.
		if ( hasCompleteDailyRewards ) {
			m_firstObj.SetActive( false );
		}

		// Runs the OK press without waiting for the user. Offline, this only shows the error
		// panel; once rewards are completed, it goes straight to the grid.
		if ( !GameParam.IsInternetAvailable || hasCompleteDailyRewards ) {
			_OnOkButtonPress();
		}
	}

	/// <summary>
	/// Reports success only when the root, intro and grid objects were all found.
	/// </summary>
	protected override bool _HasInitializeScene() {
		if ( UtilityLib.CheckIfOneIsNull( m_rootObj, m_firstObj, m_secondObj ) ) {
			return false;
		}

		return true;
	}

	/// <summary>
	/// Called every frame.
	/// </summary>
	protected override void _UpdateScene( float dt ) {
		if ( m_isLoadingShown && !GameParam.IsCheckingInternet ) {
			m_isLoadingShown = false;
			TransitionAnimationManager.CloseLoadingScreen();
		}
		// Runs only after the connection check has finished while the error panel is showing. When
		// the connection is back, the panel is hidden: a completed run moves on to the grid,
		// otherwise the intro stays for the user to press OK.
		if ( !GameParam.IsCheckingInternet && m_errorObj != null && m_okButton != null && m_errorObj.activeSelf ) {
			TransitionAnimationManager.CloseLoadingScreen();

			if ( GameParam.IsInternetAvailable ) {
				m_errorObj.SetActive( false );

				if ( DataManager.Instance.HasCompletedDailyRewards ) {
					_OnOkButtonPress();
				}
			}
		}
	}

	// -= Private Member Methods =-
	private void _OnOkButtonPress() {
		// Offline, the error panel is shown and nothing else changes, so the intro and grid stay
		// as they were.
		if ( !GameParam.IsInternetAvailable ) {
			m_errorObj.SetActive( true );
			return;
		}

		if ( SoundManager.Instance != null ) {
			SoundManager.Instance.PlaySFX( SoundManager.SfxID.Confirm );
		}

		m_firstObj.SetActive( false );
		m_secondObj.SetActive( true );

		// Starts the unlock chain that ends in _OnFinishAnim. With no matching cell, the grid
		// stays up and the chain never starts.
		if ( m_unlockAnim != null ) {
			m_unlockAnim.Resume();
		}
	}

	/// <summary>
	/// Plays the confirm sound, then leaves through _OnExitScene, which plays it again.
	/// </summary>
	private void _OnTryAgainButtonPress() {
		if ( SoundManager.Instance != null ) {
			SoundManager.Instance.PlaySFX( SoundManager.SfxID.Confirm );
		}

		_OnExitScene();
	}

	/// <summary>
	/// Does nothing without a SceneManager. Otherwise it flags a reset, saves data, turns the UI
	/// manager off, and leaves the scene only when the black fade-in completes.
	/// </summary>
	private void _OnExitScene() {
		if ( SceneManager.Instance == null ) {
			return;
		}
		
		GameParam.WillReset = true;

		if( DataManager.Instance != null ) {
			DataManager.Instance.SaveToDevice();
		}

		UIManager.IsActive = false;

		TransitionAnimationManager.StartTransition( TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN, () => {
			SceneManager.Instance.ExitCurrentScene();
		});

		if ( SoundManager.Instance != null ) {
			SoundManager.Instance.PlaySFX( SoundManager.SfxID.Confirm );
		}
	}

	/// <summary>
	/// End of the unlock chain: hides the grid and frame, then either grants the stored reward
	/// under the reward popup or, on the last day, shows the final popup.
	/// </summary>
	private void _OnFinishAnim() {
		if ( m_secondObj != null ) {
			m_secondObj.SetActive( false );
		}

		if ( m_frameObj != null ) {
			m_frameObj.SetActive( false );
		}

		if ( !m_isLast ) {
			if ( m_thirdObj != null ) {
				m_thirdObj.SetActive( true );
			}

			if ( m_deleg != null ) {
				m_deleg();
			}
		} else {
			if ( m_fourthObj != null ) {
				m_fourthObj.SetActive( true );
			}

			if ( DataManager.Instance != null ) {
				DataManager.Instance.HasCompletedDailyRewards = true;
			}
		}

		if ( DatabaseManager.Instance != null ) {
			// Records that today's daily reward was received. The time string below uses local
			// time in the current culture's format.
			DatabaseManager.Instance.SetIntegerValue( DatabaseManager.IntBoolID.HAS_RECEIVED_DAILY, true );
			DateTime time = DateTime.Now;
			DatabaseManager.Instance.SetStringValue( DatabaseManager.StringID.DATE_TIME, time.ToString() );
		}

		// Clears the new-day flag so the scene is not offered again until it is set elsewhere.
		GameParam.IsNewDayRewards = false;
		GameParam.WillReset = true;
	}
}
