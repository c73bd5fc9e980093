/*
 * Refreshes the cafe scene's visuals after a state change: theme background animations, the
 * ping-pong boat motion, the coffee huffer sprites picked by fill level, and the seated
 * characters, props and event buttons in each cafe area. _UpdateCharactersAndItems is the entry
 * point. It resets shared fields such as m_charTransforms and the birthday button, then calls
 * _CharacterAndItemPlacement, which rebuilds the characters area by area from the cafe's
 * CurrentAreaArray, and _CheckCafeLoveMode, which toggles the glow objects. Character objects in
 * m_senpaiObjects are kept between calls and reloaded only when their prefab changes. The button
 * handlers hide the cafe controls and open an event or interaction HUD, passing m_senpaiObjects
 * along.
 */
using UnityEngine;
using PRIRORA.Animation;
using PRIRORA.UI;
using System;
using System.Collections.Generic;
using Vector3 = UnityEngine.Vector3;
using Quaternion = UnityEngine.Quaternion;
using Object = UnityEngine.Object;
using Random = System.Random;
using SVGAsset = SVGImporter.SVGAsset;

public partial class GameScene : Scene
{
    /// <summary>
    /// Rebuilds the whole cafe view on each refresh. Passing isInit as true suppresses the star pop
    /// that otherwise plays when a huffer sprite changes, so the first build of the scene shows no
    /// effect.
    /// </summary>
    private void _UpdateCharactersAndItems(bool isInit = false)
    {
        m_willReturnSplitButtonParents = 0;

        // Hidden on every refresh; the placement pass shows it again only if a seated character
        // has a birthday today.
        if (m_bdayButtonTrans != null)
            m_bdayButtonTrans.gameObject.SetActive(false);

        // The two theme checks are independent. Each looks for a newBG child and plays its fade
        // animation, and does nothing if that child is absent.
        if (GameManager.Instance.GetCafe.CafeTheme == (int)PrefabID.CAFE_THX)
        {
            Transform maskTrans = m_bgThemeProper.transform.FindChild("newBG");
            if (maskTrans != null)
            {
                Animator newMaskAnim = maskTrans.GetComponent<Animator>();
                newMaskAnim.Play("XmasLightFade");
            }
        }

        if (GameManager.Instance.GetCafe.CafeTheme == (int)PrefabID.CAFE_HLW)
        {
            Transform maskTrans = m_bgThemeProper.transform.FindChild("newBG");
            if (maskTrans != null)
            {
                Animator newMaskAnim = maskTrans.GetComponent<Animator>();
                newMaskAnim.Play("FogFade");
            }
        }

        // The haunted props are looked up by path under every theme, so any background that
        // contains these children gets their animations. A missing path just skips the step.
        Transform hauntedDollTrans = m_bgThemeProper.transform.FindChild("newBG/2/doll-body");
        if (hauntedDollTrans != null)
        {
            Animator newAnim = hauntedDollTrans.GetComponent<Animator>();
            newAnim.Play("HauntedDoll");
        }

        Transform hauntedChairTrans = m_bgThemeProper.transform.FindChild("newBG/3/rocking-chair");
        if (hauntedChairTrans != null)
        {
            Animator newAnim = hauntedChairTrans.GetComponent<Animator>();
            newAnim.Play("RockingChair");
        }

        Transform hauntGhostTrans = m_bgThemeProper.transform.FindChild("newBG/1/ghost1");
        if (hauntGhostTrans != null)
        {
            Animator newAnim = hauntGhostTrans.GetComponent<Animator>();
            newAnim.Play("ghost1");
        }

        // The field is assigned even when the lookup finds nothing, so a theme without sparkleRoot
        // clears the reference left by the previous theme.
        m_sparklingSky = m_bgThemeProper.transform.FindChild("sparkleRoot");
        if(m_sparklingSky != null)
            AnimationLib.AddSparkleAnimations(m_sparklingSky.gameObject, 2f, 3.5f);

        Transform boatRoot = m_bgThemeProper.transform.FindChild("bg_back");
        if (boatRoot != null)
        {
            // GetComponentsInChildren includes boatRoot itself and all deeper descendants. The
            // index i below is therefore the position in that flattened list, not a direct child
            // index.
            m_boatList = boatRoot.GetComponentsInChildren<Transform>();

            if (m_boatList != null)
            {
                // The old ping-pong behaviours are deleted before new ones are made, so repeated
                // refreshes don't stack several motions on the same boat.
                if (m_boatMove != null)
                {
                    for (int i = 0; i < m_boatMove.Count; i++)
                        m_boatMove[i].Delete();
                }
                m_boatMove = new List<AnimationBehavior>();
                for (int i = 0; i < m_boatList.Length; i++)
                {
                    if (m_boatList[i] == boatRoot)
                        continue;

                    if (m_boatList[i] != null)
                    {
                        // Direction alternates by index parity. Odd i gives mult -1; even i gives
                        // i % 2 = 0, which is turned into 1.
                        float time = 1.5f;
                        float mult = i % 2;
                        mult *= -1f;
                        if (mult == 0)
                            mult = 1f;

                        Vector3 destinationAxis = m_boatList[i].localPosition;
                        // Only indices 1 to 3 get a travel distance. Any other index keeps a
                        // destination equal to its start and ping-pongs in place with time 1.5.
                        // Worked: i = 1 moves x by -150 with time 0.1, i = 2 moves it by +60 with
                        // time 1/2*0.5 = 0.25, and i = 3 moves it by -30 with time 1/3, about
                        // 0.33.
                        switch (i)
                        {
                            case 1:
                                time = 0.1f;
                                destinationAxis.x += (mult * 150f);
                                break;
                            case 2:
                                time = 1f / i * 0.5f;
                                destinationAxis.x += (mult * 60f);
                                break;
                            case 3:
                                time = 1f / i;
                                destinationAxis.x += (mult * 30f);
                                break;
                        }

                        // The start point is the boat's current local position, so each motion is
                        // measured from wherever the scene placed that boat.
                        m_boatMove.Add(AnimationLib.PingPongLocalPosGameObject(m_boatList[i].gameObject, m_boatList[i].localPosition, destinationAxis, time));
                    }
                }
            }
        }
        else if(m_boatMove != null && m_boatMove.Count > 0)
        {
            // A theme without bg_back clears any boat motions left from a previous theme, and
            // leaves an empty list behind.
            for (int i = 0; i < m_boatMove.Count; i++)
            {
                m_boatMove[i].Delete();
            }
            m_boatMove = new List<AnimationBehavior>();
        }

        // Cleared before placement. _CharacterAndItemPlacement recreates this list on demand and
        // adds only characters that show a blush.
        m_charTransforms = null;

        if (m_hufferRendA != null)
        {
            SVGAssetID hufferAssetID = SVGAssetID.Size;
            SVGAsset prevAsset = m_hufferRendA.vectorGraphics;
            // The fill ratio picks the huffer art: above 0.8 is dark, at or below 0.1 is light,
            // anything else is medium. Each base ID is offset by the set's CoffeeIndex, so a ratio
            // of 0.9 with CoffeeIndex 2 gives CAFE_HUFFER_DARKA_F + 2.
            float cafeFillRatio = GameManager.Instance.GetCafe.CoffeeSet[0].GetVolume(0) / GameManager.Instance.GetCafe.CoffeeSet[0].FullVolume;
            if (cafeFillRatio > 0.8f)
                hufferAssetID = SVGAssetID.CAFE_HUFFER_DARKA_F +
                                GameManager.Instance.GetCafe.CoffeeSet[0].CoffeeIndex;
            else if (cafeFillRatio <= 0.1f)
                hufferAssetID = SVGAssetID.CAFE_HUFFER_LIGHTA_F +
                                GameManager.Instance.GetCafe.CoffeeSet[0].CoffeeIndex;
            else
                hufferAssetID = SVGAssetID.CAFE_HUFFER_MEDa_F +
                                GameManager.Instance.GetCafe.CoffeeSet[0].CoffeeIndex;

            m_hufferRendA.vectorGraphics = ResourceLoader.GetResource(hufferAssetID);
            // The star pop plays only outside init, and only when the sprite actually changed,
            // meaning the coffee crossed a fill tier or changed index since the last refresh. The
            // star is moved onto the huffer and scaled up to one over 0.5, then snapped back to
            // zero scale so it stays hidden until the next change.
            if (!isInit && prevAsset != m_hufferRendA.vectorGraphics)
            {
                m_starAnimTrans.transform.position = m_hufferRendA.transform.position;
            
                AnimationBehavior anime = AnimationLib.LerpLocalScaleGameObject(m_starAnimTrans.gameObject, Vector3.one, 0.5f);
                anime.onEnd = () =>
                {
                    m_starAnimTrans.transform.localScale = Vector3.zero;
                };
            }
        }

        if (m_hufferRendB != null)
        {
            // The second huffer is shown only for an expanded cafe that has a second coffee set;
            // otherwise its object is hidden. The tier rules are the same as for set 0, reading
            // volume slot 1.
            if (GameManager.Instance.GetCafe.IsCafeExpanded && GameManager.Instance.GetCafe.CoffeeSet[1] != null)
            {
                SVGAssetID hufferAssetID = SVGAssetID.Size;
                SVGAsset prevAsset = m_hufferRendB.vectorGraphics;
                float cafeFillRatio = GameManager.Instance.GetCafe.CoffeeSet[1].GetVolume(1) / GameManager.Instance.GetCafe.CoffeeSet[1].FullVolume;
                if (cafeFillRatio > 0.8f)
                    hufferAssetID = SVGAssetID.CAFE_HUFFER_DARKA_F +
                                    GameManager.Instance.GetCafe.CoffeeSet[1].CoffeeIndex;
                else if (cafeFillRatio <= 0.1f)
                    hufferAssetID = SVGAssetID.CAFE_HUFFER_LIGHTA_F +
                                    GameManager.Instance.GetCafe.CoffeeSet[1].CoffeeIndex;
                else
                    hufferAssetID = SVGAssetID.CAFE_HUFFER_MEDa_F +
                                    GameManager.Instance.GetCafe.CoffeeSet[1].CoffeeIndex;

                m_hufferRendB.vectorGraphics = ResourceLoader.GetResource(hufferAssetID);
                m_hufferRendB.transform.transform.gameObject.SetActive(true);

                if (!isInit && prevAsset != m_hufferRendB.vectorGraphics)
                {
                    // All three huffers share the single m_starAnimTrans. If several sprites
                    // change in one refresh, the last huffer handled decides where the star
                    // appears.
                    m_starAnimTrans.transform.position = m_hufferRendB.transform.position;
                    AnimationBehavior anime = AnimationLib.LerpLocalScaleGameObject(m_starAnimTrans.gameObject, Vector3.one, 0.5f);
                    anime.onEnd = () =>
                    {
                        m_starAnimTrans.transform.localScale = Vector3.zero;
                    };
                }
            }
            else
                m_hufferRendB.transform.transform.gameObject.SetActive(false);
        }
        
        if (m_hufferRendC != null)
        {
            // The third huffer depends on a stored upgrade flag equal to 1, rather than on
            // IsCafeExpanded, and also on a third coffee set existing. It reads volume slot 2.
            if (DatabaseManager.Instance.GetIntegerValue(DatabaseManager.IntBoolID.HAS_UPGRADED_CAFE_2) == 1 && GameManager.Instance.GetCafe.CoffeeSet[2] != null)
            {
              
                SVGAssetID hufferAssetID = SVGAssetID.Size;
                SVGAsset prevAsset = m_hufferRendC.vectorGraphics;
                float cafeFillRatio = GameManager.Instance.GetCafe.CoffeeSet[2].GetVolume(2) / GameManager.Instance.GetCafe.CoffeeSet[2].FullVolume;
                if (cafeFillRatio > 0.8f)
                    hufferAssetID = SVGAssetID.CAFE_HUFFER_DARKA_F +
                                    GameManager.Instance.GetCafe.CoffeeSet[2].CoffeeIndex;
                else if (cafeFillRatio <= 0.1f)
                    hufferAssetID = SVGAssetID.CAFE_HUFFER_LIGHTA_F +
                                    GameManager.Instance.GetCafe.CoffeeSet[2].CoffeeIndex;
                else
                    hufferAssetID = SVGAssetID.CAFE_HUFFER_MEDa_F +
                                    GameManager.Instance.GetCafe.CoffeeSet[2].CoffeeIndex;

                m_hufferRendC.vectorGraphics = ResourceLoader.GetResource(hufferAssetID);
                m_hufferRendC.transform.transform.gameObject.SetActive(true);
                if (!isInit && prevAsset != m_hufferRendC.vectorGraphics)
                {
                    m_starAnimTrans.transform.position = m_hufferRendC.transform.position;
                    AnimationBehavior anime = AnimationLib.LerpLocalScaleGameObject(m_starAnimTrans.gameObject, Vector3.one, 0.5f);
                    anime.onEnd = () =>
                    {
                        m_starAnimTrans.transform.localScale = Vector3.zero;
                    };
                }
            }
            else
                m_hufferRendC.transform.transform.gameObject.SetActive(false);
        }

        // Placement runs after m_charTransforms has been cleared, because it refills that list.
        // The love-mode check follows and reads only heart data.
        _CharacterAndItemPlacement();

        _CheckCafeLoveMode();

        if (!GameManager.Instance.GetCafe.IsCafeExpanded)
        {
            if (m_areaTransforms != null)
            {
                // For a cafe that isn't expanded, area transforms from index 5 upward are hidden.
                // The ones at PREV_AREA_TABLE_COUNT and PREV_AREA_OBJECT_COUNT are left as they
                // are.
                for (int i = 5; i < m_areaTransforms.Length; i++)
                {
                    if (i < m_areaTransforms.Length && i != PREV_AREA_TABLE_COUNT && i != PREV_AREA_OBJECT_COUNT && m_areaTransforms[i] != null)
                    {
                        m_areaTransforms[i].gameObject.SetActive(false);
                    }
                }
            }
        }
    }

    private void _CheckCafeLoveMode()
    {
        // Both glows show only when every character in CharacterList has more than 20 heart
        // segments. A single character at 20 or less turns both off, and an empty list leaves them
        // on. The list position is used as the character index for the heart lookup.
        bool showCafeLoveMode = true;
        for (int i = 0; i < CharacterManager.Instance.CharacterList.Count; i++)
        {
            if (DataManager.Instance.GetSenpaiHeartSegments(i) <= 20)
            {
                showCafeLoveMode = false;
                break;
            }
        }

        UtilityLib.SafeSetActive(m_interLeftGlowObj, showCafeLoveMode);
        UtilityLib.SafeSetActive(m_interRightGlowObj, showCafeLoveMode);
    }

    private void _CharacterAndItemPlacement()
    {
        // Every theme prop is destroyed and its field nulled at the start, so each placement
        // begins with none of them. Characters, by contrast, are reused when their prefab hasn't
        // changed.
        UtilityLib.SafeDestroy(m_bounceBall);
        m_bounceBall = null;

        UtilityLib.SafeDestroy(m_maidCafeTable);
        m_maidCafeTable = null;

        UtilityLib.SafeDestroy(m_racePracticeArea);
        m_racePracticeArea = null;

        UtilityLib.SafeDestroy(m_gothicTableSet);
        m_gothicTableSet = null;

        UtilityLib.SafeDestroy(m_bigBucket);
        m_bigBucket = null;

        UtilityLib.SafeDestroy(m_smallBucket);
        m_smallBucket = null;

        UtilityLib.SafeDestroy(m_lilypad);
        m_lilypad = null;

        UtilityLib.SafeDestroy(m_duck);
        m_duck = null;

        UtilityLib.SafeDestroy(m_stool);
        m_stool = null;

        UtilityLib.SafeDestroy(m_xmasTree);
        m_xmasTree = null;

        UtilityLib.SafeDestroy(m_gift);
        m_gift = null;

        UtilityLib.SafeDestroy(m_santa);
        m_santa = null;

        UtilityLib.SafeDestroy(m_kotatsu);
        m_kotatsu = null;

        UtilityLib.SafeDestroy(m_bell);
        m_bell = null;

        UtilityLib.SafeDestroy(m_fort);
        m_fort = null;

        UtilityLib.SafeDestroy(m_spa);
        m_spa = null;

        UtilityLib.SafeDestroy(m_pillowFight);
        m_pillowFight = null;

        UtilityLib.SafeDestroy(m_gondola);
        m_gondola = null;

        UtilityLib.SafeDestroy(m_swing);
        m_swing = null;

        UtilityLib.SafeDestroy(m_spaghetti);
        m_spaghetti = null;

        UtilityLib.SafeDestroy(m_vespa);
        m_vespa = null;

        UtilityLib.SafeDestroy(m_bench);
        m_bench = null;
        
        if (m_areaTables != null)
        {
            // Table sprites are re-enabled on each pass, which undoes any earlier hiding before
            // the per-area adjustments run.
            for (int i = 0; i < m_areaTables.Length; i++)
            {
                SpriteRenderer tableSpriteRenderer = m_areaTables[i].GetComponent<SpriteRenderer>();
                if (tableSpriteRenderer != null)
                    tableSpriteRenderer.enabled = true;
            }
        }

        // Makes sure only the first seated boyfriend, in area order, gets the boyfriend button.
        // The button starts hidden and is shown only if such a character is found.
        bool alreadyHasBoyfriend = false;
        
        UtilityLib.SafeSetActive(m_bfButtonTrans, false);

        // White Day state is rebuilt from scratch. It holds up to 15 character spots, filled in
        // area order, and the counter marks the next free slot.
        m_whiteDayCharTrans = new Transform[15];
        m_whiteDayButtonCounter = 0;

        // The first pass covers areas below PREV_AREA_DATA_COUNT. Here the area, the item-array
        // slot and the character spot all share the same index i.
        for (int i = 0; i < PREV_AREA_DATA_COUNT; i++)
        { 
            // Objects
            if (i < PREV_AREA_OBJECT_COUNT && m_areaItemTransforms[i].gameObject != null)
            {
                m_areaItemTransforms[i].gameObject.SetActive(true);
            }

            if (i < PREV_AREA_OBJECT_COUNT && m_areaItemRenderers[i] != null)
            {
                m_areaItemRenderers[i].enabled = true;
            }

            // Get Item Index
            int itemIndex = -1;
            // An area with no item yields itemIndex -1, and that value is passed on to the
            // adjustment helpers.
            if (GameManager.Instance.GetCafe.CurrentAreaArray[i].ItemInArea != null)
            {
                itemIndex = GameManager.Instance.GetCafe.CurrentAreaArray[i].ItemInArea.ItemIndex;
            }

            // Get Char Index 
            int charIndex = GameManager.Instance.GetCafe.CurrentAreaArray[i].CharacterIndexInArea;

            // Table
            Transform currentCharTrans = m_areaCharacterSpots[i];
            // Spots are reset to 0.3 scale at their parent's origin. Area 13 and the area at
            // PREV_AREA_OBJECT_COUNT are excluded, and their transforms are left untouched.
            if (currentCharTrans != null && i != 13 && i != PREV_AREA_OBJECT_COUNT)
            {
                currentCharTrans.localScale = Vector3.one * 0.3f;
                currentCharTrans.localPosition = Vector3.zero;
            }

            if (currentCharTrans != null && currentCharTrans.parent != null)
            {
                // Any "white table" child of the spot's parent is hidden on every pass, whether or
                // not a character sits here.
                UtilityLib.SafeSetActive(currentCharTrans.parent.FindChild("white table"), false);
            }

            // A charIndex of -1 marks an empty area. In that case any character object left in
            // this slot is destroyed.
            if (charIndex != -1)
            {
                Character character = CharacterManager.Instance.GetCharacterFromIndex(charIndex);
                PrefabID newCharPrefabID = character.GetCharacterPrefabID();

                // White Day outfit override. When the event is on, the chocolate level is at least
                // 3 and no gift has been received, the prefab becomes the White Day outfit and
                // that outfit is recorded through SetOutfitToWhiteDay. The same three conditions
                // choose the White Day button further down.
                if (GameParam.IsWhiteDayAvailable &&
                    ValentinesData.SenpaiChocolateLevel(charIndex) >= 3 &&
                    !WhiteDayData.IsGiftReceived(charIndex))
                {
                    newCharPrefabID = WhiteDayData.GetWhiteDayOutfit(charIndex);
                    WhiteDayData.SetOutfitToWhiteDay(charIndex);
                }

                bool hasChangedCharPrefabID = false;

                //Destroy only if char has been changed
                if (m_senpaiObjects[i] != null && m_senpaiPrefabIDs[i] != newCharPrefabID)
                {
                    UtilityLib.SafeDestroy(m_senpaiObjects[i]);
                    m_senpaiObjects[i] = null;
                }

                // The existing object is reused when the prefab is unchanged. Only a new or
                // replaced instance sets hasChangedCharPrefabID, which gates the one-time setup
                // below.
                if (m_senpaiObjects[i] == null)
                {
                    m_senpaiObjects[i] = ResourceLoader.GetResource(newCharPrefabID, true);
                    hasChangedCharPrefabID = true;
                }

                    m_senpaiPrefabIDs[i] = newCharPrefabID;
                    // Reparenting and resetting scale and position also apply to reused objects,
                    // so the character always sits at its spot's origin.
                    m_senpaiObjects[i].transform.parent = m_areaCharacterSpots[i];
                    m_senpaiObjects[i].transform.localScale = Vector3.one;
                    m_senpaiObjects[i].transform.localPosition = Vector3.zero;

                    // Event buttons are assigned only after the tutorial. Priority is White Day
                    // first, then a birthday (DaysBeforeBday of 0), then the boyfriend, so a
                    // character gets at most one of these buttons.
                    if ((Boolean) DataManager.Instance.Get(DataManager.DataID.HasDoneTutorial))
                    {
                        int daysBeforeBday = character.DaysBeforeBday;
                        if (GameParam.IsWhiteDayAvailable &&
                            ValentinesData.SenpaiChocolateLevel(charIndex) >= 3 &&
                            !WhiteDayData.IsGiftReceived(charIndex))
                        {
                            if (m_whiteDayCharTrans != null)
                            {
                                // The dictionary keeps the first slot ever recorded for a
                                // character; a later refresh with a different counter value
                                // doesn't overwrite it.
                                if (!m_senpaiToButtonDict.ContainsKey(charIndex))
                                {
                                    m_senpaiToButtonDict.Add(charIndex, m_whiteDayButtonCounter);
                                }

                                m_whiteDayCharTrans[m_whiteDayButtonCounter] = m_areaCharacterSpots[i];
                                m_whiteDayButtonCounter++;
                            }
                        }
                        else if (daysBeforeBday == 0)
                        {
                            // If several characters have a birthday today, the last one in area
                            // order wins, because both m_bdayCharIndex and the button's parent are
                            // overwritten each time.
                            m_bdayCharIndex = charIndex;

                            if (m_bdayButtonTrans != null)
                            {
                                // The birthday button stays hidden when the birthday character is
                                // also the boyfriend who can currently give gems.
                                if (WinterChristmasData.GetBoyfriendIndex() == m_bdayCharIndex &&
                                    WinterChristmasData.CanGetGemsFromBF())
                                {
                                    m_bdayButtonTrans.gameObject.SetActive(false);
                                }
                                else
                                {
                                    m_bdayButtonTrans.gameObject.SetActive(true);
                                }

                                m_bdayButtonTrans.parent = m_areaCharacterSpots[i];
                            }
                            else
                            {
                                // When there is no birthday button, only the spot is remembered,
                                // in m_bdayCharTrans.
                                m_bdayCharTrans = m_areaCharacterSpots[i];
                            }
                        }
                        else if (WinterChristmasData.GetBoyfriendIndex() == charIndex &&
                                 WinterChristmasData.CanGetGemsFromBF() &&
                                 !alreadyHasBoyfriend)
                        {
                            m_bfCharTrans = m_areaCharacterSpots[i];
                            if (m_bfButtonTrans != null)
                            {
                                m_bfButtonTrans.gameObject.SetActive(WinterChristmasData.CanGetGemsFromBF());
                                m_bfButtonTrans.parent = m_bfCharTrans;
                                // The button sits at a fixed offset in the spot's local space, the
                                // same offset used for the White Day buttons.
                                m_bfButtonTrans.localPosition = new Vector3(-250, 550, 0);
                            }

                            alreadyHasBoyfriend = true;
                        }

                    }

                    // Runs only for a freshly loaded instance: it sets sorting by item, records
                    // the transform in m_charTransformsIndexed and adds the blush. Reused objects
                    // keep what was set up when they were loaded.
                    if (hasChangedCharPrefabID)
                    {

                    GameScenePrefabAdjustments.AdjustCharSortingOrderByItemIndex(m_senpaiObjects[i], charIndex,
                        itemIndex, i, 0);
                    m_charTransformsIndexed[charIndex] = m_senpaiObjects[i].transform;


                    // A blush needs more than 20 heart segments. A Tanabata outfit checks the
                    // second heart count instead, and a winter confession outfit, checked last,
                    // replaces both with its own hearts. For example, 25 main segments in a
                    // Tanabata outfit with 10 second segments gives no blush.
                    bool hasShowBlush = (DataManager.Instance.GetSenpaiHeartSegments(charIndex) > 20);
                    if (CharacterManager.Instance.GetCharacterFromIndex(charIndex).CurrentBody.IsTanabataOutfit)
                    {
                        hasShowBlush = (DataManager.Instance.GetSecondSenpaiHeartSegments(charIndex) > 20);
                    }

                    if (character.CurrentBody.IsWinterConfessionOutfit)
                    {
                        hasShowBlush = WinterChristmasData.GetNewSLMHearts(charIndex) > 20;
                             
                    }

                    if (hasShowBlush)
                    {
                        if (m_charTransforms == null)
                        {
                            m_charTransforms = new List<Transform>();
                        }

                        InteractionHUD.AddBlush(m_senpaiObjects[i], charIndex);
                        m_charTransforms.Add(m_senpaiObjects[i].transform);
                    }
                }
                // Face and animation adjustments run on every refresh, for reused objects too, so
                // a change of item or costume is applied without reloading the character.
                GameScenePrefabAdjustments.AdjustCharFaceByCostumeEquipped(m_senpaiObjects[i], charIndex);
                GameScenePrefabAdjustments.AdjustCharAnimByItemIndex(m_senpaiObjects[i], charIndex, itemIndex, currentCharTrans, i, 0);
            }
            else if (m_senpaiObjects[i] != null)
            {
                Object.Destroy(m_senpaiObjects[i]);
            }

            // Item adjustment runs for every area, empty or occupied, with -1 for a missing item
            // or character. This pass passes 0 in the fourth argument, where the second pass
            // passes 2.
            GameScenePrefabAdjustments.AdjustItems(itemIndex, charIndex, i, 0, currentCharTrans);
        }

        // The second pass covers areas from PREV_AREA_DATA_COUNT through 20. Item transforms and
        // renderers are read at i - 2, guarded to stay below 18, while areas, spots and character
        // objects still use i. For example, area 19 uses item slot 17, and area 20 gives 18 and
        // skips the item reset.
        for (int i = PREV_AREA_DATA_COUNT; i < 21; i++)
        {
            if(i - 2 < 18 && m_areaItemTransforms[i - (2)].gameObject != null)
            {
                m_areaItemTransforms[i - (2)].gameObject.SetActive(true);
            }

            if(i - 2 < 18 && m_areaItemRenderers[i - (2)] != null)
            {
                m_areaItemRenderers[i - (2)].enabled = true;
            }

            int itemIndex = -1;
            if (GameManager.Instance.GetCafe.CurrentAreaArray[i].ItemInArea != null)
            {
                itemIndex = GameManager.Instance.GetCafe.CurrentAreaArray[i].ItemInArea.ItemIndex;
            }

            int charIndex = GameManager.Instance.GetCafe.CurrentAreaArray[i].CharacterIndexInArea;

            Transform currentCharTrans = m_areaCharacterSpots[i];
            // The spot reset here excludes only area 20.
            if (currentCharTrans != null && i != 20)
            {
                currentCharTrans.localScale = Vector3.one * 0.3f;
                currentCharTrans.localPosition = Vector3.zero;
            }

            if (currentCharTrans != null && currentCharTrans.parent != null)
            {
                UtilityLib.SafeSetActive(currentCharTrans.parent.FindChild("white table"), false);
            }

            if (charIndex != -1)
            {
                Character character = CharacterManager.Instance.GetCharacterFromIndex(charIndex);
                PrefabID newCharPrefabID = character.GetCharacterPrefabID();

                // The White Day override, the object reuse and the button priority follow the same
                // rules as in the first pass.
                if (GameParam.IsWhiteDayAvailable &&
                    ValentinesData.SenpaiChocolateLevel(charIndex) >= 3 &&
                    !WhiteDayData.IsGiftReceived(charIndex))
                {
                    newCharPrefabID = WhiteDayData.GetWhiteDayOutfit(charIndex);
                    WhiteDayData.SetOutfitToWhiteDay(charIndex);
                }

                bool hasChangedCharPrefabID = false;

                //Destroy only if char has been changed
                if (m_senpaiObjects[i] != null && m_senpaiPrefabIDs[i] != newCharPrefabID)
                {
                    UtilityLib.SafeDestroy(m_senpaiObjects[i]);
                    m_senpaiObjects[i] = null;
                }

                if (m_senpaiObjects[i] == null)
                {
                    m_senpaiObjects[i] = ResourceLoader.GetResource(newCharPrefabID, true);
                    hasChangedCharPrefabID = true;
                }

                m_senpaiPrefabIDs[i] = newCharPrefabID;
                m_senpaiObjects[i].transform.parent = m_areaCharacterSpots[i];
                m_senpaiObjects[i].transform.localScale = Vector3.one;
                m_senpaiObjects[i].transform.localPosition = Vector3.zero;

                if ((Boolean)DataManager.Instance.Get(DataManager.DataID.HasDoneTutorial))
                {
                    int daysBeforeBday = character.DaysBeforeBday;
                    if (GameParam.IsWhiteDayAvailable &&
                        ValentinesData.SenpaiChocolateLevel(charIndex) >= 3 &&
                        !WhiteDayData.IsGiftReceived(charIndex))
                    {
                        if (m_whiteDayCharTrans != null)
                        {
                            if (!m_senpaiToButtonDict.ContainsKey(charIndex))
                            {
                                m_senpaiToButtonDict.Add(charIndex, m_whiteDayButtonCounter);
                            }

                            m_whiteDayCharTrans[m_whiteDayButtonCounter] = m_areaCharacterSpots[i];
                            m_whiteDayButtonCounter++;
                        }
                    }
                    else if (daysBeforeBday == 0)
                    {
                        m_bdayCharIndex = charIndex;

                        if (m_bdayButtonTrans != null)
                        {
                            if (WinterChristmasData.GetBoyfriendIndex() == m_bdayCharIndex &&
                                    WinterChristmasData.CanGetGemsFromBF())
                            {
                                m_bdayButtonTrans.gameObject.SetActive(false);
                            }
                            else
                            {
                                m_bdayButtonTrans.gameObject.SetActive(true);
                            }

                            m_bdayButtonTrans.parent = m_areaCharacterSpots[i];
                        }
                        else
                        {
                            m_bdayCharTrans = m_areaCharacterSpots[i];
                        }
                    }
                    else if (WinterChristmasData.GetBoyfriendIndex() == charIndex &&
                            WinterChristmasData.CanGetGemsFromBF() &&
                            !alreadyHasBoyfriend)
                    {
                        m_bfCharTrans = m_areaCharacterSpots[i];
                        if (m_bfButtonTrans != null)
                        {
                            m_bfButtonTrans.gameObject.SetActive(WinterChristmasData.CanGetGemsFromBF());
                            m_bfButtonTrans.parent = m_bfCharTrans;
                            m_bfButtonTrans.localPosition = new Vector3(-250, 550, 0);
                        }

                        alreadyHasBoyfriend = true;
                    }

                }
                    // Unlike the first pass, the blush here applies only the Tanabata override,
                    // not the winter confession one, and the sorting call passes offset 2.
                    if (hasChangedCharPrefabID)
                    {
                        GameScenePrefabAdjustments.AdjustCharSortingOrderByItemIndex(m_senpaiObjects[i], charIndex, itemIndex, i, 2);
                        m_charTransformsIndexed[charIndex] = m_senpaiObjects[i].transform;

                        bool hasShowBlush = (DataManager.Instance.GetSenpaiHeartSegments(charIndex) > 20);
                        if (CharacterManager.Instance.GetCharacterFromIndex(charIndex).CurrentBody.IsTanabataOutfit)
                        {
                            hasShowBlush = (DataManager.Instance.GetSecondSenpaiHeartSegments(charIndex) > 20);
                        }

                        if (hasShowBlush)
                        {
                            if (m_charTransforms == null)
                            {
                                m_charTransforms = new List<Transform>();
                            }

                            InteractionHUD.AddBlush(m_senpaiObjects[i], charIndex);
                            m_charTransforms.Add(m_senpaiObjects[i].transform);
                        }
                    }

                GameScenePrefabAdjustments.AdjustCharFaceByCostumeEquipped(m_senpaiObjects[i], charIndex);
                GameScenePrefabAdjustments.AdjustCharAnimByItemIndex(m_senpaiObjects[i], charIndex, itemIndex, currentCharTrans, i, 2);
            }
            else if (m_senpaiObjects[i] != null)
            {
                Object.Destroy(m_senpaiObjects[i]);
            }

            GameScenePrefabAdjustments.AdjustItems(itemIndex, charIndex, i, 2, currentCharTrans);
        }

        // All White Day buttons are hidden first. Then the first m_whiteDayButtonCounter buttons
        // are moved onto the recorded spots in order and shown, so button k goes with the k-th
        // qualifying character found in this placement.
        if (m_whiteDayButtons != null)
        {
            for (int i = 0; i < m_whiteDayButtons.Length; i++)
            {
                UtilityLib.SafeSetActive(m_whiteDayButtons[i], false);
            }

            for (int i = 0; i < m_whiteDayButtonCounter; i++)
            {
                if (m_whiteDayButtons[i] != null)
                {
                    m_whiteDayButtons[i].parent = m_whiteDayCharTrans[i];
                    m_whiteDayButtons[i].localPosition = new Vector3(-250, 550, 0);
                    UtilityLib.SafeSetActive(m_whiteDayButtons[i], true);
                }
            }
        }
    }

    #region button handler
    private void _OnPausePress()
    {
        if (m_currState != SceneState.RUNNING)
        {
            return;
        }
    }

    private void _OnCafeTanabataButtonPress()
    {
        // Presses are ignored while a tutorial step is active, meaning the tutorial isn't done and
        // the state isn't NONE. If the tutorial is unfinished but the state is NONE, the press
        // goes through, and with no DataManager the gate is skipped.
        if (DataManager.Instance != null && !(Boolean)DataManager.Instance.Get(DataManager.DataID.HasDoneTutorial))
            if (GameParam.CurrentTutorialState != GameParam.TutorialState.NONE)
                return;

        if (SceneManager.Instance != null)
        {
            // The menu-closing flag is set and the cafe controls hidden before the HUD opens. The
            // sales button is hidden through its parent object.
            GameParam.WillCloseMenu = true;
            if (m_interactionObj != null)
                m_interactionObj.SetActive(false);
            UtilityLib.SafeSetActive(m_tanabataObj, false);
            m_menuButton.transform.gameObject.SetActive(false);
            m_salesButton.transform.parent.gameObject.SetActive(false);
            // Opens the same InteractionHUD as the interaction button, with the same character
            // objects, but with an extra true argument.
            SceneManager.Instance.SetCurrentSceneChild<InteractionHUD>(m_senpaiObjects, true);
        }
    }

    /// <summary>
    /// Opens the HUD of the event that is on (Valentines first; flag giving for the sports festival)
    /// with the current character objects so flags can be given to the seated characters.
    /// </summary>
    public void _OnCafeFlagButtonPress()
    {
        if (DataManager.Instance != null && !(Boolean)DataManager.Instance.Get(DataManager.DataID.HasDoneTutorial))
            if (GameParam.CurrentTutorialState != GameParam.TutorialState.NONE)
                return;

        if (SceneManager.Instance != null)
        {
            GameParam.WillCloseMenu = true;
            if (m_interactionObj != null)
                m_interactionObj.SetActive(false);
            UtilityLib.SafeSetActive(m_flagGivingObj, false);
            m_menuButton.transform.gameObject.SetActive(false);
            m_salesButton.transform.parent.gameObject.SetActive(false);
            // The first matching event wins: Valentines, White Day, Halloween, remaining winter
            // days, Tanabata, or else the plain flag HUD. The Tanabata branch hands off to
            // _OnCafeTanabataButtonPress, which repeats the tutorial gate and also hides
            // m_tanabataObj.
            if (GameParam.IsValentinesAvailable) SceneManager.Instance.SetCurrentSceneChild<ValentinesHUD>(m_senpaiObjects);
            else if (GameParam.IsWhiteDayAvailable) SceneManager.Instance.SetCurrentSceneChild<WhiteDayHUD>(m_senpaiObjects);
            else if (GameParam.IsHalloweenAvailable) SceneManager.Instance.SetCurrentSceneChild<HalloweenHUD>(m_senpaiObjects);
            else if (GameParam.DaysLeftWinterChristmas > 0) SceneManager.Instance.SetCurrentSceneChild<WinterChristmasHUD>(m_senpaiObjects);
            else if (GameParam.IsTanabataEvent) _OnCafeTanabataButtonPress();
            else SceneManager.Instance.SetCurrentSceneChild<FlagGivingHUD>(m_senpaiObjects);
        }
    }

    private void _OnInterActionButtonPress()
    {
        if (DataManager.Instance != null && !(Boolean)DataManager.Instance.Get(DataManager.DataID.HasDoneTutorial))
            if (GameParam.CurrentTutorialState != GameParam.TutorialState.NONE)
                return;

        if (SceneManager.Instance != null)
        {
            GameParam.WillCloseMenu = true;
            if (m_interactionObj != null)
                m_interactionObj.SetActive(false);
            // Hides both the flag-giving and the Tanabata buttons before opening the plain
            // interaction HUD.
            UtilityLib.SafeSetActive(m_flagGivingObj, false);
            UtilityLib.SafeSetActive(m_tanabataObj, false);
            m_menuButton.transform.gameObject.SetActive(false);
            m_salesButton.transform.parent.gameObject.SetActive(false);
            SceneManager.Instance.SetCurrentSceneChild<InteractionHUD>(m_senpaiObjects);
        }
    }


    #endregion
}
