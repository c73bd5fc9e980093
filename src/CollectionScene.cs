/*
 * Builds the collection progress screen and runs sharing of that screen to Twitter and Facebook.
 * On start it loads the root prefab, localizes labels, wires buttons and registers Twitter and
 * Facebook result handlers. It then unlocks Halloween big CGs when costume counts qualify, and
 * fills three progress bars (visited characters, CGs, notes) plus a star rating and the cafe name.
 * The progress clip objects are stored in m_clipObjs; pausing hides them and unpausing shows them
 * again and recomputes all counts. Share buttons first capture a screenshot, call themselves
 * again, then drive login/upload/post, with later steps continued by the callback handlers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PRIRORA;
using PRIRORA.UI;
using Twitter;
using Facebook.MiniJSON;

/// <summary>
/// A scene driven through the base Scene overrides; state is held in m_rootObj, m_screenShot and
/// the three-slot m_clipObjs array declared at the bottom.
/// </summary>
public class CollectionScene : Scene
{		
	//====================================================================
	// CONST
	//====================================================================
	private const float CLIP_MIN_LOCAL_XPOS = 38.0f;
	/// <summary>
	/// Local X range for a progress clip: 0% progress puts the clip at 38 and 100% at 324, a travel
	/// of 286 units.
	/// </summary>
	private const float CLIP_MAX_LOCAL_XPOS = 324.0f;

		
	//====================================================================
	// PRIVATE
	//====================================================================
	//===================================================================================
	protected override void _InitializeScene(params object[] param)
	{
		// Logged before the prefab lookup, so the screen view is recorded even when the root fails
		// to load.
		if(GoogleAnalyticsV3.instance != null)
			GoogleAnalyticsV3.instance.LogScreen("Collections/Progress Screen");
		
		//--------------------------------
		// retrieve resource
		m_rootObj = ResourceLoader.GetResource(PrefabID.CollectionRoot, false);
		// Returning here leaves m_rootObj null, so _HasInitializeScene keeps reporting false and
		// the fade-out is never started.
		if(m_rootObj == null)
			return;
				
		//--------------------------------------------
		// localization
		UtilityLib.ChangeText(m_rootObj.transform.FindChild("UPPER_CENTER/text"), 
			Translator.Translate(Translator.WordType.MENU6));		
			
		UtilityLib.ChangeText(m_rootObj.transform.FindChild("MIDDLE_CENTER/senpai/text"), 
			Translator.Translate(Translator.WordType.SENPAI));							
			
		UtilityLib.ChangeText(m_rootObj.transform.FindChild("MIDDLE_CENTER/cg/text"), 
			Translator.Translate(Translator.WordType.CG));									
		
		UtilityLib.ChangeText(m_rootObj.transform.FindChild("MIDDLE_CENTER/notes/text"), 
			Translator.Translate(Translator.WordType.NOTES));										
		
		//--------------------------------
		// update everyone's position
		UILib.AutoPositionOnScreen(m_rootObj.transform);
		
		//--------------------------------
		// BACKGROUND POSITION 
		Transform bg = 		m_rootObj.transform.FindChild("bg");
		// Scales the background so its world-space size matches the screen size in pixels.
		bg.SetLossyScale(new Vector3(Screen.width, Screen.height, 1.0f));
		
		//--------------------------------
		// initialize variables
		m_clipObjs = new GameObject[3];

		//--------------------------------
		// BACK BUTTON
		Transform backBtn = 	m_rootObj.transform.FindChild("UPPER_LEFT/back button");
		
		// Each button below is optional; a missing transform simply leaves that control unwired.
		if(backBtn != null)
		{
			UIButton btn = UILib.AddDefaultButton(backBtn, _OnExitScene, true);	
			btn.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, 
				ResourceLoader.GetResource(SVGAssetID.BackButtonPress), null);
		}
		
		//--------------------------------
		// TWITTER BUTTON
		Transform twitterBtn = 	m_rootObj.transform.FindChild("LOWER_CENTER/twitter button");
		
		if(twitterBtn != null)
		{
			UIButton btn = UILib.AddDefaultButton(twitterBtn, _OnTwitterButtonPress, true);	
			btn.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, 
				ResourceLoader.GetResource(SVGAssetID.TwitterButtonPress), null);
		}	
		
		//--------------------------------
		// FB BUTTON
		Transform fbBtn = 	m_rootObj.transform.FindChild("LOWER_CENTER/fb button");
		
		if(fbBtn != null)
		{
			UIButton btn = UILib.AddDefaultButton(fbBtn, _OnFBButtonPress, true);	
			btn.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, 
				ResourceLoader.GetResource(SVGAssetID.FBButtonPress), null);
		}	
		
		//--------------------------------
		// CHANGE NAME BUTTON
		Transform changeBtn = 	m_rootObj.transform.FindChild("MIDDLE_CENTER/change button");
		
		if(changeBtn != null)
		{
			// Opens the name-change child scene; the new name appears when _UnpauseScene calls
			// _UpdateData again.
			UIButton btn = UILib.AddDefaultButton(changeBtn, _OnShowChangeNameButtonPress, true);	
			btn.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, 
				ResourceLoader.GetResource(SVGAssetID.ChangeButtonPress), null);
		}			
		
		//--------------------------------		
		Transform senpaiRoot =	m_rootObj.transform.FindChild("MIDDLE_CENTER/senpai");
		// The senpai info button is wired here, while the CG and notes info buttons are wired
		// inside _UpdateData.
		if(senpaiRoot != null)
		{			
			Transform senpaiBtn = senpaiRoot.FindChild("info button");		
			if(senpaiBtn != null)
			{
				UIButton btn = UILib.AddDefaultButton(senpaiBtn, _OnShowSenpaiInfoButtonPress, true);	
				btn.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, 
					ResourceLoader.GetResource(SVGAssetID.CollectionViewButtonPress), null);
			}
		}
			
		//--------------------------------
		_CheckHalloweenUnlock();	
		
		//--------------------------------
		_UpdateData();	
		
		//--------------------------------
		if(FacebookManager.Instance != null)
			FacebookManager.Instance.SetFBDelegate(_FBCallback);			
		
		// Registers handlers so the results of share flows started by the Twitter and Facebook
		// buttons come back into this scene.
		if(TwitterManager.Instance != null)
			TwitterManager.Instance.SetTwitterCallback(_TwitterCallback);	
	}

	//===================================================================================
	protected override bool _HasInitializeScene()
	{
		// Wait until everything is there
		if(UtilityLib.CheckIfOneIsNull(m_rootObj))
			return false;

		// HANDLE TRANSITION
		TransitionAnimationManager.StartTransition(
			TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT, null);	
				
		// Reached only once m_rootObj exists, so the fade-out reveals a fully built screen.
		return true;
	}
	
	//===================================================================================
	protected override void _UpdateScene(float dt)
	{					
	}
		
	//===================================================================================
	protected override void _PauseScene()
	{	
		// Null until _InitializeScene creates the array; slots stay null for any section whose
		// clip was not found.
		if(m_clipObjs != null)
		{
			// The clips are MeshRenderers given sorting order 150 in _UpdateData; they are
			// deactivated while the scene is paused and restored on unpause.
			foreach(GameObject clipObj in m_clipObjs)
				clipObj.SetActive(false);
		}
	}
	
	//===================================================================================
	protected override void _UnpauseScene()
	{		
		if(m_clipObjs != null)
		{
			foreach(GameObject clipObj in m_clipObjs)
				clipObj.SetActive(true);
		}
				
		// Recomputes every count so changes made while paused, such as a new cafe name or newly
		// seen CGs, show at once.
		_UpdateData();
		
		// RE-ACTIVATE UI
		UIManager.IsActive = true;		
		
		// A fade-out is started only when no transition animation is recorded as previous.
		if(TransitionAnimationManager.PreviousAnimation == TransitionAnimationManager.TransitionTypes.NONE)
			TransitionAnimationManager.StartTransition(TransitionAnimationManager.TransitionTypes.BLACK_FADE_OUT, null);
	}	
	
	//===================================================================================
	private void _CheckHalloweenUnlock()
	{
		// CHECK BIG CG UNLOCK
		bool is1929Unlocked = 	DataManager.Instance.HasUnlockedBigCG(3);
		// Big CGs 3 and 4 are the two rewards granted by this method; if both are already unlocked
		// the costume scan is skipped.
		bool is2330Unlocked = 	DataManager.Instance.HasUnlockedBigCG(4);
		
		// IF BOTH IS UNLOCKED, THEN NOTHING TO DO HERE
		if(is1929Unlocked && is2330Unlocked)
			return;
		
		int charIndex = 0;
		
		int uniqueUnlockCount = 0;
		int repeatUnlockCount = 0;
		
		// Scans indices 0 to 31 only; the switch sorts them into two fixed groups of 16 each.
		for(charIndex = 0; charIndex < 32; charIndex++)
		{
			// Every index in the loop range appears in exactly one of the two case lists, so each
			// unlocked costume is counted once.
			switch(charIndex)
			{
			// UNIQUES
			case 5:
			case 7:
			case 9:
			case 10:
			case 13:
			case 14:
			case 15:
			case 16:
			case 17:
			case 21:
			case 23:
			case 24:
			case 25:
			case 26:
			case 30:
			case 31:
				// Counts toward big CG 3; the second argument is always true in this method.
				if(HalloweenData.IsCostumeUnlocked(charIndex, true))
					uniqueUnlockCount++;
				break;
				
			//--------------------------------------
			// SAME COSTUMES
			case 0:
			case 1:
			case 2:
			case 3:
			case 4:
			case 6:
			case 8:
			case 11:
			case 12:
			case 18:
			case 19:
			case 20:
			case 22:
			case 27:
			case 28:
			case 29:
				// Counts toward big CG 4.
				if(HalloweenData.IsCostumeUnlocked(charIndex, true))
					repeatUnlockCount++;
				break;
			}
		}
		
		// CHECK IF UNLOCKED
		if(uniqueUnlockCount == 16)
			DataManager.Instance.UnlockBigCG(3);
		
		// Each reward needs all 16 of its group; the two checks are independent, so one may be
		// granted while the other was already unlocked.
		if(repeatUnlockCount == 16)
			DataManager.Instance.UnlockBigCG(4);
	}
	
	//===================================================================================
	private void _UpdateData()
	{
		//--------------------------------------------
		// SENPAI CLIP
		Transform senpaiRoot = m_rootObj.transform.FindChild("MIDDLE_CENTER/senpai");
		// Senpai bar: fraction of characters with at least one visit.
		if(senpaiRoot != null)
		{								
			// GET SENPAI DATA			
			float unlockCount = 0;
			
			// The numerator comes from EffectiveCharacterClassList, while the denominator is the
			// count of EffectiveCharacterList.
			foreach(var character in CharacterManager.Instance.EffectiveCharacterClassList)
			{
				if(character != null && character.VisitCount > 0)
					unlockCount++;
			}
			
			// Example: 4 visited out of 10 gives 0.4, and the clip X becomes 286 * 0.4 + 38 =
			// 152.4.
			float progress = unlockCount / CharacterManager.Instance.EffectiveCharacterList.Count;
			
			// UPDATE TEXT			
			UtilityLib.ChangeText(senpaiRoot.FindChild("count"), 
				((int)unlockCount).ToString() +"/"+ CharacterManager.Instance.EffectiveCharacterList.Count.ToString());		
			
			// UPDATE CLIP	
			float clipLocalXPos = (CLIP_MAX_LOCAL_XPOS - CLIP_MIN_LOCAL_XPOS) * progress + CLIP_MIN_LOCAL_XPOS;	
			Transform clipTransform = senpaiRoot.FindChild("clip");
			
			// SET THE SENPAI PROGRESS CLIP TO BE VIEWABLE
			if(clipTransform != null)
			{
				clipTransform.gameObject.SetActive(true);
				
				MeshRenderer renderer = clipTransform.GetComponent<MeshRenderer>();
				renderer.sortingLayerName = "Default";
				// Forces the clip onto the Default layer at order 150 each time it is refreshed.
				renderer.sortingOrder = 150;
					
				// Only X reflects progress; Y and Z are fixed values.
				clipTransform.localPosition = new Vector3(clipLocalXPos, -23.9f, -1.0f);
				
				// Stored so _PauseScene and _UnpauseScene can hide and show this clip.
				m_clipObjs[0] = clipTransform.gameObject;
			}
		}
				
		//--------------------------------------------
		// BIG CG CLIP
		Transform cgRoot = m_rootObj.transform.FindChild("MIDDLE_CENTER/cg");
		// CG bar: counts birthday CGs, base CGs, second CGs, the outfit reward and six big CGs
		// against a total.
		if(cgRoot != null)
		{										
			// SET INSIDE THE PROGRESS BUTTON
			Transform cgBtn = cgRoot.FindChild("info button");		
			if(cgBtn != null)
			{
				// Wired here, so this runs on initialization and again on every unpause.
				UIButton btn = UILib.AddDefaultButton(cgBtn, _OnShowCGButtonPress, true);	
				btn.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, 
					ResourceLoader.GetResource(SVGAssetID.CollectionViewButtonPress), null);
			}
			
			// GET CATEGORY SUCCESS
			float cgCategorySuccess = 0;
			
			// GET CATEGORY TOTAL
			float cgCategoryTotal = 0;
			
			// Set when character index 23 counts a birthday CG; this decides whether index 24 can
			// count one without its own list entries.
			bool hasBirthdayOnNYDay = false;
			
			foreach(var character in CharacterManager.Instance.EffectiveCharacterClassList)
			{
				if(character != null)
				{					
					// ADD COUNT TO BDAY CG IF VISITED
					try
					{
						// Birthday CGs add only to the success side in this loop.
						if(	DatabaseManager.Instance != null &&
							GameDatabase.CHAR_BIRTHDAY_CG != null && 
							DatabaseManager.Instance.GetCanSeeBdayCG(character.CharacterIndex)
							)
						{
							// A character with birthday CG entries counts one. Index 24 without
							// entries counts only if index 23 was not counted earlier in this same
							// loop, so the result depends on list order.
							if(GameDatabase.CHAR_BIRTHDAY_CG[character.CharacterIndex].Count > 0)
							{
								cgCategorySuccess++;
								if(character.CharacterIndex == 23)
									hasBirthdayOnNYDay = true;
							}
							else if(	
									character.CharacterIndex == 24 &&
									!hasBirthdayOnNYDay
								)
							{
								cgCategorySuccess++;
							}
						}
					}					
					catch(System.Exception e)
					{
						// The exception is logged and the loop goes on, so base and second CG
						// counting still runs for this character.
						Debug.LogError(e);
					}
						
					// ADD COUNT TO BASE CG
					if(character.CGNum == 1)
					{
						if(character.IsCGUnlocked(0))
							cgCategorySuccess++;							
						
						// CGNum of exactly 1 means one base CG; any other value is treated as two.
						cgCategoryTotal++;	
					}
					else
					{
						if(character.IsCGUnlocked(0))
							cgCategorySuccess++;
						
						if(character.IsCGUnlocked(1))
							cgCategorySuccess++;
						
						cgCategoryTotal += 2.0f;	// SINCE TWO BASE CG
					}	
					
					// ADD COUNT TO SECOND
					if(character.HasSecondCG(0))
					{
						// Each of the two optional second CGs adds to the total only if the
						// character has it.
						cgCategoryTotal++;
						
						if(character.IsSecondCGUnlocked(0))
							cgCategorySuccess++;
					}
					
					if(character.HasSecondCG(1))
					{
						cgCategoryTotal++;
						
						if(character.IsSecondCGUnlocked(1))
							cgCategorySuccess++;
					}
				}
			}
						
			// The total side for birthday CGs is taken from the length of
			// CGScene.m_realIndexArray3 rather than from the loop.
			if(CGScene.m_realIndexArray3 != null)
				cgCategoryTotal += CGScene.m_realIndexArray3.Length;	
			
			// OUTFITS
			int ccCount = 0;
			// Counts characters whose special outfit state for slot 0 is above zero.
			foreach(int i in CharacterManager.Instance.EffectiveCharacterList)
			{
				if(DataManager.Instance.GetSpecialOutfitState(i, 0) > 0)
					ccCount++;
			}
			
			// The outfit reward counts as achieved at 28 or more such characters, or always in a
			// cheat build.
			bool ccUnlocked = ccCount >= 28;
			if(GameParam.IsCheatBuild)
				ccUnlocked = true;
			
			if(ccUnlocked)
				cgCategorySuccess++;
			
			// Example: a character with CGNum 1 and one second CG adds 2 to the total; with the
			// outfit entry, the six big CGs and three birthday entries, the total would be 2 + 1 +
			// 6 + 3 = 12.
			cgCategoryTotal++;
			
			// HALLOWEEN
			if(DatabaseManager.Instance != null)
			{
				// Big CG IDs 1 to 6, each adding one to the total; skipped entirely when
				// DatabaseManager.Instance is null.
				for(int i = 1; i < 7; i++)
				{
					if(DataManager.Instance.HasUnlockedBigCG(i))
						cgCategorySuccess++;
					
					cgCategoryTotal++;
				}
			}
			
			// GET PROGRESS			
			float progress = (float)cgCategorySuccess / cgCategoryTotal;	

			
			// UPDATE TEXT	
			UtilityLib.ChangeText(cgRoot.FindChild("count"), 
				((int)cgCategorySuccess).ToString() +"/"+ UnityEngine.Mathf.RoundToInt(cgCategoryTotal).ToString());		
			
			// UPDATE CLIP	
			float clipLocalXPos = (CLIP_MAX_LOCAL_XPOS - CLIP_MIN_LOCAL_XPOS) * progress + CLIP_MIN_LOCAL_XPOS;	
			// The total is shown via Mathf.RoundToInt, while the success count is truncated with
			// an int cast.
			Transform clipTransform = cgRoot.FindChild("clip");
			
			// SET THE BIG CG PROGRESS CLIP TO BE VIEWABLE
			if(clipTransform != null)
			{
				clipTransform.gameObject.SetActive(true);
				
				MeshRenderer renderer = clipTransform.GetComponent<MeshRenderer>();
				renderer.sortingLayerName = "Default";
				renderer.sortingOrder = 150;
					
				clipTransform.localPosition = new Vector3(clipLocalXPos, -23.9f, -1.0f);
				
				// Slot 1 holds the CG clip for pause handling.
				m_clipObjs[1] = clipTransform.gameObject;
			}	
		}
		
		//--------------------------------------------
		// NOTES CLIP
		Transform notesRoot = m_rootObj.transform.FindChild("MIDDLE_CENTER/notes");
		// Notes bar: fraction of characters whose InterestLevel is above 1.
		if(notesRoot != null)
		{									
			// SET INSIDE THE PROGRESS BUTTON
			Transform notesBtn = notesRoot.FindChild("info button");		
			if(notesBtn != null)
			{
				UIButton btn = UILib.AddDefaultButton(notesBtn, _OnShowNotesButtonPress, true);	
				btn.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, 
					ResourceLoader.GetResource(SVGAssetID.CollectionViewButtonPress), null);
			}
			
			// GET NOTES DATA			
			float unlockCount = 0;
			
			foreach(var character in CharacterManager.Instance.EffectiveCharacterClassList)
			{
				if(character != null && character.InterestLevel > 1)
					unlockCount++;
			}	
			
			// Same denominator as the senpai bar; e.g. 3 of 12 gives 0.25 and clip X = 286 * 0.25
			// + 38 = 109.5.
			float progress = unlockCount / CharacterManager.Instance.EffectiveCharacterList.Count;
						
			// UPDATE TEXT			
			UtilityLib.ChangeText(notesRoot.FindChild("count"), 
				((int)unlockCount).ToString() +"/"+ CharacterManager.Instance.EffectiveCharacterList.Count.ToString());		
			
			// UPDATE CLIP	
			float clipLocalXPos = (CLIP_MAX_LOCAL_XPOS - CLIP_MIN_LOCAL_XPOS) * progress + CLIP_MIN_LOCAL_XPOS;	
			Transform clipTransform = notesRoot.FindChild("clip");
			
			// SET THE NOTES PROGRESS CLIP TO BE VIEWABLE
			if(clipTransform != null)
			{
				clipTransform.gameObject.SetActive(true);
				
				MeshRenderer renderer = clipTransform.GetComponent<MeshRenderer>();
				renderer.sortingLayerName = "Default";
				renderer.sortingOrder = 150;
					
				clipTransform.localPosition = new Vector3(clipLocalXPos, -23.9f, -1.0f);
				
				// Slot 2 holds the notes clip for pause handling.
				m_clipObjs[2] = clipTransform.gameObject;
			}
		}
		
		//--------------------------------------------
		// COMPLETION STAR				
		Transform starRoot = m_rootObj.transform.FindChild("MIDDLE_CENTER/star root");
		// Star rating from the average of InterestLevel + 1 across characters.
		if(starRoot != null)
		{
			float starLevelFull = 0.0f;
			
			foreach(var character in CharacterManager.Instance.EffectiveCharacterClassList)
			{
				if(character != null)		
					starLevelFull += character.InterestLevel + 1;
			}		
			
			// Example: interest levels 1, 2 and 3 give (2 + 3 + 4) / 3 = 3, so stars 0, 1 and 2
			// are shown. Mathf.RoundToInt sends an exact .5 to the even neighbour.
			int starLevelFloor = Mathf.RoundToInt(starLevelFull / CharacterManager.Instance.EffectiveCharacterList.Count);

			// Looks up five children named "0" to "4" and shows those below the rounded level.
			for(int i = 0; i < 5; i++)
				starRoot.FindChild(i.ToString()).SafeSetActive(i < starLevelFloor);
		}

		//--------------------------------
		// NAME				
		if(Translator.APP_LANGUAGE == GameParam.Language.SPANISH)
		{
			// In Spanish the translated cafe word comes before the stored name; every other
			// language puts it after.
			UtilityLib.ChangeText(
					m_rootObj.transform.FindChild("MIDDLE_CENTER/cafe name textMesh"),
					Translator.Translate(Translator.WordType.CAFE) + " " +
					DataManager.Instance.Get(DataManager.DataID.CafeName).ToString());
		}
		else
		{
			UtilityLib.ChangeText(
					m_rootObj.transform.FindChild("MIDDLE_CENTER/cafe name textMesh"),
					DataManager.Instance.Get(DataManager.DataID.CafeName).ToString()  + 
					" " + Translator.Translate(Translator.WordType.CAFE));			
		}
		
		UtilityLib.ChangeText(m_rootObj.transform.FindChild("MIDDLE_CENTER/text"), 
			Translator.Translate(Translator.WordType.COLLECTION2));		
	}
	
	//===================================================================================
	void _OnShowChangeNameButtonPress()
	{		
		if(SceneManager.Instance != null)		
		{
			// Opens a name-change child scene with two translated texts and no result delegate.
			SceneManager.Instance.SetCurrentSceneChild<GenericScene>(
				GenericScene.SetupType.NAME_CHANGE, 
				Translator.Translate(Translator.WordType.EXTRA73),
				Translator.Translate(Translator.WordType.NAME1),
				null);
		}
	}
	
	//===================================================================================
	void _OnShowSenpaiInfoButtonPress()
	{				
		// DISABLE PARENT UI
		UIManager.IsActive = false;

		// TRANSITION
		TransitionAnimationManager.StartTransition(
			TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN,
			delegate 
			{					
				// The flags are set before this scene is exited, inside the fade-in completion
				// callback.
				if(SceneManager.Instance != null)		
				{
					GameParam.IsFromCollections = true;
					GameParam.WillCloseMenu = true;
					
					// This scene is exited first and the senpai scene is then set as a child,
					// unlike the CG and notes buttons, which leave this scene in place.
					SceneManager.Instance.ExitCurrentScene();
					SceneManager.Instance.SetCurrentSceneChild<SenpaiScene>();
				}
			});
	}		
	
	//===================================================================================	
	private void _OnShowCGButtonPress()
	{				
		// DISABLE PARENT UI
		UIManager.IsActive = false;
		
		// TRANSITION
		TransitionAnimationManager.StartTransition(
			TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN,
			delegate 
			{					
				if(SceneManager.Instance != null)		
				{
					// This scene is not exited here, so the unpause path can later restore the
					// clips and refresh the counts.
					SceneManager.Instance.SetCurrentSceneChild<CGScene>();
				}
			});
	}
	
	//===================================================================================	
	private void _OnShowNotesButtonPress()
	{				
		// DISABLE PARENT UI
		UIManager.IsActive = false;
		
		// TRANSITION
		TransitionAnimationManager.StartTransition(
			TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN,
			delegate 
			{					
				if(SceneManager.Instance != null)		
				{
					SceneManager.Instance.SetCurrentSceneChild<NotesScene>();
				}
			});
	}
	
	//===================================================================================
	public override void OnDeviceBackButtonPress()
	{
		// The hardware back button goes through the same exit path as the on-screen back button.
		if(SoundManager.Instance != null)
			SoundManager.Instance.PlaySFX(SoundManager.SfxID.Cancel);	
		
		_OnExitScene();
	}

	//===================================================================================
	private void _OnExitScene()
	{
		//-------------------------------------------
		// LOCK UI
		UIManager.IsActive = false;	
				
		//--------------------
		// Handle Transition
		TransitionAnimationManager.StartTransition(
			TransitionAnimationManager.TransitionTypes.BLACK_FADE_IN,
			delegate 
			{
				// Exit happens only after the fade-in finishes; UIManager.IsActive stays false
				// until then, so no further presses are handled.
				if(SceneManager.Instance != null)
					SceneManager.Instance.ExitCurrentScene();
			});
			
		if(SoundManager.Instance != null)
			SoundManager.Instance.PlaySFX(SoundManager.SfxID.Cancel);	
	}
		
	//===================================================================================
	private void _PopupResult(string result)
	{
		// Receives the string returned by the TWITTER_LOGIN popup, passes it to CallTwitterLogin
		// and shows a loading screen while that runs.
		if(TwitterManager.Instance != null)
		{
			TwitterManager.Instance.CallTwitterLogin(result);
			TransitionAnimationManager.CreateLoadingScreen(null, false, "Loading");
		}
	}

	//===================================================================================
	private void _OnTwitterButtonPress()
	{
		//--------------------------------
		// IF SCREENSHOT WASN'T TAKEN YET, 
		//	SCREENSHOT AND RECALL THIS AFTER.
		if(m_screenShot == null)
		{	
			// Two-pass flow: the first press disables UI and captures a screenshot, and the
			// callback calls this method again with m_screenShot set.
			UIManager.IsActive = false;
			
			UILib.CreateScreenshot((Texture2D texture) => 
			{
				m_screenShot = texture;
				// This re-entry takes the else branch because m_screenShot was set on the line
				// above.
				_OnTwitterButtonPress();
				
				UIManager.IsActive = true;
			});
		}
		else
		{
			if(TwitterManager.Instance == null)
				return;
			
			//--------------------------------
			// AUTHENTICATION
			if(DataManager.Instance != null)			
			{
				// Restores saved Twitter credentials before checking HasTwitterUserInfo, so a user
				// who logged in earlier skips authentication.
				TwitterManager.Instance.LoadTwitterUserInfo(
					DataManager.Instance.Get(DataManager.DataID.TwitUserID).ToString(),
					DataManager.Instance.Get(DataManager.DataID.TwitScreenName).ToString(),
					DataManager.Instance.Get(DataManager.DataID.TwitToken).ToString(),
					DataManager.Instance.Get(DataManager.DataID.TwitTokenSecret).ToString());
			}
			
			//--------------------------------
			if(TwitterManager.Instance.HasTwitterUserInfo())
			{
				// The upload uses UICamera.Instance.Screenshot encoded as PNG; its result arrives
				// in _TwitterCallback as UPLOAD_MEDIA.
				TwitterManager.Instance.CallUploadMedia(UICamera.Instance.Screenshot.EncodeToPNG());				
			}
			else
			{
				// Without user info, authentication starts; this can lead to SHOW_AUTH_POPUP in
				// _TwitterCallback.
				TwitterManager.Instance.CallTwitterAuthentication();
			}

			// Hides the progress clips while the loading screen and any popups are shown.
			this._PauseScene();
			TransitionAnimationManager.CreateLoadingScreen(null, false, "Loading");
		}
	}
		
	//===================================================================================
	void _TwitterCallback(TwitterCallbackType type, TwitterCallbackState state, string message)
	{
		// On failure the incoming message is replaced by a generic translated error before it is
		// shown and logged.
		if(state == TwitterCallbackState.FAILED)
		{
			//-------------------------------------
			// error with transaction
			
			message = Translator.Translate(Translator.WordType.EXTRA13);
			
			if(SceneManager.Instance != null)
			{
				SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.GENERIC_ONE, 
					Translator.Translate(Translator.WordType.ERROR), message);
			}
			
			Debug.LogError(message);
			return;
		}
		
		switch(type)
		{		
		case TwitterCallbackType.LOGIN_USING_PIN:

			//-------------------------------
			// SAVE LOGIN RESULT
			if(DataManager.Instance != null)
			{
				// Saves the new credentials so the next press restores them and goes straight to
				// upload.
				DataManager.Instance.Save(DataManager.DataID.TwitUserID, TwitterManager.Instance.UserID);
				DataManager.Instance.Save(DataManager.DataID.TwitScreenName, TwitterManager.Instance.ScreenName);
				DataManager.Instance.Save(DataManager.DataID.TwitToken, TwitterManager.Instance.Token);
				DataManager.Instance.Save(DataManager.DataID.TwitTokenSecret, TwitterManager.Instance.TokenSecret);	
			}
			
			// After login the flow goes on to the media upload, just like the direct path in
			// _OnTwitterButtonPress.
			TwitterManager.Instance.CallUploadMedia(UICamera.Instance.Screenshot.EncodeToPNG());
			TransitionAnimationManager.CreateLoadingScreen(null, false, "Loading");
			break;
			
		case TwitterCallbackType.SHOW_AUTH_POPUP:
			if(SceneManager.Instance != null)
			{
				// Opens a login popup whose result goes to _PopupResult.
				SceneManager.Instance.SetCurrentSceneChild<GenericScene>(
					GenericScene.SetupType.TWITTER_LOGIN, 
					Translator.Translate(Translator.WordType.ETC9),
					Translator.Translate(Translator.WordType.ETC10), 
					(GenericScene.ResultDeleg)_PopupResult);
			}
			break;
		
		case TwitterCallbackType.UPLOAD_MEDIA:
			
			// The upload response is parsed as a JSON object; a parse failure or non-object leaves
			// dict null and nothing is posted.
			var dict = Json.Deserialize(message) as Dictionary<string,object>;

			if(dict != null)
			{
				foreach(var key in dict.Keys)
				{
					if(key == "media_id_string")
					{
						// Posts the fixed share text together with the uploaded media ID; the loop
						// stops at the first matching key.
						TwitterManager.Instance.CallPostTweet("Look at my progress! #NoticeMeSenpai! https://play.google.com/store/apps/details?id=com.solrario.NoticeMeSenpai", (string)dict[key]);
						break;
					}
				}
			}
			
			break;
			
		// A successful post shows a translated success message.
		case TwitterCallbackType.TWEET:
			
			if(SceneManager.Instance != null)
			{
				SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.GENERIC_ONE, 
					Translator.Translate(Translator.WordType.SUCCESS), Translator.Translate(Translator.WordType.EXTRA17));
			}
			
			break;
		}
	}

//===================================================================================
	void _FBCallback(FBCallbackType type, FBCallbackState state, string message)
	{
		// Any state other than SUCCESS is treated as an error and shown with a generic translated
		// message.
		if(state != FBCallbackState.SUCCESS)
		{
			
			//-------------------------------------
			// error with transaction
			
			message = Translator.Translate(Translator.WordType.EXTRA13);
			
			if(SceneManager.Instance != null)
			{
				SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.GENERIC_ONE, 
					Translator.Translate(Translator.WordType.ERROR), message);
			}
			
			Debug.Log(message);
			return;
		}
		
		switch(type)
		{
			case FBCallbackType.LOGIN:
				// After a successful login, publishing runs with the current UICamera screenshot;
				// its success comes back as PUBLISH_POST.
				FacebookManager.Instance.CallFBPublishWithScreenshot(UICamera.Instance.Screenshot);
				break;
			
			case FBCallbackType.PUBLISH_POST:
				if(SceneManager.Instance != null)
				{
					SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.GENERIC_ONE, 
						Translator.Translate(Translator.WordType.SUCCESS), Translator.Translate(Translator.WordType.EXTRA18));
				}

				break;
		}
	}
		
	//===================================================================================
	private void _OnFBButtonPress()
	{
		//--------------------------------
		// IF SCREENSHOT WASN'T TAKEN YET, 
		//	SCREENSHOT AND RECALL THIS AFTER.
		if(m_screenShot == null)
		{	
			UIManager.IsActive = false;
			
			UILib.CreateScreenshot((Texture2D texture) => 
			{
				m_screenShot = texture;
				_OnFBButtonPress();
				
				UIManager.IsActive = true;
			});
		}
		else
		{
			if(FacebookManager.Instance == null)
			{
				return;
			}
			
			// Publishes directly only when the SDK is initialized and the user is already logged
			// in; otherwise a login popup is shown first.
			if(FB.IsInitialized && FB.IsLoggedIn)
			{
				FacebookManager.Instance.CallFBPublishWithScreenshot(UICamera.Instance.Screenshot);
				_PauseScene();
				TransitionAnimationManager.CreateLoadingScreen(null, false, "Loading");
			}
			else
			{
				if(SceneManager.Instance != null)
				{
					SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.FACEBOOK_LOGIN, 
						Translator.Translate(Translator.WordType.ERROR), Translator.Translate(Translator.WordType.ETC7),
						(GenericScene.ResultDeleg)((string result) => { 
								// The popup's result string is ignored; any result starts a
								// Facebook login with these permissions, continued in _FBCallback
								// under LOGIN.
								FacebookManager.Instance.CallFBLogin("publish_actions, user_friends, email, public_profile", false);
								TransitionAnimationManager.CreateLoadingScreen(null, false, "Loading");
						}));
				}
			}
		}
	}
		
		
	//====================================================================
	// OBJECT VARIABLES
	//====================================================================
	private GameObject m_rootObj;
	/// <summary>
	/// Set only by the screenshot callbacks and never cleared here, so only the first share press
	/// in this scene's lifetime captures one. The upload and publish calls read
	/// UICamera.Instance.Screenshot instead of this field.
	/// </summary>
	private Texture2D m_screenShot;		
	
	//--------------------------
	private GameObject[] m_clipObjs;		// 0 - senpai, 1 - cg, 2 - notes
}
