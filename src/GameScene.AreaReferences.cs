/*
 * Builds the game scene's per-area references and tap buttons from the children of a background
 * root. It first caches fixed objects: the wifi stand, the three coffee selection circles and the
 * huffer renderers, which swap places when the cafe theme is reversed. It then unregisters any
 * area buttons from an earlier call and resolves the 18 area roots. For each area it caches
 * furniture, water, splash and character-spot objects and shifts table, water and splash sorting
 * orders. Finally it builds and registers tap and hover buttons per area, per large-area seat, for
 * the back button and for the coffee circles, then refreshes characters and items.
 */
using UnityEngine;
using System.Collections.Generic;

using PRIRORA.UI;

using SVGImporter;

public partial class GameScene : Scene
{
    /// <summary>
    /// Area index i (0..17) is the position in m_areaTransforms, while the "creation index" is the
    /// slot used for circles, character spots and button presses: i for 0..11 and i + 2 for 12..17,
    /// leaving slots 12, 13 and 20 for the coffee circles and the large areas' second seats.
    /// </summary>
    private void _InitializeAreaReferences(Transform bgRoot)
    {
        // If any of these references is missing, the method returns before touching any field, so
        // no area buttons are registered and the character refresh at the end does not run.
        if (UtilityLib.CheckIfOneIsNull(bgRoot, m_areaTransforms, m_areaCharacterSpots, m_areaItemRenderers, m_senpaiObjects, m_areaCircleRenderers, m_backButtonObj))
        {
            return;
        }

        Transform wifiTransform = null, huffA = null, huffB = null, huffC = null;

        // The wifi stand is looked up under coffee1 first and under coffee2 only when that fails;
        // whichever is found is cached and starts hidden.
        wifiTransform = bgRoot.FindChild("coffee1/wifiStand");
        if(wifiTransform == null) { wifiTransform = bgRoot.FindChild("coffee2/wifiStand"); }
        if(wifiTransform != null) { m_wifiObject = wifiTransform.gameObject; m_wifiObject.SetActive(false);  }

        //cache the circles for selection
        m_areaCircleRenderers[PREV_AREA_OBJECT_COUNT] = bgRoot.FindChild("coffee1").GetComponent<SVGRenderer>();
        m_areaCircleRenderers[PREV_AREA_OBJECT_COUNT].enabled = false;

        // The three coffee circles fill creation slots PREV_AREA_OBJECT_COUNT, 13 and 20, which no
        // area loop below writes to, and all start disabled until a selection mode turns them on.
        m_areaCircleRenderers[13] = bgRoot.FindChild("coffee2").GetComponent<SVGRenderer>();
        m_areaCircleRenderers[13].enabled = false;

        m_areaCircleRenderers[20] = bgRoot.FindChild("coffee3").GetComponent<SVGRenderer>();
        m_areaCircleRenderers[20].enabled = false;

        //disable back button
        m_backButtonObj.SetActive(false);

        //cache the huffers, swapped when the cafe theme is reversed
        if (GameDatabase.IsThemeReversed(GameManager.Instance.GetCafe.CafeTheme))
        {
            // With a reversed theme, the renderer found under coffee2 becomes huffer A and the one
            // in coffee1's coffeeSet becomes huffer B, so code that uses A and B follows the theme
            // rather than the node names.
            huffA = bgRoot.FindChild("coffee2/huffer");
            huffB = bgRoot.FindChild("coffee1/coffeeSet/huffer");
        }
        else
        {
            huffA = bgRoot.FindChild("coffee1/coffeeSet/huffer");
            huffB = bgRoot.FindChild("coffee2/huffer");
        }
        // coffee3 may keep its huffer directly or inside a coffeeSet child, so both paths are
        // tried in that order.
        huffC = bgRoot.FindChild("coffee3/huffer");
        if(huffC == null) { huffC = bgRoot.FindChild("coffee3/coffeeSet/huffer"); }

        // A renderer field is only assigned when its huffer was found; otherwise it keeps whatever
        // value it held before this call.
        if(huffA != null) { m_hufferRendA = huffA.GetComponent<SVGRenderer>(); }
        if(huffB != null) { m_hufferRendB = huffB.GetComponent<SVGRenderer>(); }
        if(huffC != null) { m_hufferRendC = huffC.GetComponent<SVGRenderer>(); }

        //unregister previously created area buttons
        if(m_areaButtons != null)
        {
            // Buttons from an earlier call are removed from the UIManager before the lists are
            // replaced, so repeated initialization does not leave stale buttons registered. Every
            // button this method creates is also added to m_areaButtons, so this first loop
            // reaches all of them.
            foreach(UIButton btn in m_areaButtons)
            {
                if(btn != null) { UIManager.RemoveButton(btn); }
            }
        }
        if(m_smallAreaButtons != null)
        {
            foreach(UIButton btn in m_smallAreaButtons)
            {
                if(btn != null) { UIManager.RemoveButton(btn); }
            }
        }
        if(m_largeAreaButtons != null)
        {
            foreach(UIButton btn in m_largeAreaButtons)
            {
                if(btn != null) { UIManager.RemoveButton(btn); }
            }
        }
        if(m_splitAreaButtons != null)
        {
            foreach(UIButton btn in m_splitAreaButtons)
            {
                if(btn != null) { UIManager.RemoveButton(btn); }
            }
        }
        // Fresh lists are created after removal; the old lists are dropped, not cleared.
        m_areaButtons = new List<UIButton>();
        m_smallAreaButtons = new List<UIButton>();
        m_largeAreaButtons = new List<UIButton>();
        m_splitAreaButtons = new List<UIButton>();

        //find the area roots
        for(int i = 0; i < 18; ++i)
        {
            // Area roots are named "small1".."small10" for i 0..9 and "small11".."small15" for i
            // 12..16 (for example, i = 12 gives "small" + 11), with "large1", "large2" and
            // "large3" at 10, 11 and 17.
            switch(i)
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
                    m_areaTransforms[i] = bgRoot.FindChild("small" + (i + 1));
                    break;
                case 12:
                case 13:
                case 14:
                case 15:
                case 16:
                    m_areaTransforms[i] = bgRoot.FindChild("small" + (i - 1));
                    break;
                case 10:
                    m_areaTransforms[i] = bgRoot.FindChild("large1");
                    // Each large area also has a second seat, "charSpot2", stored in a character
                    // slot outside the area range: large1 at PREV_AREA_OBJECT_COUNT, large2 at 13
                    // and large3 at 20, the same slots as the coffee circles.
                    m_areaCharacterSpots[PREV_AREA_OBJECT_COUNT] = m_areaTransforms[i].FindChild("charSpot2");
                    break;
                case 11:
                    m_areaTransforms[i] = bgRoot.FindChild("large2");
                    m_areaCharacterSpots[13] = m_areaTransforms[i].FindChild("charSpot2");
                    break;
                case 17:
                    m_areaTransforms[i] = bgRoot.FindChild("large3");
                    m_areaCharacterSpots[20] = m_areaTransforms[i].FindChild("charSpot2");
                    break;
            }
        }

        //cache per area thingies such as small/big character stuff, Furniture collider, big area back grounds
        {
            // The loop runs over the whole array, but only indices 0..17 have switch cases; any
            // other non-null entry only gets the circle renderer step at the end.
            int areaCount = m_areaTransforms.Length;
            for (int i = 0; i < areaCount; ++i)
            {
                if(m_areaTransforms[i] == null) { continue; }

                // Starts equal to i and is shifted by 2 for areas 12..17 below.
                int creationIndex = i;

                switch(i)
                {
                    case 0: //smalls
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

                        //find furniture bit
                        m_areaItemTransforms[i] = m_areaTransforms[i].FindChild("item");
                        // The splash lookup runs FindChild twice. The water array is indexed
                        // without a null check further down, so every area with a table must have
                        // water.
                        if(m_areaSplashes != null && m_areaTransforms[i].FindChild("splashOnsen") != null) { m_areaSplashes[i] = m_areaTransforms[i].FindChild("splashOnsen").gameObject; }
                        // Water is looked up as "waterSmall" first and then "waterBig"; the slot
                        // is only written when one of them exists.
                        if(m_areaWaters != null) { Transform waterTr = m_areaTransforms[i].FindChild("waterSmall"); if(waterTr == null) { waterTr = m_areaTransforms[i].FindChild("waterBig"); } if(waterTr != null) { m_areaWaters[i] = waterTr.gameObject; } }
                        if(m_areaItemTransforms[i] != null) { m_areaItemRenderers[i] = m_areaItemTransforms[i].GetComponent<SpriteRenderer>(); }


                        //find character spots
                        m_areaCharacterSpots[i] = m_areaTransforms[i].FindChild("charSpot");

                        //find table/counter
                        if(i != PREV_AREA_TABLE_COUNT && i != 11)
                        {
                            m_areaTables[i] = m_areaTransforms[i].FindChild("table").gameObject;
                            if (m_areaTables[i] != null)
                            {
                                //set proper sorting order to table
                                SpriteRenderer tableRenderer = m_areaTables[i].GetComponent<SpriteRenderer>();
                                if (tableRenderer != null)
                                {
                                    // Example: area 0's table order goes from s to s-20000, and its
                                    // water and splash get the same shift, so they keep their
                                    // order relative to the table.
                                    tableRenderer.sortingOrder += m_areaSortingOrder[i];

                                    //apply sorting to water if possible.
                                    if(m_areaWaters != null)
                                    {
                                        SpriteRenderer waterRenderer = m_areaWaters[i].GetComponent<SpriteRenderer>();
                                        if(waterRenderer != null)
                                        {
                                            waterRenderer.sortingOrder += m_areaSortingOrder[i];
                                        }
                                    }

                                    //apply splash sorting to table too
                                    if(m_areaSplashes != null)
                                    {
                                        // Only the "splash1" and "splash2" children of the splash
                                        // object are shifted; other children keep their order.
                                        Transform tempTr = m_areaSplashes[i].transform.FindChild("splash1");
                                        if(tempTr != null)
                                        {
                                            SVGImporter.SVGRenderer tempTrRend = tempTr.GetComponent<SVGImporter.SVGRenderer>();
                                            if(tempTrRend != null)
                                            {
                                                tempTrRend.sortingOrder += m_areaSortingOrder[i];
                                            }
                                        }
                                        tempTr = m_areaSplashes[i].transform.FindChild("splash2");
                                        if (tempTr != null)
                                        {
                                            SVGImporter.SVGRenderer tempTrRend = tempTr.GetComponent<SVGImporter.SVGRenderer>();
                                            if (tempTrRend != null)
                                            {
                                                tempTrRend.sortingOrder += m_areaSortingOrder[i];
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else //pool is up top
                        {
                            //apply sorting to water if possible.
                            if (m_areaWaters != null && m_areaWaters[i] != null)
                            {
                                SpriteRenderer waterRenderer = m_areaWaters[i].GetComponent<SpriteRenderer>();
                                if (waterRenderer != null)
                                {
                                    // Without a table, water and splashes are pushed back by a
                                    // fixed 10000, whatever the area's m_areaSortingOrder value
                                    // is.
                                    waterRenderer.sortingOrder += -10000;
                                }
                            }

                            //apply splash sorting to table too
                            if (m_areaSplashes != null && m_areaSplashes[i] != null)
                            {
                                Transform tempTr = m_areaSplashes[i].transform.FindChild("splash1");
                                if (tempTr != null)
                                {
                                    SVGImporter.SVGRenderer tempTrRend = tempTr.GetComponent<SVGImporter.SVGRenderer>();
                                    if (tempTrRend != null)
                                    {
                                        tempTrRend.sortingOrder += -10000;
                                    }
                                }
                                tempTr = m_areaSplashes[i].transform.FindChild("splash2");
                                if (tempTr != null)
                                {
                                    SVGImporter.SVGRenderer tempTrRend = tempTr.GetComponent<SVGImporter.SVGRenderer>();
                                    if (tempTrRend != null)
                                    {
                                        tempTrRend.sortingOrder += -10000;
                                    }
                                }
                            }
                        }
                        break;

                    case 12: //and larges
                    case 13:
                    case 14:
                    case 15:
                    case 16:
                    case 17:

                        // Example: area i = 12 ("small11") stores its seat, circle and button
                        // press under creation index 14, and i = 17 ("large3") under 19.
                        creationIndex += 2;

                        //find furniture bit
                        m_areaItemTransforms[i] = m_areaTransforms[i].FindChild("item");
                        if (m_areaSplashes != null && m_areaTransforms[i].FindChild("splashOnsen") != null) { m_areaSplashes[i] = m_areaTransforms[i].FindChild("splashOnsen").gameObject; }
                        if (m_areaWaters != null) { Transform waterTr = m_areaTransforms[i].FindChild("waterSmall"); if (waterTr == null) { waterTr = m_areaTransforms[i].FindChild("waterBig"); } if (waterTr != null) { m_areaWaters[i] = waterTr.gameObject; } }
                        if (m_areaItemTransforms[i] != null) { m_areaItemRenderers[i] = m_areaItemTransforms[i].GetComponent<SpriteRenderer>(); }

                        //find character spots
                        m_areaCharacterSpots[creationIndex] = m_areaTransforms[i].FindChild("charSpot");

                        //find table/counter
                        if (i != 17) //STAND is up top
                        {
                            // Table slots for these areas are shifted down by 2, so areas 12..16
                            // store their tables in slots 10..14, while sorting still reads
                            // m_areaSortingOrder at the area index i.
                            m_areaTables[i - 2] = m_areaTransforms[i].FindChild("table").gameObject;
                            if (m_areaTables[i - 2] != null)
                            {
                                //set proper sorting order to table
                                SpriteRenderer tableRenderer = m_areaTables[i - 2].GetComponent<SpriteRenderer>();
                                if (tableRenderer != null)
                                {
                                    tableRenderer.sortingOrder += m_areaSortingOrder[i];

                                    //apply sorting to water if possible.
                                    if (m_areaWaters != null)
                                    {
                                        SpriteRenderer waterRenderer = m_areaWaters[i].GetComponent<SpriteRenderer>();
                                        if (waterRenderer != null)
                                        {
                                            waterRenderer.sortingOrder += m_areaSortingOrder[i];
                                        }
                                    }

                                    //apply splash sorting to table too
                                    if (m_areaSplashes != null)
                                    {
                                        Transform tempTr = m_areaSplashes[i].transform.FindChild("splash1");
                                        if (tempTr != null)
                                        {
                                            SVGImporter.SVGRenderer tempTrRend = tempTr.GetComponent<SVGImporter.SVGRenderer>();
                                            if (tempTrRend != null)
                                            {
                                                tempTrRend.sortingOrder += m_areaSortingOrder[i];
                                            }
                                        }
                                        tempTr = m_areaSplashes[i].transform.FindChild("splash2");
                                        if (tempTr != null)
                                        {
                                            SVGImporter.SVGRenderer tempTrRend = tempTr.GetComponent<SVGImporter.SVGRenderer>();
                                            if (tempTrRend != null)
                                            {
                                                tempTrRend.sortingOrder += m_areaSortingOrder[i];
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else //pool is up top
                        {
                            //apply sorting to water if possible.
                            if (m_areaWaters != null && m_areaWaters[i] != null)
                            {
                                // Area 17 has no table lookup, so its water and splashes get the
                                // same fixed -10000 shift as the table-less small areas.
                                SpriteRenderer waterRenderer = m_areaWaters[i].GetComponent<SpriteRenderer>();
                                if (waterRenderer != null)
                                {
                                    waterRenderer.sortingOrder += -10000;
                                }
                            }

                            //apply splash sorting to table too
                            if (m_areaSplashes != null && m_areaSplashes[i] != null)
                            {
                                Transform tempTr = m_areaSplashes[i].transform.FindChild("splash1");
                                if (tempTr != null)
                                {
                                    SVGImporter.SVGRenderer tempTrRend = tempTr.GetComponent<SVGImporter.SVGRenderer>();
                                    if (tempTrRend != null)
                                    {
                                        tempTrRend.sortingOrder += -10000;
                                    }
                                }
                                tempTr = m_areaSplashes[i].transform.FindChild("splash2");
                                if (tempTr != null)
                                {
                                    SVGImporter.SVGRenderer tempTrRend = tempTr.GetComponent<SVGImporter.SVGRenderer>();
                                    if (tempTrRend != null)
                                    {
                                        tempTrRend.sortingOrder += -10000;
                                    }
                                }
                            }
                        }
                        break;
                }

                // The area root's own renderer is the selection circle for that creation index and
                // starts hidden like the coffee circles.
                m_areaCircleRenderers[creationIndex] = m_areaTransforms[i].GetComponent<SVGRenderer>();
                m_areaCircleRenderers[creationIndex].enabled = false;
            }
        }

        //now set the region buttons
        for(int i = 0; i < 18; ++i)
        {
            if(m_areaTransforms[i] != null)
            {
                // The lambdas below capture this per-iteration copy; capturing the for variable i
                // directly would make every handler see its value after the loop ends.
                int index = i;
                
                UIButton tempBtn = null;

                switch(i)
                {
                    //for small taps
                    case 0: //NOTE: make collider pos of each areaTransform
                    case 1:
                    case 2:
                    case 3:
                    case 4:
                    case 5:
                    case 6:
                    case 7:
                    case 8:
                    case 9:
                        // Any collider on the area root is destroyed and replaced by a collider on
                        // a new child, so taps use a fixed box rather than the root's own shape.
                        BoxCollider2D boxCol = m_areaTransforms[i].GetComponent<BoxCollider2D>();
                        if (boxCol != null)
                        {
                            GameObject.Destroy(boxCol);
                        }
                        GameObject boxColObj = new GameObject("collider pos");
                        boxColObj.transform.parent = m_areaTransforms[i];
                        boxColObj.transform.localPosition = Vector3.zero;
                        // With the child scaled to 0.3, the 600 x 1000 box centered 150 up covers
                        // 180 x 300 units centered 45 up in the area root's space, before any
                        // scale of the root itself.
                        boxColObj.transform.localScale = Vector3.one * 0.3f;

                        boxCol = boxColObj.AddComponent<BoxCollider2D>();
                        if(boxCol != null)
                        {
                            boxCol.center = new Vector2(0.0f, 150.0f);
                            boxCol.size = new Vector2(600.0f, 1000.0f);
                        }

                        // A tap reports the area's creation index, which is i for these areas.
                        // Hover sets m_senpaiPress and calls _ProcessSenpaiHoverDelegate with the
                        // same index, and hover-off clears m_senpaiPress and resets
                        // m_charIndexProfile to -1.
                        tempBtn = UILib.AddDefaultButton(boxColObj.transform, () => { _OnAreaButtonPress(index); });
                        tempBtn.willUseActualCollider(true);
                        tempBtn.HoverOverDeleg = () => { m_senpaiPress = true; _ProcessSenpaiHoverDelegate(index); };
                        tempBtn.HoverOffDeleg = () => { m_senpaiPress = false; m_charIndexProfile = -1; };
                        break;
                    case 12:
                    case 13:
                    case 14:
                    case 15:
                    case 16:
                        // This removes any collider on area i itself before building area i's own
                        // tap collider.
                        boxCol = m_areaTransforms[i].GetComponent<BoxCollider2D>();
                        if (boxCol != null)
                        {
                            GameObject.Destroy(boxCol);
                        }
                        boxColObj = new GameObject("collider pos");
                        boxColObj.transform.parent = m_areaTransforms[i];
                        boxColObj.transform.localPosition = Vector3.zero;
                        boxColObj.transform.localScale = Vector3.one * 0.3f;

                        boxCol = boxColObj.AddComponent<BoxCollider2D>();
                        if (boxCol != null)
                        {
                            boxCol.center = new Vector2(0.0f, 150.0f);
                            boxCol.size = new Vector2(600.0f, 1000.0f);
                        }

                        // The press and hover index is offset by 2 to match the creation index
                        // used for these areas' seats and circles, so area 12 reports 14.
                        tempBtn = UILib.AddDefaultButton(boxColObj.transform, () => { _OnAreaButtonPress(index + 2); });
                        tempBtn.willUseActualCollider(true);
                        tempBtn.HoverOverDeleg = () => { m_senpaiPress = true; _ProcessSenpaiHoverDelegate(index + 2); };
                        tempBtn.HoverOffDeleg = () => { m_senpaiPress = false; m_charIndexProfile = -1; };
                        break;
                    //for larger objects
                    case 10:
                    case 11:
                        // The two large areas get a whole-area button with no extra collider
                        // object and no hover handlers; their per-seat buttons below carry the
                        // hover behavior.
                        tempBtn = UILib.AddDefaultButton(m_areaTransforms[i], () => { _OnAreaButtonPress(index); });
                        break;
                    //for split larger objects
                    case 17:
                        // Large3 reports creation index 19 (17 + 2).
                        tempBtn = UILib.AddDefaultButton(m_areaTransforms[i], () => { _OnAreaButtonPress(index + 2); });
                        break;
                }

                if(tempBtn != null)
                {
                    // Area buttons use no hover animation and are recorded in m_areaButtons, which
                    // the removal loops at the start of a later call rely on.
                    tempBtn.SetAnimation(UIButton.HoverAnimTypes.NONE);
                    m_areaButtons.Add(tempBtn);
                    UIManager.AddButton(tempBtn);
                }
                // These checks use the raw area index, so areas 15 and 16 count as small here
                // while their buttons report 17 and 18.
                if(index == 3 || index == 4 || index == 8 || index == 9 || index == 15 || index == 16) //refer to area sizes
                {
                    m_smallAreaButtons.Add(tempBtn);
                }
                // Large areas are recorded in the large list and also get one button per seat,
                // built from copies of the seat objects.
                if(index == 10 || index == 11 || index == 17) //refer to area sizes
                {
                    m_largeAreaButtons.Add(tempBtn);

                    Transform chrSpot1 = m_areaTransforms[index].FindChild("charSpot");
                    Transform chrSpot2 = m_areaTransforms[index].FindChild("charSpot2");
                    BoxCollider2D chr1Col = chrSpot1.GetComponent<BoxCollider2D>();
                    BoxCollider2D chr2Col = chrSpot2.GetComponent<BoxCollider2D>();

                    // Each seat is cloned before its own collider is destroyed, so the clone
                    // carries a copy of the collider. The clone is parented under the seat at its
                    // origin and named "collider pos".
                    GameObject tempGo1 = GameObject.Instantiate(chrSpot1.gameObject) as GameObject;
                    GameObject tempGo2 = GameObject.Instantiate(chrSpot2.gameObject) as GameObject;
                    tempGo1.transform.parent = chrSpot1;
                    tempGo1.transform.localPosition = Vector3.zero;
                    tempGo1.transform.localScale = Vector3.one;
                    tempGo1.name = "collider pos";
                    tempGo2.transform.parent = chrSpot2;
                    tempGo2.transform.localPosition = Vector3.zero;
                    tempGo2.transform.localScale = Vector3.one;
                    tempGo2.name = "collider pos";

                    if(chr1Col != null)
                    {
                        GameObject.Destroy(chr1Col);
                    }
                    if (chr2Col != null)
                    {
                        GameObject.Destroy(chr2Col);
                    }
                    // The copied collider on the clone is re-centered 150 units up; its size stays
                    // as it was copied.
                    chr1Col = tempGo1.GetComponent<BoxCollider2D>();
                    chr2Col = tempGo2.GetComponent<BoxCollider2D>();

                    if(chr1Col != null)
                    {
                        chr1Col.center = new Vector2(0.0f, 150.0f);
                    }
                    if (chr2Col != null)
                    {
                        chr2Col.center = new Vector2(0.0f, 150.0f);
                    }

                    UIButton charBtn1 = null, charBtn2 = null;

                    // The six seat buttons report fixed indices 21..26: large1 gets 21/22, large2
                    // 23/24 and large3 25/26, for the first and second seat in that order.
                    switch(index) //create and assign buttons
                    {
                        case 10:
                            charBtn1 = UILib.AddDefaultButton(tempGo1.transform, () => { _OnAreaButtonPress(21); });
                            charBtn2 = UILib.AddDefaultButton(tempGo2.transform, () => { _OnAreaButtonPress(22); });

                            charBtn1.HoverOverDeleg = () => { m_senpaiPress = true; _ProcessSenpaiHoverDelegate(21); };
                            charBtn1.HoverOffDeleg = () => { m_senpaiPress = false; m_charIndexProfile = -1; };
                            charBtn2.HoverOverDeleg = () => { m_senpaiPress = true; _ProcessSenpaiHoverDelegate(22); };
                            charBtn2.HoverOffDeleg = () => { m_senpaiPress = false; m_charIndexProfile = -1; };

                            break;
                        case 11:
                            charBtn1 = UILib.AddDefaultButton(tempGo1.transform, () => { _OnAreaButtonPress(23); });
                            charBtn2 = UILib.AddDefaultButton(tempGo2.transform, () => { _OnAreaButtonPress(24); });

                            charBtn1.HoverOverDeleg = () => { m_senpaiPress = true; _ProcessSenpaiHoverDelegate(23); };
                            charBtn1.HoverOffDeleg = () => { m_senpaiPress = false; m_charIndexProfile = -1; };
                            charBtn2.HoverOverDeleg = () => { m_senpaiPress = true; _ProcessSenpaiHoverDelegate(24); };
                            charBtn2.HoverOffDeleg = () => { m_senpaiPress = false; m_charIndexProfile = -1; };
                            break;
                        case 17:
                            charBtn1 = UILib.AddDefaultButton(tempGo1.transform, () => { _OnAreaButtonPress(25); });
                            charBtn2 = UILib.AddDefaultButton(tempGo2.transform, () => { _OnAreaButtonPress(26); });

                            charBtn1.HoverOverDeleg = () => { m_senpaiPress = true; _ProcessSenpaiHoverDelegate(25); };
                            charBtn1.HoverOffDeleg = () => { m_senpaiPress = false; m_charIndexProfile = -1; };
                            charBtn2.HoverOverDeleg = () => { m_senpaiPress = true; _ProcessSenpaiHoverDelegate(26); };
                            charBtn2.HoverOffDeleg = () => { m_senpaiPress = false; m_charIndexProfile = -1; };
                            break;
                    }
                    // Seat buttons are tracked in both m_areaButtons and m_splitAreaButtons, so a
                    // later call's removal loops reach them through either list.
                    charBtn1.willUseActualCollider(true);
                    charBtn1.SetAnimation(UIButton.HoverAnimTypes.NONE);
                    m_areaButtons.Add(charBtn1);

                    charBtn2.willUseActualCollider(true);
                    charBtn2.SetAnimation(UIButton.HoverAnimTypes.NONE);
                    m_areaButtons.Add(charBtn2);

                    m_splitAreaButtons.Add(charBtn1);
                    m_splitAreaButtons.Add(charBtn2);
                    UIManager.AddButton(charBtn1);
                    UIManager.AddButton(charBtn2);
                }
            }
        }

        //Make the back button button yo :)
        UIButton tempBtn2 = UILib.AddDefaultButton(m_backButtonObj.transform, delegate
        {
            // Presses are ignored while a DataManager exists and reports the tutorial as not done;
            // with no DataManager instance the press goes through.
            if (DataManager.Instance != null && (bool)DataManager.Instance.Get(DataManager.DataID.HasDoneTutorial) == false)
            {
                return;
            }

            //remove the selection objects and tell the UIManager it is no longer Live.
            m_backButtonObj.SetActive(false);

            //disable each areaRegion's regional selection
            {
                // Every cached selection circle is hidden, including the three coffee circles.
                if (m_areaCircleRenderers != null)
                {
                    foreach (SVGRenderer rend in m_areaCircleRenderers)
                    {
                        if (rend != null) { rend.enabled = false; }
                    }
                }
            }

            //set UIManager is live to false.
            UIManager.IsActive = false;

            //re-activate all objects
            {
                // Objects in m_equipModeObjs are shown again when leaving selection.
                if(m_equipModeObjs != null)
                {
                    foreach(GameObject obj in m_equipModeObjs)
                    {
                        if(obj != null) { obj.SetActive(true); }
                    }
                }

                // A shop index of -1 means selection started from the inventory, which reopens
                // with the saved equip item index; otherwise the shop reopens on the saved index,
                // which is then reset to -1.
                if(GameParam.s_shopSelectedIndex == -1) //go back to Inventory
                {
                    _OnChangeScreen<InventoryScene>(GameParam.s_equipItemIndex);
                }
                else //go to shop with type snurposed
                {
                    _OnChangeScreen<ShopScene>(GameParam.s_shopSelectedIndex);
                    GameParam.s_shopSelectedIndex = -1;
                }
                // The equip index is reset only after it has been passed to the inventory screen,
                // so a later selection starts without a stale item.
                GameParam.s_equipItemIndex = -1;
            }
        });
        // The back button swaps to the pressed back-button sprite on hover instead of using no
        // animation like the area buttons.
        tempBtn2.SetAnimation(UIButton.HoverAnimTypes.SPRITE_SWAP, null, ResourceLoader.GetResource(SVGAssetID.BackButtonPress));

        m_areaButtons.Add(tempBtn2);
        UIManager.AddButton(tempBtn2);

        {
            //Enable small Cafe Selections
            UIButton tempBtn3 = UILib.AddDefaultButton(m_areaCircleRenderers[PREV_AREA_OBJECT_COUNT].transform, () => { _OnAreaButtonPress(PREV_AREA_OBJECT_COUNT); });
            tempBtn3.SetAnimation(UIButton.HoverAnimTypes.NONE);
            m_areaButtons.Add(tempBtn3);
            UIManager.AddButton(tempBtn3);

            UIButton tempBtn4 = UILib.AddDefaultButton(m_areaCircleRenderers[13].transform, () => { _OnAreaButtonPress(13); });
            tempBtn4.SetAnimation(UIButton.HoverAnimTypes.NONE);
            m_areaButtons.Add(tempBtn4);
            UIManager.AddButton(tempBtn4);

            UIButton tempBtn5 = UILib.AddDefaultButton(m_areaCircleRenderers[20].transform, () => { _OnAreaButtonPress(20); });
            tempBtn5.SetAnimation(UIButton.HoverAnimTypes.NONE);
            m_areaButtons.Add(tempBtn5);
            UIManager.AddButton(tempBtn5);
        }

        // Runs only after all references and buttons above are in place, so the character and item
        // refresh can use the cached spots, renderers and tables.
        _UpdateCharactersAndItems(true);

    }

	
}
