/*
 * Refreshes the café screen and turns taps on café areas into actions: opening a character's
 * screen, handing out event rewards, opening the coffee slot popup, or placing the coffee or item
 * being equipped. _UpdateScreen rebuilds the overlay icons and labels from the current areas,
 * characters and event flags, then calls _UpdateCounts for the currency text. _StartEquipMode
 * hides the menu and shows selection circles for the areas that can take the equipped thing.
 * _OnAreaButtonPress then places it, hides those circles again and calls _ReturnAnimation, which
 * goes back to the inventory or shop. GameParam.s_equipItemIndex, s_isCoffeeEquip and
 * m_forceCurrencyRoll are the state these methods share.
 */
using UnityEngine;
using TMPro;
using PRIRORA.Animation;
using PRIRORA.UI;
using SVGImporter;
public partial class GameScene : Scene {
    /// <summary>
    /// Rebuilds the overlay from the current areas and characters, then refreshes the currency
    /// text. It animates the coin and gem numbers only when m_forceCurrencyRoll was set earlier, as
    /// the gem award in _OnAreaButtonPress does.
    /// </summary>
    private void _UpdateScreen()
    {
        _RepositionTakePhotoButton();
        _UpdateMailSprite();
        // These flags are filled only inside the m_interactionObj block. Without that object they
        // stay false, so the flag giving object further down is placed at x = 69 and kept hidden.
        bool isInteract = false;
        bool hasAtLeastOne = false;
        bool needHug = false;
        bool needSparkle = false;
        if (m_interactionObj != null)
        {
            if (GameManager.Instance != null)
            { 
                // The flags combine results over all seated characters: one character at
                // InterestLevel 4 shows the interaction icon, and one match is enough for the
                // sparkle or the hug.
                foreach (Area area in GameManager.Instance.GetCafe.CurrentAreaArray)
                {
                    if (area != null && area.CharacterIndexInArea != -1)
                    {
                        hasAtLeastOne = true;
                        Character target = CharacterManager.Instance.GetCharacterFromIndex(area.CharacterIndexInArea);
                        if (target != null)
                        {
                            if (target.InterestLevel == 4)
                            {
                                isInteract = true;
                                int seg = -1;
                                // A character in the Tanabata outfit reads its heart segments from
                                // the second table. The sparkle only turns on when the count read
                                // is exactly 0.
                                if (target.CurrentBody.IsTanabataOutfit)
                                {
                                    seg = DataManager.Instance.GetSecondSenpaiHeartSegments(target.CharacterIndex);
                                }
                                else
                                {
                                    seg = DataManager.Instance.GetSenpaiHeartSegments(target.CharacterIndex);
                                }
                                if (seg == 0)
                                    needSparkle = true;
                            }
                            // Raises needHug only on a new Valentine's visit by a character whose
                            // chocolate level is still below 3.
                            if (ValentinesData.isValentinesNewVisit(target.CharacterIndex))
                                if(ValentinesData.SenpaiChocolateLevel(target.CharacterIndex) < 3) 
                                    needHug = true;
                        }
                    }
                }
            }
            m_interactionObj.SetActive(isInteract);
            if (needSparkle)
            {
                m_interactionSparkle.SetActive(true);
                m_interactionSpecialAnim.Resume();
            }
            else
            {
                m_interactionSparkle.SetActive(false);
                m_interactionSpecialAnim.Pause();
            }
        }
        if(m_flagGivingObj != null)
        {
            // The flag sits at x = 195 when the interaction icon is showing and moves to x = 69
            // when it is hidden.
            Vector3 v = new Vector3(195, -69, 0);
            if (!isInteract)
            {
                v.x = 69;
            }
            m_flagGivingObj.transform.localPosition = v;
            // The flag needs at least one seated character and at least one of the listed events
            // to be running.
            m_flagGivingObj.SetActive(hasAtLeastOne && (GameParam.IsValentinesAvailable || GameParam.IsWhiteDayAvailable || GameParam.IsHalloweenAvailable || GameParam.DaysLeftWinterChristmas > 0 || GameParam.DaysLeftSportsFest > 0 || GameParam.IsTanabataEvent));

            //animation stuff,  
            if (m_flagGivingObj.activeInHierarchy && needHug)
            {
                // activeInHierarchy is checked, so the animation also pauses when a parent of the
                // flag is hidden, even if the flag itself is active.
                m_flagSpecialAnim.Resume();
            }
            else
            {
                m_flagSpecialAnim.Pause();
            }
        }
        if (m_dailyButton != null)
        {
            // The daily button's parent is hidden first and shown again only when every condition
            // below holds, so a failed check always leaves it hidden.
            UtilityLib.SafeSetActive(m_dailyButton.transform.parent, false);
            if (GameParam.IsNewDayRewards || DatabaseManager.Instance.GetIntegerValue(DatabaseManager.IntBoolID.HAS_RECEIVED_DAILY) == 0)
            {
                if (SceneManager.Instance != null && !DataManager.Instance.IsTimeNegative() && DataManager.Instance != null && (bool)DataManager.Instance.Get(DataManager.DataID.HasDoneTutorial))
                {
                    UtilityLib.SafeSetActive(m_dailyButton.transform.parent, true);
                }
            }
        }
        //swap info for cafe, 
        if (m_menuObj != null)
        {
            Transform t = m_menuObj.transform;

            Transform infoRoot = t.FindChild("info root");
            if(infoRoot != null)
            {
                // Each non-null character adds InterestLevel + 1. For example, a total of 100
                // gives 100 / 34 ≈ 2.94, which rounds to 3, so children "0", "1" and "2" are
                // shown.
                float sum = 0;
                foreach (Character c in CharacterManager.Instance.CharacterList)
                {
                    if (c != null)
                        sum += c.InterestLevel + 1;
                }

                int interact = Mathf.RoundToInt(sum / 34.0f);
                // 34 / 7 is about 4.86, so the loop runs for i = 0 to 4 and handles five children
                // named "0" to "4".
                for (int i = 0; i < 34.0f / 7.0f; i++)
                {
                    UtilityLib.SafeSetActive(infoRoot.FindChild(i.ToString()), i < interact);
                }

                string cafeWord = Translator.Translate(Translator.WordType.CAFE);
                // In Spanish the café word comes before the café name; in every other language it
                // comes after. Both text children get the same string.
                if (Translator.APP_LANGUAGE == GameParam.Language.SPANISH)
                {
                    UtilityLib.ChangeText(infoRoot.FindChild("text"),cafeWord +" "+ DataManager.Instance.Get(DataManager.DataID.CafeName).ToString());
                    UtilityLib.ChangeText(infoRoot.FindChild("cafeName"),cafeWord+" "+ DataManager.Instance.Get(DataManager.DataID.CafeName).ToString());
                }
                else
                {
                    UtilityLib.ChangeText(infoRoot.FindChild("text"), DataManager.Instance.Get(DataManager.DataID.CafeName).ToString() +" "+cafeWord);
                    UtilityLib.ChangeText(infoRoot.FindChild("cafeName"), DataManager.Instance.Get(DataManager.DataID.CafeName).ToString() +" "+cafeWord);
                }
            }
            if (DataManager.Instance != null)
            {
                // The theme button shows the MENU4 word after the café upgrade and the MENU5 word
                // before it.
                if ((bool)DataManager.Instance.Get(DataManager.DataID.HasUpgradedCafe))
                {
                    UtilityLib.ChangeText(m_themeButtonMesh, Translator.Translate(Translator.WordType.MENU4));
                }
                else
                {
                    UtilityLib.ChangeText(m_themeButtonMesh, Translator.Translate(Translator.WordType.MENU5));
                }
            }
        }

        if (m_forceCurrencyRoll)
        {
            _UpdateCounts(false);
        }
        else
        {
            _UpdateCounts(true);
        }
    }

    /// <summary>
    /// Sets the "new" ribbons and the coin, gem and sales button displays. With isFirst true, a
    /// changed value is written straight into the text. With isFirst false, it counts up or down
    /// from the last shown value over 1.0 (the value passed to CountAnimation).
    /// </summary>
    public void _UpdateCounts(bool isFirst = true)
    {
        if (DatabaseManager.Instance != null)
        {
            bool hasDoneClosetTut = false;

            // The ribbon shows while the stored closet tutorial value is still 0, despite what the
            // local name suggests.
            hasDoneClosetTut = DatabaseManager.Instance.GetIntegerValue(DatabaseManager.IntBoolID.HAS_DONE_CLOSET_TUTORIAL) == 0;

            m_newRibbonObj.SetActive(hasDoneClosetTut);

            bool unlockedShop = false;
            // With no stored preference the shop ribbon shows. Once the key exists, only a stored
            // 1 keeps it showing.
            if (!PlayerPrefs.HasKey("willShowShopNew"))
            {
                unlockedShop = true;
            }
            else
            {
                unlockedShop = PlayerPrefs.GetInt("willShowShopNew") == 1;
            }

            UtilityLib.SafeSetActive(m_newRibbonObj2, unlockedShop);
            bool unlockedSales = false;
            UtilityLib.SafeSetActive(m_newRibbonObj4, unlockedSales);
        }

        if (m_coinTextMesh != null)
        {
            // The stored secure value is cast to int and clamped to the range 0 to MAX_COINS
            // before it is compared or shown.
            int coins = Mathf.Clamp((int)(PRIRORA.Security.SecureInt)DataManager.Instance.Get(DataManager.DataID.Coins), 0, GameParam.MAX_COINS);
            // m_oldCoins holds the last shown value and is the start point of the count animation.
            // An unchanged value leaves the text alone.
            if (coins != m_oldCoins && !isFirst)
            {
                AnimationLib.CountAnimation(m_coinTextMesh, m_oldCoins, coins, 1.0f);
            }
            else if (coins != m_oldCoins)
            {
                m_coinTextMesh.text = coins.ToString();
            }
            // The shown value is saved even when nothing changed, so the next call compares
            // against it.
            m_oldCoins = coins;
        }
        if (m_gemTextMesh != null)
        {
            // Works like the coin block: clamp to 0 to MAX_GEMS, animate from m_oldGems or set the
            // text, then save the value.
            int gems = Mathf.Clamp((int)(PRIRORA.Security.SecureInt)DataManager.Instance.Get(DataManager.DataID.Gems), 0, GameParam.MAX_GEMS);
            if (gems != m_oldGems && !isFirst)
            {
                AnimationLib.CountAnimation(m_gemTextMesh, m_oldGems, gems, 1.0f);
            }
            else if (gems != m_oldGems)
            {
                m_gemTextMesh.text = gems.ToString();
            }
            m_oldGems = gems;
        }
        if (GameManager.Instance != null)
        {
            // A non-empty sales list shows the sales button and returns at once. In that case
            // m_forceCurrencyRoll is not cleared here.
            if (GameManager.Instance.GetCafe.SalesListArea != null && GameManager.Instance.GetCafe.SalesListArea.Count > 0)
            {
                m_salesButton.transform.parent.gameObject.SetActive(true);
                return;
            }
            else
            {
                m_salesButton.transform.parent.gameObject.SetActive(false);
            }
        }
        // Reached only when the sales list is empty or GameManager is missing. It clears the flag
        // so the next _UpdateScreen sets the text without animating.
        m_forceCurrencyRoll = false;
    }

    /// <summary>
    /// Enters placement mode: hides the menu, the equip mode objects and the event icons, shows the
    /// back button and turns on the selection circles for the areas that can take the equipped
    /// coffee or item. Circles that no branch here touches keep the enabled state they already had.
    /// _OnAreaButtonPress turns every circle off again after a placement.
    /// </summary>
    private void _StartEquipMode()
    {
        if (m_menuObj != null)
        {
            m_menuObj.SetActive(false);
        } 
        if (m_equipModeObjs != null)
        {
            foreach (GameObject go in m_equipModeObjs)
            {
                if (go != null)
                {
                    go.SetActive(false);
                }
            }
        }
        m_interactionObj.SetActive(false);
        UtilityLib.SafeSetActive(m_flagGivingObj, false);
        UtilityLib.SafeSetActive(m_tanabataObj, false);
        if (m_backButtonObj != null)
        {
            m_backButtonObj.SetActive(true);
        } 
        //enable circles
        bool expandCafe = GameManager.Instance.GetCafe.IsCafeExpanded;
        // The second upgrade is read from the database, while the first expansion comes from the
        // café object.
        bool expandCafe2 = DatabaseManager.Instance.GetIntegerValue(DatabaseManager.IntBoolID.HAS_UPGRADED_CAFE_2) == 1;
        if (GameParam.s_isCoffeeEquip) //coffee 
        {
            if (m_areaCircleRenderers != null)
            { 
                // Coffee can only go in the coffee slots: the one at PREV_AREA_OBJECT_COUNT
                // always, slot 13 after the first expansion and slot 20 after the second.
                m_areaCircleRenderers[PREV_AREA_OBJECT_COUNT].enabled = true;
                if (expandCafe)
                {
                    m_areaCircleRenderers[13].enabled = true; 
                }
                if (expandCafe2)
                {
                    m_areaCircleRenderers[20].enabled = true;
                }
            }
        }
        else
        {
            Item it = GameManager.Instance.GetCafe.ItemList[(int)GameParam.s_equipItemIndex];
            // An ItemSize of 2 marks a table item. Seats and tables get opposite circle states, so
            // a table item lights only table areas and any other item lights only seats.
            bool isTableItem = (it.ItemSize == 2);
            if (m_areaCircleRenderers != null)
            {
                for (int i = 0; i < m_areaCircleRenderers.Length; i++)
                {
                    if (m_areaCircleRenderers[i] == null)
                    {
                        continue;
                    }
                    // Seat areas are the indices below PREV_AREA_TABLE_COUNT and indices 14 to 18.
                    // Seats 0 to 4 are always available, 5 to 9 need the first expansion, and 14
                    // to 18 are always offered.
                    if (i < PREV_AREA_TABLE_COUNT || (i > 13 && i < 19))
                    {
                        if (i < 5 || (expandCafe && i < 10))
                        {
                            m_areaCircleRenderers[i].enabled = !isTableItem;
                        }
                        else if (i > 13 || expandCafe2)
                        {
                            m_areaCircleRenderers[i].enabled = !isTableItem;
                        }
                    }
                    else
                    {
                        // The coffee slots never take items, so their circles are turned off here.
                        // Among the rest, the table at PREV_AREA_TABLE_COUNT is always offered and
                        // the other table areas need the first expansion.
                        if (i == PREV_AREA_OBJECT_COUNT || i == 13 || i == 20)
                        {
                            m_areaCircleRenderers[i].enabled = false;
                        } 
                        else if (i == PREV_AREA_TABLE_COUNT || expandCafe && i != 20)
                        {
                            m_areaCircleRenderers[i].enabled = isTableItem;
                        }
                        else if (expandCafe2 && i == 20)
                        {
                            m_areaCircleRenderers[i].enabled = isTableItem;
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Handles a tap on café area index. When nothing is being equipped (or coffee is), it acts on
    /// the character in the area or opens the coffee slot popup. When coffee or an item is being
    /// equipped, it places it in the area, then hides the circles and moves the tutorial on.
    /// </summary>
    private void _OnAreaButtonPress(int index)
    {
        if (index < 0)
        {
            return;
        }
        // While anything is being equipped, the paired buttons 21 to 26 count as their table
        // areas: 21/22 become PREV_AREA_TABLE_COUNT, 23/24 become 11 and 25/26 become 19. Because
        // of this, the paired cases in the switch below are reached only when nothing is being
        // equipped.
        if (index > 20 && GameParam.s_equipItemIndex != -1)
        {
            if (index == 21 || index == 22)
            {
                index = PREV_AREA_TABLE_COUNT;
            }
            else if (index == 23 || index == 24)
            {
                index = 11;
            }
            else if (index == 25 || index == 26)
            {
                index = 19;
            }
        }
        // Taps are ignored while another scene is current, while the menu is open, and during the
        // tutorial unless it is waiting for an equip step.
        if (SceneManager.Instance != null && !(SceneManager.Instance.CurrentScene is GameScene))//2 scene
        {
            return;
        }
        if (m_menuObj.activeSelf)
        {
            return;
        }
        if (!(bool)DataManager.Instance.Get(DataManager.DataID.HasDoneTutorial) && GameParam.CurrentTutorialState != GameParam.TutorialState.WAIT_EQUIP_TEA2 
            && GameParam.CurrentTutorialState != GameParam.TutorialState.WAIT_EQUIP_COFFEE)
        {
            return;
        }
        // splashAreaIndex keeps the area whose splash plays; the paired buttons 21-26 point it at a
        // different area than the one they read the character from.
        int splashAreaIndex = index;
        if (GameParam.s_isCoffeeEquip || GameParam.s_equipItemIndex == -1) //if coffee, or if not equipping
        {
            //get the Senpai in the specific area, pass in 
            Area[] areaArray = GameManager.Instance.GetCafe.CurrentAreaArray;
            int seatCharIndex = -1;
            int pairedCharIndex = -1;
            // Seat indices read the character straight from their area. The paired buttons read it
            // from a table or coffee area instead. Indices 12, 13, 19, 20 and above 26 leave both
            // values at -1.
            switch (index)
            {
                case 0:
                case 1:
                case 2:
                case 3:
                case 4:
                case 5:
                case 6:
                case 7:
                case 8:
                case 9:
                case 10:
                case 11:
                    seatCharIndex = areaArray[index].CharacterIndexInArea;
                    break;
                case 14:
                case 15:
                case 16:
                case 17:
                case 18:
                    seatCharIndex = areaArray[index].CharacterIndexInArea;
                    break;
                case 21:
                    pairedCharIndex = GameManager.Instance.GetCafe.CurrentAreaArray[PREV_AREA_TABLE_COUNT].CharacterIndexInArea;
                    splashAreaIndex = PREV_AREA_TABLE_COUNT;
                    break;
                case 22:
                    pairedCharIndex = GameManager.Instance.GetCafe.CurrentAreaArray[PREV_AREA_OBJECT_COUNT].CharacterIndexInArea;
                    splashAreaIndex = 11;
                    break;
                case 23:
                    pairedCharIndex = GameManager.Instance.GetCafe.CurrentAreaArray[11].CharacterIndexInArea;
                    splashAreaIndex = PREV_AREA_TABLE_COUNT;
                    break;
                case 24:
                    pairedCharIndex = GameManager.Instance.GetCafe.CurrentAreaArray[13].CharacterIndexInArea;
                    splashAreaIndex = 11;
                    break;
                case 25:
                    pairedCharIndex = GameManager.Instance.GetCafe.CurrentAreaArray[19].CharacterIndexInArea;
                    splashAreaIndex = 17;
                    break;
                case 26:
                    pairedCharIndex = GameManager.Instance.GetCafe.CurrentAreaArray[20].CharacterIndexInArea;
                    splashAreaIndex = 17;
                    break;
                default:
                    break;
            }
            
            if (seatCharIndex != -1)
            {
                
                // Checks run in a fixed order: White Day gift, then the winter gem reward, then
                // the birthday character, then the normal coin press. Only the first match runs. A
                // White Day gift needs chocolate level 3 or more and no gift received yet.
                if (GameParam.IsWhiteDayAvailable && ValentinesData.SenpaiChocolateLevel(seatCharIndex) >= 3 && !WhiteDayData.IsGiftReceived(seatCharIndex))
                {
                    if (m_senpaiToButtonDict != null)
                        UtilityLib.SafeSetActive(m_whiteDayButtons[m_senpaiToButtonDict[seatCharIndex]], false);
                    this._OnChangeScreen<WhiteDaySequence>(seatCharIndex);
                }
                else if (WinterChristmasData.GetBoyfriendIndex() == seatCharIndex && WinterChristmasData.CanGetGemsFromBF())
                {
                    SoundManager.Instance.PlaySFX(SoundManager.SfxID.TGGemAward);
                    // The roll picks the gem count. Above 0.95 gives 10 (about 5%), above 0.6
                    // gives 5 (about 35%), otherwise 3. For example, a roll of 0.7 gives 5 gems.
                    float roll = UnityEngine.Random.Range(0.0f, 1.0f);
                    int gemNumber = 3;
                    if (roll > 0.95f)
                    {
                        gemNumber = 10;
                    }
                    else if (roll > 0.6f)
                    {
                        gemNumber = 5;
                    }
                    else
                    {
                        gemNumber = 3;
                    }

                    DataManager.Instance.IncreaseGems(gemNumber);
                    // The reward is marked as received right after the gems are added, so the next
                    // tap on this character moves on to the later checks.
                    WinterChristmasData.SetHasReceivedGemsFromBF();

                    GameParam.WillCloseMenu = true;
                    // Makes the next _UpdateScreen animate the gem total from its old value
                    // instead of setting it directly.
                    m_forceCurrencyRoll = true;
                    // The message text has its "(number)" placeholder replaced with the gems just
                    // awarded.
                    SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.GENERIC_ONE, Translator.Translate(Translator.WordType.GEMS), Translator.Translate(Translator.WordType.EXTRA332).Replace("(number)", gemNumber.ToString()));
                }
                else if (seatCharIndex == m_bdayCharIndex)
                {
                    SetSenpaiAnimations(false); //fix for interactions
                    _OnBdayButtonPress();
                }
                else
                {
                    GameParam.IsFromCafe = true;
                    _OnSenpaiPressForCoins(seatCharIndex, null); //if just normal from equip it will be blank
                    Character loveTarget = CharacterManager.Instance.GetCharacterFromIndex(seatCharIndex);
                    // Under café theme 22, a character in the onsen outfit also plays a splash on
                    // splashAreaIndex. The index is checked against the array length before use,
                    // and a null entry is skipped.
                    if (GameManager.Instance.GetCafe.CafeTheme == 22) // onsen  
                    {
                        if (loveTarget.CurrentBody.IsOnsenOutfit && m_areaSplashes != null && splashAreaIndex < m_areaSplashes.Length)
                        {
                            GameObject obj = m_areaSplashes[splashAreaIndex];
                            if (obj != null)
                            {
                                Animator anim = obj.GetComponent<Animator>();
                                // Layer -1 with normalized time 0 restarts the state from its
                                // start, even while it is already playing.
                                anim.Play("splashSenpai", -1, 0.0f);
                            }
                        }

                    }
                }
                // A character was found, so this returns before the equip and cleanup code, and
                // the circles and back button stay as they are.
                return;
            }
            else if(pairedCharIndex != -1)
            {
                // Same order of checks as for a seat, using the character read by the paired
                // button. Any splash plays on the area chosen for that button in the switch.
                if (GameParam.IsWhiteDayAvailable && ValentinesData.SenpaiChocolateLevel(pairedCharIndex) >= 3 && !WhiteDayData.IsGiftReceived(pairedCharIndex))
                {
                    if (m_senpaiToButtonDict != null)
                        UtilityLib.SafeSetActive(m_whiteDayButtons[m_senpaiToButtonDict[pairedCharIndex]], false);
                    this._OnChangeScreen<WhiteDaySequence>(pairedCharIndex);
                }
                else if (WinterChristmasData.GetBoyfriendIndex() == pairedCharIndex && WinterChristmasData.CanGetGemsFromBF())
                {
                    SoundManager.Instance.PlaySFX(SoundManager.SfxID.TGGemAward);
                    float roll = UnityEngine.Random.Range(0.0f, 1.0f);
                    int gemNumber = 3;
                    if (roll > 0.95f)
                    {
                        gemNumber = 10;
                    }
                    else if (roll > 0.6f)
                    {
                        gemNumber = 5;
                    }
                    else
                    {
                        gemNumber = 3;
                    }

                    DataManager.Instance.IncreaseGems(gemNumber);
                    WinterChristmasData.SetHasReceivedGemsFromBF();

                    GameParam.WillCloseMenu = true;
                    m_forceCurrencyRoll = true;
                    SceneManager.Instance.SetCurrentSceneChild<GenericScene>(GenericScene.SetupType.GENERIC_ONE, Translator.Translate(Translator.WordType.GEMS), Translator.Translate(Translator.WordType.EXTRA332).Replace("(number)", gemNumber.ToString()));
                }
                else if (pairedCharIndex == m_bdayCharIndex)
                {
                    SetSenpaiAnimations(false); //fix for interactions
                    _OnBdayButtonPress();
                }
                else
                {
                    GameParam.IsFromCafe = true;
                    _OnSenpaiPressForCoins(pairedCharIndex, null); //if just normal from equip it will be blank
                    Character loveTarget = CharacterManager.Instance.GetCharacterFromIndex(pairedCharIndex);
                    if (GameManager.Instance.GetCafe.CafeTheme == 22) // onsen  
                    {
                        if (loveTarget.CurrentBody.IsOnsenOutfit && m_areaSplashes != null && splashAreaIndex < m_areaSplashes.Length)
                        {
                            GameObject obj = m_areaSplashes[splashAreaIndex];
                            if (obj != null)
                            {
                                Animator anim = obj.GetComponent<Animator>();
                                anim.Play("splashSenpai", -1, 0.0f);
                            }
                        }

                    }

                } 
                return;
            }
            else if (GameParam.s_equipItemIndex == -1) //if clicked on decoration and not equipping 
            {
                // In a reversed theme the two coffee areas trade places, so index 13 and
                // PREV_AREA_OBJECT_COUNT are swapped before the switch.
                if (GameDatabase.IsThemeReversed(GameManager.Instance.GetCafe.CafeTheme))
                {
                    if(index == 13)
                    {
                        index = PREV_AREA_OBJECT_COUNT;
                    }
                    else if(index == PREV_AREA_OBJECT_COUNT)
                    {
                        index = 13;
                    }
                }
                int temp = -1;
                // Maps an empty coffee area to its popup slot: 12 gives 0, 13 gives 1 and 20 gives
                // 2. Any other index opens nothing and falls through to the cleanup below.
                switch (index)
                {
                    case 12:
                        temp = 0; 
                        break;
                    case 13:
                        temp = 1;
                        break;
                    case 20:
                        temp = 2;
                        break;
                    default:
                        break;


                }
                if (SceneManager.Instance != null && temp != -1)
                {
                    SceneManager.Instance.SetCurrentSceneChild<EquipCoffeeScene>(m_equipPopupTrans, temp);
                    return;
                }
            }

            // Coffee placement needs an equip index from 0 to 6. Coffee 0 is placed without
            // SubCount; every other coffee has its count lowered first.
            if (GameManager.Instance != null && GameParam.s_isCoffeeEquip && GameParam.s_equipItemIndex >= 0 && GameParam.s_equipItemIndex < 7)
            {
                Coffee equipCoffee = GameManager.Instance.GetCafe.CoffeeList[(int)GameParam.s_equipItemIndex];
                if (GameParam.s_equipItemIndex != 0)
                {
                    equipCoffee.SubCount();
                }
                int coffeeSlot = index - 18;
                if (index == 20)
                {
                    coffeeSlot = 2;
                }
                // The coffee areas 12, 13 and 20 give slots 0, 1 and 2. For any other index the
                // slot stays index − 18, so 19 gives 1.
                switch (index)
                {
                    case 12:
                        coffeeSlot = 0;
                        break;
                    case 13:
                        coffeeSlot = 1;
                        break;
                    case 20:
                        coffeeSlot = 2;
                        break;
                }
                if (DataManager.Instance != null)
                {
                    // Here the reversed check uses the equipped theme from DataManager, not the
                    // café's CafeTheme used above, and swaps slots 0 and 1.
                    bool isReversed = GameDatabase.IsThemeReversed(DataManager.Instance.GetEquippedTheme());
                    if (isReversed)
                    {
                        if (coffeeSlot == 1)
                        {
                            coffeeSlot = 0;
                        }
                        else if (coffeeSlot == 0)
                        {
                            coffeeSlot = 1;
                        }
                    }
                }
                GameManager.Instance.GetCafe.SetCoffee(equipCoffee, coffeeSlot);
                DataManager.Instance.SaveToDevice();
                // The equip index is reset before _ReturnAnimation, so after placing coffee its
                // callback opens the inventory with -1.
                GameParam.s_equipItemIndex = -1;
                _ReturnAnimation();
            }
        }
        else
        {
            if (GameParam.s_equipItemIndex == -1)
            {
                if (GameManager.Instance.GetCafe.CurrentAreaArray[index].CharacterIndexInArea != -1)
                {

                    SetSenpaiAnimations(false);
                    if (GameManager.Instance.GetCafe.CurrentAreaArray[index].CharacterIndexInArea == m_bdayCharIndex)
                    {
                        _OnBdayButtonPress();
                    }
                    else
                    {
                        GameParam.IsFromCafe = true;
                        this._OnChangeScreen<SenpaiScene>(GameManager.Instance.GetCafe.CurrentAreaArray[index].CharacterIndexInArea);
                    }
                    return;
                }
                return;
            }

            // Item placement. A table item is moved from a seat tap to a nearby table where a
            // mapping exists: 3/4 go to PREV_AREA_TABLE_COUNT, 8/9 go to 11 and 17/18 go to 19.
            // Coffee slots and seats without a mapping stop the placement. Tapping a table keeps
            // its index.
            Item equipItem = GameManager.Instance.GetCafe.ItemList[(int)GameParam.s_equipItemIndex];
            bool isTableItem = (equipItem.ItemSize == 2);
            if (isTableItem) //is table item
            {
                if (index < PREV_AREA_TABLE_COUNT) 
                {
                    if (index == 3 || index == 4)
                    {
                        index = PREV_AREA_TABLE_COUNT;
                    }
                    else if (index == 8 || index == 9)
                    {
                        index = 11;
                    }
                    else
                    {
                        return;
                    }
                }
                else
                { 
                    if (index == PREV_AREA_OBJECT_COUNT || index == 13 || index == 20)
                    {
                        return;
                    }
                    else if(index == 17 || index == 18)
                    {
                        index = 19;
                    }
                    else if(index == PREV_AREA_TABLE_COUNT || index == 11 || index == 19)
                    {

                    }
                    else
                    {
                        return;
                    }
                }
            }
            else //is not table item
            {
                // Any other item goes only on seats. Table and coffee areas above 9
                // (PREV_AREA_TABLE_COUNT to 13, 19 and 20) are refused.
                if (index > 9)
                {
                    if ((index >= PREV_AREA_TABLE_COUNT && index <= 13) || (index == 20 || index == 19))
                    {
                        return;
                    }
                }
                else if (index < 0)
                {
                    return;
                }
            }
            // s_equipItemIndex is still set at this point, so _ReturnAnimation's callback passes
            // the item's index to the inventory before clearing it.
            GameManager.Instance.GetCafe.SetItemInArea(index, equipItem);
            DataManager.Instance.SaveToDevice();
            _ReturnAnimation();
        }

        // Reached after a placement, or when a tap finds neither a character nor a coffee popup.
        // It undoes _StartEquipMode by turning off every circle and hiding the back button.
        if (m_areaCircleRenderers != null)
        {
            foreach (SVGRenderer sr in m_areaCircleRenderers)
            {
                if (sr != null)
                {
                    sr.enabled = false;
                }
            }
        }
        m_backButtonObj.SetActive(false);


        // Moves the tutorial on: waiting for coffee goes to PART_ANIMATION2 and opens the tutorial
        // child scene, while waiting for tea goes to EQUIP_COFFEE_TEXT without opening a scene.
        if ((GameParam.CurrentTutorialState == GameParam.TutorialState.WAIT_EQUIP_TEA2 ) || (GameParam.CurrentTutorialState == GameParam.TutorialState.WAIT_EQUIP_COFFEE))
        {
            if (GameParam.CurrentTutorialState == GameParam.TutorialState.WAIT_EQUIP_COFFEE)
            {
                GameParam.CurrentTutorialState = GameParam.TutorialState.PART_ANIMATION2;
                SceneManager.Instance.SetCurrentSceneChild<TutorialScene>(m_tutorialObj);
            }
            else
            {
                GameParam.CurrentTutorialState = GameParam.TutorialState.EQUIP_COFFEE_TEXT;

            }
        } 
    }
    /// <summary>
    /// Refreshes the areas, sets UIManager.IsActive to false and starts an alpha change on the coin
    /// text. The alpha only moves from 0.99 to 1.0, so the text barely changes. The work that
    /// matters is in onEnd, which runs when that animation ends.
    /// </summary>
    private void _ReturnAnimation()
    {
        RefreshAreas();
        UIManager.IsActive = false;
        AnimationBehavior ab = AnimationLib.LerpAlphaColorChange(m_coinTextMesh, 0.99f, 1.0f, 0.5f, false);
        // Shows again the equip mode objects hidden by _StartEquipMode. It opens the shop when a
        // shop selection is stored and clears that selection; otherwise it opens the inventory
        // with the current equip index. Either way, the equip index ends at -1.
        ab.onEnd = () =>
        {
            if (m_equipModeObjs != null)
            {
                foreach (GameObject go in m_equipModeObjs)
                {
                    if (go != null)
                    {
                        go.SetActive(true);
                    }
                }
            }
            if (GameParam.s_shopSelectedIndex == -1)
            {
                this._OnChangeScreen<InventoryScene>(GameParam.s_equipItemIndex);
            }
            else
            {
                this._OnChangeScreen<ShopScene>(GameParam.s_shopSelectedIndex);
                GameParam.s_shopSelectedIndex = -1;
            }
            GameParam.s_equipItemIndex = -1;
        };
    }
    /// <summary>
    /// Opens the birthday child scene for m_bdayCharIndex, whichever area was tapped. Nothing
    /// happens when there is no SceneManager.
    /// </summary>
    private void _OnBdayButtonPress()
    {
        if (SceneManager.Instance == null)
        {
            return;
        }
        SceneManager.Instance.SetCurrentSceneChild<BirthdayScene>(m_bdayCharIndex);
    }
    /// <summary>
    /// Uses the same index remapping and the same guards as _OnAreaButtonPress, but it only stores
    /// the character in m_charIndexProfile and changes no screen. The value is kept when the area
    /// is empty or a non-coffee item is being equipped.
    /// </summary>
    private void _ProcessSenpaiHoverDelegate(int index)
    {
        if (index < 0)
        {
            return;
        }
        if (index > 20 && GameParam.s_equipItemIndex != -1)
        {
            if (index == 21 || index == 22)
            {
                index = PREV_AREA_TABLE_COUNT;
            }
            else if (index == 23 || index == 24)
            {
                index = 11;
            }
            else if (index == 25 || index == 26)
            {
                index = 19;
            }
        }
        if (SceneManager.Instance != null && !(SceneManager.Instance.CurrentScene is GameScene))//2 scene
        {
            return;
        }
        if (m_menuObj.activeSelf)
        {
            return;
        }
        if (!(bool)DataManager.Instance.Get(DataManager.DataID.HasDoneTutorial) && GameParam.CurrentTutorialState != GameParam.TutorialState.WAIT_EQUIP_TEA2
            && GameParam.CurrentTutorialState != GameParam.TutorialState.WAIT_EQUIP_COFFEE)
        {
            return;
        }
        
        if (GameParam.s_isCoffeeEquip || GameParam.s_equipItemIndex == -1) //if coffee, or if not equipping
        {
            //get the Senpai in the specific area, pass in 
            Area[] areaArray = GameManager.Instance.GetCafe.CurrentAreaArray;
            int seatCharIndex = -1;
            int pairedCharIndex = -1;
            // The same area-to-character mapping as the tap handler. The paired buttons only
            // choose which area to read, since no splash is needed here.
            switch (index)
            {
                case 0:
                case 1:
                case 2:
                case 3:
                case 4:
                case 5:
                case 6:
                case 7:
                case 8:
                case 9:
                case 10:
                case 11:
                    seatCharIndex = areaArray[index].CharacterIndexInArea;
                    break;
                case 14:
                case 15:
                case 16:
                case 17:
                case 18:
                    seatCharIndex = areaArray[index].CharacterIndexInArea;
                    break;
                case 21:
                    pairedCharIndex = GameManager.Instance.GetCafe.CurrentAreaArray[PREV_AREA_TABLE_COUNT].CharacterIndexInArea;
                    break;
                case 22:
                    pairedCharIndex = GameManager.Instance.GetCafe.CurrentAreaArray[PREV_AREA_OBJECT_COUNT].CharacterIndexInArea;
                    break;
                case 23:
                    pairedCharIndex = GameManager.Instance.GetCafe.CurrentAreaArray[11].CharacterIndexInArea;
                    break;
                case 24:
                    pairedCharIndex = GameManager.Instance.GetCafe.CurrentAreaArray[13].CharacterIndexInArea;
                    break;
                case 25:
                    pairedCharIndex = GameManager.Instance.GetCafe.CurrentAreaArray[19].CharacterIndexInArea;
                    break;
                case 26:
                    pairedCharIndex = GameManager.Instance.GetCafe.CurrentAreaArray[20].CharacterIndexInArea;
                    break;
                default:
                    break;
            }

            if (seatCharIndex != -1)
            {
                m_charIndexProfile = seatCharIndex;
            }
            else if (pairedCharIndex != -1)
            {
                m_charIndexProfile = pairedCharIndex;
            }
            return;
        }
        
    }
    /// <summary>
    /// Opens the profile screen for charIndex when it is from 0 to one less than the character
    /// count. It also clears the press flag and duration so a held press does not fire again.
    /// </summary>
    private void _OnSenpaiHoldForProfile(int charIndex)
    {
        if (charIndex < 0)
        {
            return;
        }
        if (CharacterManager.Instance == null)
        {
            return;
        }
        if (charIndex < CharacterManager.Instance.CharacterList.Count)
        {
            GameParam.IsFromCafe = true;
            this._OnChangeScreen<SenpaiScene>(charIndex);
            m_senpaiPress = false;
            m_senpaiPressDuration = 0;
        }
    }
}
