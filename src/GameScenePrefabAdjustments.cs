using UnityEngine;

using SVGImporter;

/// <summary>
/// Holds only static methods and no fields of its own. Every piece of state it touches lives on
/// GameScene.Instance, GameManager.Instance.GetCafe, CharacterManager.Instance or static tables, so
/// its effects persist between calls and between methods.
/// </summary>
public class GameScenePrefabAdjustments {
	
	/// <summary>
	/// Sets up one area from the item currently stored in CurrentAreaArray[areaIndex]. areaIndex is
	/// the raw slot used for the cafe data and for character spots; expansionIndex picks the
	/// layout, where 2 shifts item arrays by -2 and table placements by -4. charIndex of -1 means
	/// no character is present, which skips the model-hiding rules near the end. charSpot1 is read
	/// only for item 52. The item's own ItemIndex, not the itemIndex argument, drives every lookup.
	/// </summary>
	public static void AdjustItems( int itemIndex, int charIndex, int areaIndex, int expansionIndex, Transform charSpot1 )
	{
		// Table placements. A table's SpriteRenderer is given a sorting order ten below the item
		// sprite of the same slot, so the table draws behind the item.
		GameObject[] itemPlacements = GameScene.Instance.m_areaTables;
		// Water placements are touched only by the large-area branches, and only when CafeTheme is
		// 22.
		GameObject[] waterPlacements = GameScene.Instance.m_areaWaters;
		
		// Static sorting tables. sortingOrders is indexed by the item's ItemIndex and areaOrders
		// by slot. The order of anything drawn in a slot is their sum, minus 10 for the table.
		int[] sortingOrders = GameScene.m_itemSortingOrder;
		int[] areaOrders = GameScene.m_areaSortingOrder;
		
		
		// Item model state comes in parallel structures: transforms and renderers are indexed by
		// slot, while local positions and scales are indexed by ItemIndex. In the expansion layout
		// the slot is areaIndex-2.
		Transform[] itemTransforms = GameScene.Instance.m_areaItemTransforms;
		Vector2[] itemPositions = GameScene.m_itemLocalPos;
		float[] itemScales = GameScene.m_itemScale;
		SpriteRenderer[] itemRenderers = GameScene.Instance.AreaItemRenderers;
		
		// Character spots are always indexed by the raw areaIndex, even where the item arrays use
		// a shifted index. A spot and its item model can therefore sit at different array
		// positions in the expansion layout.
		Transform[] charSpots = GameScene.Instance.AreaCharacterSpots;
		
		// Used only in the empty-area branch, where these transforms are switched on or off
		// instead of the item model transforms.
		Transform[] areaItemTransforms = GameScene.Instance.m_areaTransforms;

		// The area's stored item decides everything below. A null item means nothing is placed,
		// and the final else branch returns the slot to its empty look.
		Item itemOnCounter = GameManager.Instance.GetCafe.CurrentAreaArray[ areaIndex ].ItemInArea;
		// Every rule in this branch reads itemOnCounter.ItemIndex and IsTabled. For tabled items
		// the theme offsets further down run after the item-specific spot offsets and override
		// them.
		if( itemOnCounter != null )
		{
			//Seaside Special Item
			if(itemOnCounter.ItemIndex == 52)
			{
				// Both the spot and its parent must exist before the sibling "white table" is
				// looked up. FindChild searches only direct children of the parent.
				if( charSpot1 != null && charSpot1.parent != null )
					UtilityLib.SafeSetActive( charSpot1.parent.FindChild ("white table"), true );
			}
			
			//  Countertop item was activated and setup
			if( areaIndex < 10 && expansionIndex < 2)
			{
				// Plain layout, slots 0 to 9: the table is shown exactly when the item reports
				// IsTabled. Switching an area to an untabled item therefore also hides a table
				// left behind by the previous item.
				itemPlacements[ areaIndex ].gameObject.SetActive( itemOnCounter.IsTabled );
				
				if( itemOnCounter.IsTabled )
				{
					//  World sorting order for I-items
					SpriteRenderer waterRenderer = itemPlacements[ areaIndex ].GetComponent<SpriteRenderer>();
					// The table's order is the item entry plus the slot entry minus 10. For
					// example, with an item entry of 40 and a slot entry of 500, the table gets
					// 530, while the item sprite set further down gets 540.
					if (waterRenderer != null)
						waterRenderer.sortingOrder = sortingOrders[itemOnCounter.ItemIndex] + areaOrders[areaIndex]-	10;
				}
			}
			else if(areaIndex - 4 < 15 && expansionIndex == 2)
			{
				// Expansion layout: the test passes for areaIndex up to 18. The table comes from
				// index areaIndex-4, but the slot order comes from areaIndex-2. For example,
				// areaIndex 14 uses table 10 with slot order 12.
				itemPlacements[ areaIndex-4 ].gameObject.SetActive( itemOnCounter.IsTabled );
				
				if( itemOnCounter.IsTabled )
				{
					//  World sorting order for I-items
					SpriteRenderer waterRenderer = itemPlacements[ areaIndex-4 ].GetComponent<SpriteRenderer>();
					if (waterRenderer != null)
						waterRenderer.sortingOrder = sortingOrders[itemOnCounter.ItemIndex] + areaOrders[areaIndex-2]-	10;
				}
			}
			
			// Large areas 10, 11 and 19 each cover two smaller areas, so the tables of that pair
			// are hidden whatever the item is. The water placements of the pair are hidden too,
			// but only in theme 22.
			if( areaIndex == 10 )
			{
				itemPlacements[ 3 ].gameObject.SetActive( false );
				itemPlacements[ 4 ].gameObject.SetActive( false );
				
				if( GameManager.Instance.GetCafe.CafeTheme == 22)
				{
					waterPlacements[ 3 ].gameObject.SetActive( false );
					waterPlacements[ 4 ].gameObject.SetActive( false );
				}
			}
			else if( areaIndex == 11 )
			{
				itemPlacements[ 8 ].gameObject.SetActive( false );
				itemPlacements[ 9 ].gameObject.SetActive( false );
				
				if( GameManager.Instance.GetCafe.CafeTheme == 22)
				{
					waterPlacements[ 8 ].gameObject.SetActive( false );
					waterPlacements[ 9 ].gameObject.SetActive( false );
				}
			}
			else if( areaIndex == 19 )
			{
				// For area 19, the hidden tables 13 and 14 are where areas 17 and 18 land after
				// the areaIndex-4 table shift. The water entries 15 and 16 match the areaIndex-2
				// shift of the same two areas.
				itemPlacements[ 13 ].gameObject.SetActive( false );
				itemPlacements[ 14 ].gameObject.SetActive( false );
				
				if( GameManager.Instance.GetCafe.CafeTheme == 22)
				{
					waterPlacements[ 15 ].gameObject.SetActive( false );
					waterPlacements[ 16 ].gameObject.SetActive( false );
				}
			}
			
			/* ITEM MODELS */
			
			//  Update X positions (Normal)
			if( areaIndex < 12 && expansionIndex < 2)
			{
				// Plain layout, slots 0 to 11: x and y are replaced from the item's entry in
				// itemPositions, and z is kept from the existing transform.
				Vector3 itemLocalPos = itemTransforms[ areaIndex ].localPosition;
				itemLocalPos.x = itemPositions[ itemOnCounter.ItemIndex ].x;
				itemLocalPos.y = itemPositions[ itemOnCounter.ItemIndex ].y;
				itemTransforms[ areaIndex ].localPosition = itemLocalPos;
				
				Vector3 itemLocalScale = itemTransforms[ areaIndex ].localScale;
				// The scale becomes uniform from itemScales, and the value read just above is
				// discarded. Item 42 then has x forced to -1, which mirrors it at magnitude 1
				// whatever its table scale is.
				itemLocalScale = Vector3.one * itemScales[ itemOnCounter.ItemIndex ];
				
				if( itemOnCounter.ItemIndex == 42 )
				{
					itemLocalScale.x = -1.0f;
				}
				
				// Only y and z are made positive, so a negative table scale mirrors the model
				// horizontally. For example, a table scale of -0.5 yields (-0.5, 0.5, 0.5).
				itemLocalScale.y = Mathf.Abs(itemLocalScale.y);
				itemLocalScale.z = Mathf.Abs(itemLocalScale.z);
				
				itemTransforms[ areaIndex ].localScale = itemLocalScale;
				
				//  World sorting order for I-items
				itemRenderers[ areaIndex ].sortingOrder = sortingOrders[itemOnCounter.ItemIndex] + areaOrders[areaIndex];
				
				// Just before this, the item sprite's order was set to the item entry plus the
				// slot entry, ten above its table. The sprite then comes from the item itself.
				itemRenderers[ areaIndex ].sprite = itemOnCounter.GetSprite;
				
				// The renderer is re-enabled because the empty-area branch disables it and clears
				// its sprite. Without this, an area that was empty and then gets an item would
				// stay invisible.
				itemRenderers[ areaIndex ].enabled = true;
			}
			//  Update X positions (Expansion)
			else if(areaIndex-2 < 18 && expansionIndex == 2)
			{
				// Expansion layout: this branch runs for areaIndex up to 19 and writes the same
				// position, scale, order and sprite to slot areaIndex-2. For example, area 15
				// updates model slot 13, taking the slot order from entry 13 as well.
				Vector3 itemLocalPos = itemTransforms[ areaIndex-2 ].localPosition;
				itemLocalPos.x = itemPositions[ itemOnCounter.ItemIndex ].x;
				itemLocalPos.y = itemPositions[ itemOnCounter.ItemIndex ].y;
				itemTransforms[ areaIndex-2 ].localPosition = itemLocalPos;
				
				Vector3 itemLocalScale = itemTransforms[ areaIndex-2 ].localScale;
				itemLocalScale = Vector3.one * itemScales[ itemOnCounter.ItemIndex ];
				
				// Same mirror rule as the plain layout: item 42 gets x = -1 before y and z are
				// forced positive.
				if( itemOnCounter.ItemIndex == 42 )
				{
					itemLocalScale.x = -1.0f;
				}
				
				itemLocalScale.y = Mathf.Abs(itemLocalScale.y);
				itemLocalScale.z = Mathf.Abs(itemLocalScale.z);
				
				itemTransforms[ areaIndex-2 ].localScale = itemLocalScale;
				
				//  World sorting order for I-items
				itemRenderers[ areaIndex-2 ].sortingOrder = sortingOrders[itemOnCounter.ItemIndex] + areaOrders[areaIndex-2];
				
				itemRenderers[ areaIndex-2 ].sprite = itemOnCounter.GetSprite;
				
				itemRenderers[ areaIndex-2 ].enabled = true;
			}
			
			//  ITEM-SPECIFIC CHARACTER SPOT ADJUSTMENTS
			if( itemOnCounter.ItemIndex == 9 || itemOnCounter.ItemIndex == 10 )
			{
				//  Water barrel and mint
				charSpots[ areaIndex ].localPosition = new Vector3( 150.0f, -150.0f, 0.0f);
				
				// Each spot assignment in this chain replaces the whole local position rather than
				// offsetting it. For items 9 and 10, the large areas 10, 11 and 19 keep y at -150
				// and pull x in from 150 to 30.
				if(areaIndex == 10 || areaIndex == 11 || areaIndex == 19)
				charSpots[ areaIndex ].localPosition = new Vector3( 30.0f, -150.0f, 0.0f);
			}
			else if( itemOnCounter.ItemIndex == 1 )
			{
				//  Tea kettle
				charSpots[ areaIndex ].localPosition = new Vector3( 0.0f, -70.0f, 0.0f);
			}
			else if( itemOnCounter.ItemIndex == 4 )
			{
				//  Wine bin
				charSpots[ areaIndex ].localPosition = new Vector3( 120.0f, 40.0f, 0.0f);
			}
			else if( itemOnCounter.ItemIndex == 78 )
			{
				//  Goldfish
				charSpots[ areaIndex ].localPosition = new Vector3( -110.0f, -150.0f, 0.0f);
				
				if(areaIndex == 10 || areaIndex == 11 || areaIndex == 19)
				{
					Vector3 charScaleLocal = charSpots[ areaIndex ].localScale;
					// The current x scale is multiplied by -1 rather than set. The result depends
					// on the spot's current sign, so applying this twice to the same spot without
					// resetting its scale flips it back.
					charScaleLocal.x *= -1.0f;
					charSpots[ areaIndex ].localScale = charScaleLocal;
					
					charSpots[ areaIndex ].localPosition = new Vector3( 80.0f, -150.0f, 0.0f);
				}
			}
			else if( itemOnCounter.ItemIndex == 79 )
			{
				//  Yakitori station and prep
				if(charIndex == 26)
				{
					// With character 26 the yakitori station uses one fixed offset and skips the
					// large-area mirroring in the else branch.
					charSpots[ areaIndex ].localPosition = new Vector3( 0.0f, -60.0f, 0.0f);
				}
				else
				{
					charSpots[ areaIndex ].localPosition = new Vector3( 80.0f, -110.0f, 0.0f);
					
					
					if(areaIndex == 10 || areaIndex == 11 || areaIndex == 19)
					{
						Vector3 charScaleLocal = charSpots[ areaIndex ].localScale;
						charScaleLocal.x *= -1.0f;
						charSpots[ areaIndex ].localScale = charScaleLocal;
						
						charSpots[ areaIndex ].localPosition = new Vector3( -110.0f, -110.0f, 0.0f);
					}
				}
			}
			else if( itemOnCounter.ItemIndex == 80 )
			{
				//  maid cafe kettuchup
				charSpots[ areaIndex ].localPosition = Vector3.zero;
			}
			else if( itemOnCounter.ItemIndex == 85 )
			{
				//  RACE PRACTICE TRACK
				//  Keep adjusting the "chair" because of the narrower width
				
				//  Only load the RacePracticeArea when this item is used
				if(GameScene.Instance.m_racePracticeArea == null)
				{
					// The track is loaded once and kept in m_racePracticeArea; later calls here
					// reuse and reparent the same object. AdjustCharAnimByItemIndex instead
					// destroys and reloads it for this item.
					GameScene.Instance.m_racePracticeArea = ResourceLoader.GetResource(PrefabID.RacePracticeAreaFront);
				}
				
				// Maps the second seat of each large area onto the large area's slot: 13 becomes
				// 11, 12 becomes 10 and 20 becomes 19. Every other value passes through unchanged.
				// The same mapping recurs for every attached prop in this file.
				int adjustIndex = areaIndex;
				
				if(adjustIndex == 13)
					adjustIndex = 11;
				
				if(adjustIndex == 12)
					adjustIndex = 10;
				
				if(adjustIndex == 20)
					adjustIndex = 19;
				
				// In the expansion layout the mapped slot is shifted by -2 like the other item
				// arrays. For example, areaIndex 20 with expansionIndex 2 gives 19 - 2 = 17, while
				// areaIndex 13 with expansionIndex 0 gives 11.
				int expansionAdjust = 0;
				
				if(expansionIndex == 2)
					expansionAdjust = 2;
				
				if(GameScene.Instance.m_racePracticeArea != null)
				{
					// The track is reparented with zero local position and unit scale, so it takes
					// the placement and size of the item slot it hangs under.
					GameScene.Instance.m_racePracticeArea.transform.parent = GameScene.Instance.m_areaItemTransforms[ adjustIndex-expansionAdjust ];
					
					GameScene.Instance.m_racePracticeArea.transform.localPosition = Vector3.zero;
					GameScene.Instance.m_racePracticeArea.transform.localScale = Vector3.one;
				}
			}
			
			/* I-ITEM POSITIONS */
			
			//  Adjustments for comicRed table guest spot offset
			if(GameManager.Instance.GetCafe.CafeTheme == 9)
			{
				// Theme spot offsets apply only to tabled items. Slots are grouped as 0 to 4, 5 to
				// 9 and 14 to 18; slots 10 to 13 and 19 onward keep whatever the item-specific
				// rules above set.
				if(itemOnCounter.IsTabled)
				{
					if(areaIndex < 5)
						charSpots[ areaIndex ].localPosition = new Vector3( 20.0f, 10.0f, 0.0f);
					else if(areaIndex < 10)
						charSpots[ areaIndex ].localPosition = new Vector3( 50.0f, 50.0f, 0.0f);
					else if(areaIndex >= 14 && areaIndex <= 18)
						charSpots[ areaIndex ].localPosition = new Vector3( 20.0f, 10.0f, 0.0f);
				}
			}
			//  Adjustments for comicBlue table guest spot offset
			else if(GameManager.Instance.GetCafe.CafeTheme == 10)
			{
				// Theme 10 uses the same three groups as theme 9, with the two offsets swapped
				// between them.
				if(itemOnCounter.IsTabled)
				{
					if(areaIndex < 5)
						charSpots[ areaIndex ].localPosition = new Vector3( 50.0f, 50.0f, 0.0f);
					else if(areaIndex < 10)
						charSpots[ areaIndex ].localPosition = new Vector3( 20.0f, 10.0f, 0.0f);
					else if(areaIndex >= 14 && areaIndex <= 18)
						charSpots[ areaIndex ].localPosition = new Vector3( 50.0f, 50.0f, 0.0f);
				}
			}
				//  Adjustments for MAT table guest spot offset
			else if(GameManager.Instance.GetCafe.CafeTheme == 11)
			{
				// Theme 11 moves only slots 0 to 4. This is the same range that _isOnMat reports
				// as mats for this theme.
				if(itemOnCounter.IsTabled)
				{
					if(areaIndex < 5)
						charSpots[ areaIndex ].localPosition = new Vector3( 30.0f, 70.0f, 0.0f);
				}
			}
				//  Adjustments for FUTON/TATAMI table guest spot offset
			else if(GameManager.Instance.GetCafe.CafeTheme == 12 || GameManager.Instance.GetCafe.CafeTheme == 13)
			{
				// Themes 12 and 13 share one set of offsets. The two outer groups get (30, 50) and
				// slots 5 to 9 get (30, 70).
				if(itemOnCounter.IsTabled)
				{
					if(areaIndex < 5)
						charSpots[ areaIndex ].localPosition = new Vector3( 30.0f, 50.0f, 0.0f);
					else if(areaIndex < 10)
						charSpots[ areaIndex ].localPosition = new Vector3( 30.0f, 70.0f, 0.0f);
					else if(areaIndex >= 14 && areaIndex <= 18)
						charSpots[ areaIndex ].localPosition = new Vector3( 30.0f, 50.0f, 0.0f);
				}
			}
			
			//  Onigiri, okayu, rice ball positions
			if(itemOnCounter.ItemIndex == 17 || itemOnCounter.ItemIndex == 18 || itemOnCounter.ItemIndex == 19)
			{
				// The rice items place the character at (95, -50) after the theme offsets have
				// run, so this replaces any theme offset for them.
				charSpots[ areaIndex ].localPosition = new Vector3( 95.0f, -50.0f, 0.0f);
				
				//	fix sorting order for Character, since Onigiri or Okayu is a big item
				if( expansionIndex < 2)
				{
					// The table's order is recomputed whether or not the item is tabled and
					// whether or not the table is active. The indexing matches the earlier table
					// code: slot areaIndex in the plain layout, and table areaIndex-4 with slot
					// order areaIndex-2 otherwise.
					SpriteRenderer waterRenderer = itemPlacements[ areaIndex ].GetComponent<SpriteRenderer>();
					if (waterRenderer != null)
						waterRenderer.sortingOrder = sortingOrders[itemOnCounter.ItemIndex] + areaOrders[areaIndex]-	10;
				}
				else
				{
					SpriteRenderer waterRenderer = itemPlacements[ areaIndex-4 ].GetComponent<SpriteRenderer>();
					if (waterRenderer != null)
						waterRenderer.sortingOrder = sortingOrders[itemOnCounter.ItemIndex] + areaOrders[areaIndex-2]-	10;
				}
			}
			
			/* CHARACTER ANIMATIONS BY TYPE */
			if( charIndex != -1 )
			{
				//  These are items where the character should not be visible
				if( itemOnCounter.ItemIndex == 1 || itemOnCounter.ItemIndex == 2 || itemOnCounter.ItemIndex == 38 || itemOnCounter.ItemIndex == 43
					|| itemOnCounter.ItemIndex == 50 || itemOnCounter.ItemIndex == 73 || itemOnCounter.ItemIndex == 77 || itemOnCounter.ItemIndex == 98
					|| itemOnCounter.ItemIndex == 105 || ( itemOnCounter.ItemIndex == 86 && charIndex == 30) )
				{
					// Only when a character is present: items in the list above hide their model
					// only when they are that character's favourite. Otherwise they fall through
					// to the per-item rules below.
					if(CharacterManager.Instance.CharacterList[charIndex].FavoriteItemIndex == itemOnCounter.ItemIndex)
					{
						//  Normal
						if(expansionIndex < 2)
							itemTransforms[ areaIndex ].gameObject.SetActive( false );
						else if(expansionIndex == 2 && areaIndex-2 < 18)
							itemTransforms[ areaIndex-2 ].gameObject.SetActive( false );
						
						// Leaves AdjustItems at once. Nothing follows the character block, so the
						// only effect is that none of the per-item hiding rules below run for this
						// call.
						return;
					}
				}
				
				//	Exception - Butler while In the couch area should not be visible
				if( (itemOnCounter.ItemIndex == 86 && charIndex != 30) || itemOnCounter.ItemIndex == 92)
				{
					// Keeps the spot's current y and sets x to 50 and z to 0. For item 86 this
					// applies to every character except 30, which takes the couch branch further
					// down.
					charSpots[ areaIndex ].transform.localPosition = new Vector3(50, charSpots[ areaIndex ].transform.localPosition.y, 0);
				}
				//  Dining Area
				else if( itemOnCounter.ItemIndex == 70 )
				{
					//  adjust for details
					int adjustIndex = areaIndex;
					
					// The same slot mapping as for the race track is applied, so a second-seat
					// area hides the large area's model rather than its own.
					if(adjustIndex == 13)
						adjustIndex = 11;
					
					if(adjustIndex == 12)
						adjustIndex = 10;
					
					if(adjustIndex == 20)
						adjustIndex = 19;
					
					// Any expansionIndex of 2 or more subtracts 2 here. For example, area 12 in
					// the plain layout hides model 10, and area 20 in the expansion layout hides
					// model 17.
					if(expansionIndex < 2)
						itemTransforms[ adjustIndex ].gameObject.SetActive(false);
					else
						itemTransforms[ adjustIndex-2].gameObject.SetActive(false);
				}
				else if( itemOnCounter.ItemIndex == 86 && charIndex == 30) //Couch Area only
				{
					//  Adjust for Dining Couch only
					if(expansionIndex < 2)
						itemTransforms[ areaIndex ].gameObject.SetActive(false);
					else if(expansionIndex == 2 && areaIndex-2 < 18)
						itemTransforms[ areaIndex-2].gameObject.SetActive(false);
					
					//  adjust for couch area props
					if( GameManager.Instance.GetCafe.CafeTheme >= 9 && GameManager.Instance.GetCafe.CafeTheme <= 10 )
					{
						// The model was already hidden just above; each theme branch hides the
						// same slot again and adds a spot offset. For themes 9 and 10 the spot
						// goes to (30, 100). The spot index stays at areaIndex while the model
						// index shifts.
						if(expansionIndex < 2)
						{
							itemTransforms[ areaIndex ].gameObject.SetActive(false);
							
							//  move bell on table to be clear of bell being used state
							charSpots[ areaIndex ].transform.localPosition = new Vector3(30,100, 0);
						}
						else if(expansionIndex == 2 && areaIndex-2 < 18)
						{
							itemTransforms[ areaIndex-2 ].gameObject.SetActive(false);
							
							//  move bell on table to be clear of bell being used state
							charSpots[ areaIndex ].transform.localPosition = new Vector3(30,100, 0);
						}
					}
					//MAT - Adjustments for MAT table guest spot offset
					else if(GameManager.Instance.GetCafe.CafeTheme >= 11 && GameManager.Instance.GetCafe.CafeTheme <= 13 )
					{
						// Theme 11 splits by mat. With expansionIndex 0, slots under 5 get (30,
						// 150) and the rest get (30, 20). _isOnMat returns true only for those low
						// slots in this theme.
						if( GameManager.Instance.GetCafe.CafeTheme == 11)
						{
							if(expansionIndex < 1)
							{
								if(_isOnMat(areaIndex))
								{
									//  move bell on table to be clear of bell being used state
									itemTransforms[ areaIndex ].gameObject.SetActive(false);
									charSpots[ areaIndex ].transform.localPosition = new Vector3(30, 150, 0);
								}
								else
								{
									//  move bell on table to be clear of bell being used state
									itemTransforms[ areaIndex ].gameObject.SetActive(false);
									charSpots[ areaIndex ].transform.localPosition = new Vector3(30, 20, 0);
								}
							}
							else if(expansionIndex == 2 || expansionIndex == 1)
							{
								//  move bell on table to be clear of bell being used state
								if(areaIndex-2 < 18)
								{
									// Here expansionIndex 1 also uses the shifted model slot
									// areaIndex-2, whereas the other branches shift only for 2.
									// The spot always gets (30, 20) in this case.
									itemTransforms[ areaIndex-2 ].gameObject.SetActive(false);
									charSpots[ areaIndex ].transform.localPosition = new Vector3(30,20, 0);
								}
							}
						}
						else
						{
							// Themes 12 and 13 give every couch spot (30, 150) in either layout.
							if(expansionIndex < 2)
							{
								//  move bell on table to be clear of bell being used state
								itemTransforms[ areaIndex ].gameObject.SetActive(false);
								charSpots[ areaIndex ].transform.localPosition = new Vector3(30, 150, 0);
							}
							else if(expansionIndex == 2 && areaIndex-2 < 18)
							{
								//  move bell on table to be clear of bell being used state
								itemTransforms[ areaIndex-2 ].gameObject.SetActive(false);
								charSpots[ areaIndex ].transform.localPosition = new Vector3(30, 150, 0);
							}
						}
					}
					//  everything else
					else
					{
						// Any other theme puts the couch spot at (30, 20).
						if(expansionIndex < 2)
						{
							//  move bell on table to be clear of bell being used state
							itemTransforms[ areaIndex ].gameObject.SetActive(false);
							charSpots[ areaIndex ].transform.localPosition = new Vector3(30, 20, 0);
						}
						else if(expansionIndex == 2 && areaIndex-2 < 18)
						{
							//  move bell on table to be clear of bell being used state
							itemTransforms[ areaIndex-2 ].gameObject.SetActive(false);
							charSpots[ areaIndex ].transform.localPosition = new Vector3(30, 20, 0);
						}
					}
				}
				else if( itemOnCounter.ItemIndex == 93 && charIndex == 26 ) //Custom Special
				{
					//  Cat Cafe
					//  Adjust for details
					if(expansionIndex < 2)
						itemTransforms[ areaIndex ].gameObject.SetActive(false);
					else if(expansionIndex == 2 && areaIndex-2 < 18)
						itemTransforms[ areaIndex-2].gameObject.SetActive(false);
				}
				else if( itemOnCounter.ItemIndex == 95 )
				{
					//  Goth props
					int adjustIndex = areaIndex;
					
					if(adjustIndex == 13)
						adjustIndex = 11;
					
					if(adjustIndex == 12)
						adjustIndex = 10;
					
					if(adjustIndex == 20)
						adjustIndex = 19;
					
					// Uses the same slot mapping as item 70. For this item,
					// AdjustCharAnimByItemIndex attaches the gothic table set under the parent of
					// the same mapped slot.
					if(expansionIndex < 2)
						itemTransforms[ adjustIndex ].gameObject.SetActive(false);
					else
						itemTransforms[ adjustIndex-2].gameObject.SetActive(false);
				}
				else if( itemOnCounter.ItemIndex == 107  || itemOnCounter.ItemIndex == 109)
				{
					//  BigBucket //  Custom Special Onsen + //  Stool Custom Special
					int adjustIndex = areaIndex;
					
					if(adjustIndex == 13)
						adjustIndex = 11;
					
					if(adjustIndex == 12)
						adjustIndex = 10;
					
					if(adjustIndex == 20)
						adjustIndex = 19;
					
					// Items 107 and 109 also hide the mapped slot. AdjustCharAnimByItemIndex
					// attaches the bucket or stool prop under that slot's parent.
					if(expansionIndex < 2)
						itemTransforms[ adjustIndex ].gameObject.SetActive(false);
					else
						itemTransforms[ adjustIndex-2].gameObject.SetActive(false);
				}
				else if( itemOnCounter.ItemIndex == 99 || itemOnCounter.ItemIndex == 98 || itemOnCounter.ItemIndex == 105)
				{
					//  SmallBucket // Duck //  LilyPad Color Summer Items
					
					//  edge case - Bucket is on the Onsen Custom Special Cafe Theme, and update to character is handled above
					if(GameManager.Instance.GetCafe.CafeTheme != 22 && itemOnCounter.ItemIndex != 99)
						return;
					
					// Just above, AdjustItems returns for items 98 and 105 outside theme 22,
					// leaving their models visible. Item 99 always continues to this point and is
					// hidden.
					if(expansionIndex < 2)
						itemTransforms[ areaIndex ].gameObject.SetActive(false);
					else if(expansionIndex == 2 && areaIndex-2 < 18)
						itemTransforms[ areaIndex-2].gameObject.SetActive(false);
				}
				else if( itemOnCounter.ItemIndex == 129 )
				{
					//  Kite Custom Special (Holiday Spring)
					//  no smarts - this is a full stadning up model
					if(expansionIndex < 2)
						itemTransforms[ areaIndex ].gameObject.SetActive(false);
					else if(expansionIndex == 2 && areaIndex-2 < 18)
						itemTransforms[ areaIndex-2].gameObject.SetActive(false);
				}
				else if( itemOnCounter.ItemIndex == 131 || itemOnCounter.ItemIndex == 132 )
				{
					//  Bell Custom Special (Holiday Spring) + //  Kotatsu Custom Special (Holiday Winter)
					int adjustIndex = areaIndex;
					
					if(adjustIndex == 13)
						adjustIndex = 11;
					
					if(adjustIndex == 12)
						adjustIndex = 10;
					
					if(adjustIndex == 20)
						adjustIndex = 19;
					
					// Items 131 and 132 hide the mapped slot. Unlike the other items here, any
					// expansionIndex of 2 or more shifts the index.
					if(expansionIndex < 2)
						itemTransforms[ adjustIndex ].gameObject.SetActive(false);
					else
						itemTransforms[ adjustIndex-2].gameObject.SetActive(false);
				}
				else if( itemOnCounter.ItemIndex == 134 || itemOnCounter.ItemIndex == 135 )
				{
					//  Fort Custom Special (Holiday Winter) + //  PillowFight Custom Special (Holiday Winter)
					int adjustIndex = areaIndex;
					
					if(adjustIndex == 13)
						adjustIndex = 11;
					
					if(adjustIndex == 12)
						adjustIndex = 10;
					
					if(adjustIndex == 20)
						adjustIndex = 19;
					
					// Items 134 and 135 follow the same mapped-slot rule. Their props are loaded
					// under the character spot's parent by AdjustCharAnimByItemIndex.
					if(expansionIndex < 2)
						itemTransforms[ adjustIndex ].gameObject.SetActive(false);
					else
						itemTransforms[ adjustIndex-2].gameObject.SetActive(false);
				}
				else if( itemOnCounter.ItemIndex == 144 || itemOnCounter.ItemIndex == 141 || itemOnCounter.ItemIndex == 143)
				{
					//  SpaSit Custom Special (Holiday Winter) +
					//  BlankLeg Custom Special (Holiday Winter) +
					//  SleepingBag Custom Special (Holiday Winter)
					
					//  full body animations
					if(expansionIndex < 2)
						itemTransforms[ areaIndex ].gameObject.SetActive(false);
					else if(expansionIndex == 2 && areaIndex-2 < 18)
						itemTransforms[ areaIndex-2].gameObject.SetActive(false);
				}
				else if( itemOnCounter.ItemIndex == 146 )
				{
					//  Hiding the model for the swingset for the character
					if(expansionIndex < 2)
						itemTransforms[ areaIndex ].gameObject.SetActive(false);
					else if(expansionIndex == 2 && areaIndex-2 < 18)
						itemTransforms[ areaIndex-2].gameObject.SetActive(false);
				}
				else if( itemOnCounter.ItemIndex == 145 )
				{
					//  Hiding the model for the gondola for the character
					if(expansionIndex < 2)
						itemTransforms[ areaIndex ].gameObject.SetActive(false);
					else if(expansionIndex == 2 && areaIndex-2 < 18)
						itemTransforms[ areaIndex-2].gameObject.SetActive(false);
				}
				else if( itemOnCounter.ItemIndex == 147 )
				{
					//  Hiding the model for the spaghetti for the character
					if(expansionIndex < 2)
						itemTransforms[ areaIndex ].gameObject.SetActive(false);
					else if(expansionIndex == 2 && areaIndex-2 < 18)
						itemTransforms[ areaIndex-2].gameObject.SetActive(false);
				}
				else if( itemOnCounter.ItemIndex == 157 )
				{
					//  Hiding the model for the bench for the character
					if(expansionIndex < 2)
						itemTransforms[ areaIndex ].gameObject.SetActive(false);
					else if(expansionIndex == 2 && areaIndex-2 < 18)
						itemTransforms[ areaIndex-2].gameObject.SetActive(false);
				}
				
			}
			
		}
		//  This is the EMPTY counter case
		else
		{
			//  Adjust for Dining Couch only
			if(areaIndex == 10)
				areaItemTransforms[ 10 ].gameObject.SetActive(false);
			
			//  Adjust for Green Room Couch only
			if(areaIndex == 11)
				areaItemTransforms[ 11 ].gameObject.SetActive(false);
			
			//  Adjust for details
			if(areaIndex < 12 && expansionIndex < 2)
				areaItemTransforms[ areaIndex ].gameObject.SetActive(true);
			else if(areaIndex-2 < 18 && expansionIndex == 2)
				areaItemTransforms[ areaIndex-2].gameObject.SetActive(true);
			
			
			//  Adjust for Water Bunko SpecialFX
			if(areaIndex < 10 && expansionIndex < 2)
			{
				// Empty slot. The area-10 and area-11 switches above stick only in the expansion
				// layout, because with expansionIndex below 2 those areas fall into the first
				// activation branch and are turned back on. Plain slots 0 to 9 always show their
				// table here.
				itemPlacements[ areaIndex ].gameObject.SetActive(true);
				//  World sorting order for I-items
				SpriteRenderer waterRenderer = itemPlacements[ areaIndex ].GetComponent<SpriteRenderer>();
				// With no item, the table order is -10 plus the slot entry; this is the occupied
				// formula with the item term taken as zero. For example, a slot entry of 500 gives
				// 490.
				if (waterRenderer != null)
					waterRenderer.sortingOrder = -10 + areaOrders[areaIndex];
			}
			else if(areaIndex-4 < 15 && expansionIndex == 2)
			{
				// In the expansion layout the table again comes from areaIndex-4 and the order
				// from slot areaIndex-2, matching the occupied branch.
				itemPlacements[ areaIndex-4 ].gameObject.SetActive(true);
				//  World sorting order for I-items
				SpriteRenderer waterRenderer = itemPlacements[ areaIndex-4 ].GetComponent<SpriteRenderer>();
				if (waterRenderer != null)
					waterRenderer.sortingOrder = -10 + areaOrders[areaIndex-2];
			}
			
			//  Adjust for model if sometimes item models should be disabled
			if(areaIndex < 12 && itemRenderers[ areaIndex ] != null && expansionIndex < 2)
			{
				// Disabling the renderer and clearing its sprite are paired with the re-enable and
				// sprite assignment in the occupied branch. Unlike that branch, the renderer is
				// null-checked here.
				itemRenderers[ areaIndex ].enabled = false;
				
				itemRenderers[ areaIndex ].sprite = null;
			}
			else if(areaIndex-2 < 18 && itemRenderers[ areaIndex-2 ] != null && expansionIndex == 2)
			{
				// The expansion layout clears slot areaIndex-2 for any areaIndex up to 19.
				itemRenderers[ areaIndex-2 ].enabled = false;
				
				itemRenderers[ areaIndex-2 ].sprite = null;
			}
			
			// Only the position is reset. Scale, rotation and any new parent given to the spot by
			// the animation code (mirrored spots, spots moved under prop children) are left as
			// they are.
			if( charSpots[ areaIndex ] != null )
			{
				//  Update position back to starting position (or however the STATS scene sets it)
				charSpots[ areaIndex ].localPosition = Vector3.zero;
			}
		}
	}
	
	/// <summary>
	/// Shifts every SpriteRenderer and SVGRenderer under charObj by the slot's area sorting entry,
	/// then applies item-specific offsets. Because every write adds to the current value, calling
	/// it a second time on the same object shifts the orders again.
	/// </summary>
	public static void AdjustCharSortingOrderByItemIndex( GameObject charObj, int charIndex, int itemIndex, int areaIndex, int expansionIndex )
	{
		// The true argument includes inactive children, so hidden parts are shifted too and stay
		// in step with the rest if they are enabled later.
		SpriteRenderer[] charSpriteRenderers = charObj.GetComponentsInChildren<SpriteRenderer>(true);
		
		SVGRenderer[] charSVGRenderers = charObj.GetComponentsInChildren<SVGRenderer>(true);
		
		foreach( SpriteRenderer renderer in charSpriteRenderers )
		{
			// The plain layout adds the slot entry only for areas below 12. Any expansionIndex of
			// 2 or more adds entry areaIndex-2 for areas below 18. Outside those ranges only the
			// item offsets below apply.
			if(expansionIndex < 2)
			{
				if(renderer != null && areaIndex < 12)
				{
					// For example, a renderer at 5 in a slot whose entry is 300 ends at 305.
					renderer.sortingOrder += GameScene.m_areaSortingOrder[ areaIndex ];
				}
			}
			else
			{
				if(renderer != null && areaIndex < 18)
					renderer.sortingOrder += GameScene.m_areaSortingOrder[ areaIndex-2 ];
			}
			
			// Items 52, 50, 58 and 80 lift every sprite by 900, except in areas 12 and 13. Wine
			// (item 4) lowers them by 2000. Continuing the example, item 52 in area 3 takes 305 to
			// 1205.
			if(itemIndex == 52 || itemIndex == 50 || itemIndex == 58 || itemIndex == 80)
			{
				//  adjustment correct the sorting order of the practice track since its a chair item
				if(areaIndex != 13 && areaIndex != 12)
					renderer.sortingOrder += 900;
			}
			else if(itemIndex == 4)
			{
				//  adjusts for Wine
				renderer.sortingOrder -= 2000;
			}
		}
		
		// SVG parts get the same slot shift as the sprites but a longer list of item offsets.
		foreach( SVGRenderer renderer in charSVGRenderers )
		{
			if(expansionIndex < 2)
			{
				if(renderer != null && areaIndex < 12)
					renderer.sortingOrder += GameScene.m_areaSortingOrder[ areaIndex ];
			}
			else
			{
				if(renderer != null && areaIndex < 18)
					renderer.sortingOrder += GameScene.m_areaSortingOrder[ areaIndex-2 ];
			}
			
			// SVG parts also get +900 for items 73, 74, 76 and 77, which the sprite loop leaves
			// alone. Below, item 71 lowers SVG parts by 10300 only in areas 12 and 13, and item 79
			// lowers them by 12000 only for character 26.
			if(itemIndex == 52 || itemIndex == 50 || itemIndex == 58 ||
			   itemIndex == 73 || itemIndex == 74 || itemIndex == 76 || itemIndex == 77 || itemIndex == 80)
			{
				//  adjustment correct the sorting order of the practice track since its a chair item
				if(areaIndex != 13 && areaIndex != 12)
					renderer.sortingOrder += 900;
			}
			else if(itemIndex == 4)
			{
				//  adjusts for Wine
				renderer.sortingOrder -= 2000;
			}
			//  Adjust for Kid taiyaki
			else if(itemIndex == 71)
			{
				//  adjusts misordered taiyaki, since block is commong to all table items in all models
				
				if(areaIndex == 13 || areaIndex == 12)
				{
					//  adjust for second taiyaki in expansion
					renderer.sortingOrder -= 10300;
				}
			}
			else if(itemIndex == 79 && charIndex == 26)
			{
				//  adjusts for the yakitori station
				renderer.sortingOrder -= 12000;
			}
		}
	}
	
	/// <summary>
	/// Chooses and plays the character's animation for an item, in this precedence: favourite item,
	/// the character's entry in GameDatabase.CHAR_ANIM, GameDatabase.SITTABLE_ITEMS, the hard-coded
	/// item cases, the mat rule, item 93 for character 26, and finally the idle animation. Many
	/// cases also move the area's character spot, load shared props into GameScene.Instance fields,
	/// or attach a hand prop named "animProp". If charObj has no Animator, nothing runs, including
	/// the area buttons at the end.
	/// </summary>
	public static void AdjustCharAnimByItemIndex(GameObject charObj, int charIndex, int itemIndex, Transform charSpot1, int areaIndex, int expansionIndex )
	{
		Animator anim = charObj.GetComponent<Animator>();
		// charIndex indexes CharacterList directly, as well as the special and idle animation
		// tables and CHAR_ANIM. A value of -1, which AdjustItems accepts, would be out of range
		// here.
		Character selectCharacter = CharacterManager.Instance.CharacterList[ charIndex ];
		// Character spots are indexed by the raw areaIndex in every branch, whatever the layout.
		Transform[] charSpots = GameScene.Instance.AreaCharacterSpots;
		
		if( anim != null )
		{
			// A favourite takes precedence over every item-specific case below. An item that is
			// both a favourite and listed in CHAR_ANIM plays the favourite path only.
			if(itemIndex == selectCharacter.FavoriteItemIndex)
			{
				//play favorite item interaction animation
				anim.Play(CharacterManager.m_characterSpecialAnimation[charIndex]);
				
				//  Special Edge cases for favorites with Shorttorso afftix
				if(charIndex == 23)
				{
					if(selectCharacter.CurrentBody.GetOutfitType == CharacterCostume.OutfitType.ShortTorso)
					{
						anim.Play("TeaSpecialShortTorso");
					}
				}
				else if(charIndex == 24)
				{
					if(selectCharacter.CurrentBody.GetOutfitType == CharacterCostume.OutfitType.ShortTorso)
					{
						anim.Play("ArcherySpecialShortTorso");
					}
				}
				else if(charIndex == 33)
				{
					//  Adjust for Right hand wrench
					GameObject wrench = ResourceLoader.GetResource(PrefabID.Wrench);
					// The wrench is parented to the right hand with zero offset and unit scale.
					// Its renderer is sorted 20 below the hand's, so it draws behind the hand.
					Transform RightHandItemSpot = charObj.transform.FindChild("torso/rightShoulder/rightArm/rightHand");
					
					if(RightHandItemSpot != null )
					{
						wrench.transform.parent = RightHandItemSpot;
						wrench.transform.localScale = Vector3.one;
						wrench.transform.localPosition = Vector3.zero;
						
						SVGRenderer chracterRender = RightHandItemSpot.GetComponent<SVGRenderer>();
						SVGRenderer itemRender = wrench.GetComponentInChildren<SVGRenderer>();
						
						if(itemRender != null && chracterRender != null )
						{
							itemRender.sortingOrder = chracterRender.sortingOrder - 20;
						}
					}
				}
				
				//  Hide the split area buttons while the favorite is in use
				if(expansionIndex < 2)
				{
					// The lookup uses the area's AreaIndex id, not the slot number; ids 10, 11 and
					// 19 are the large areas. The plain layout uses the left and right calls,
					// while the expansion layout uses the indexed call with 0, 1 or 2.
					if(GameManager.Instance.GetCafe.CurrentAreaArray[ areaIndex ].AreaIndex == 10)
						GameScene.Instance.SplitLargeAreaButtonsLeft(false);
					else if(GameManager.Instance.GetCafe.CurrentAreaArray[ areaIndex ].AreaIndex == 11)
						GameScene.Instance.SplitLargeAreaButtonsRight(false);
				}
				else if(GameManager.Instance.GetCafe.CurrentAreaArray[ areaIndex ].AreaIndex == 10)
					GameScene.Instance.SplitLargeAreaButtonsIndex(false, 0);
				else if(GameManager.Instance.GetCafe.CurrentAreaArray[ areaIndex ].AreaIndex == 11)
					GameScene.Instance.SplitLargeAreaButtonsIndex(false, 1);
				else if(GameManager.Instance.GetCafe.CurrentAreaArray[ areaIndex ].AreaIndex == 19)
					GameScene.Instance.SplitLargeAreaButtonsIndex(false, 2);
				
				// For character 0 the chair is sorted 100 below the left foot. For example, a foot
				// at -500 puts the chair at -600. A missing foot or foot renderer leaves the
				// default of -21000, so the chair goes to -21100.
				if(charIndex == 0)
				{
					//  Keep the chair behind the foot
					int footSortingOrder = -21000;
					Transform footTransform = charObj.transform.FindChild("leftThigh/leftFoot");
					
					if(footTransform != null)
					{
						SVGRenderer footRenderer = footTransform.GetComponent<SVGRenderer>();
						
						if(footRenderer != null)
							footSortingOrder = footRenderer.sortingOrder;
					}
					
					Transform chairTransform = charObj.transform.FindChild("chair");
					
					if(chairTransform != null)
					{
						SVGRenderer chairRenderer = chairTransform.GetComponent<SVGRenderer>();
						
						if(chairRenderer != null)
							chairRenderer.sortingOrder = footSortingOrder - 100;
					}
				}
				
				// On a mat the favourite animation is replaced by kneeling, but only when the
				// favourite item is tabled. Characters 23 and 24 get their special kneeling
				// variants, and character 30 keeps the favourite animation.
				if(_isOnMat(areaIndex))
				{
					if(charIndex != 23 && charIndex != 24 && charIndex != 30)
					{
						// The item is looked up by itemIndex in the cafe's ItemList, not taken
						// from the area, in order to read its IsTabled flag.
						Item favoriteItem = GameManager.Instance.GetCafe.ItemList[ itemIndex ];
						bool isFavoriteTabled = favoriteItem.IsTabled;
						
						if(isFavoriteTabled)
						{
							if(selectCharacter.CurrentBody.GetOutfitType == CharacterCostume.OutfitType.Apron)
							{
								anim.Play("KneelingApron");
							}
							else if(selectCharacter.CurrentBody.GetOutfitType == CharacterCostume.OutfitType.Cape)
							{
								anim.Play("KneelingCape");
							}
							else if(selectCharacter.CurrentBody.GetOutfitType == CharacterCostume.OutfitType.ShortTorso)
							{
								anim.Play("KneelingShortTorso");
							}
							else
							{
								// With int arguments, Random.Range excludes the upper bound.
								// random is therefore 0 to 3, and each of the four kneeling states
								// is equally likely.
								int random = Random.Range(0, 4);
								
								switch (random)
								{
								case 0:
									anim.Play("Kneeling");
									break;
								case 1:
									anim.Play("Kneeling2");
									break;
								case 2:
									anim.Play("Kneeling3");
									break;
								case 3:
									anim.Play("Kneeling4");
									break;
								}
							}
						}
					}
					else if(charIndex == 23)
					{
						// Characters 23 and 24 kneel on any mat, whether or not the item is
						// tabled, and choose the short-torso variant by outfit.
						if(selectCharacter.CurrentBody.GetOutfitType == CharacterCostume.OutfitType.ShortTorso)
							anim.Play("TeaSpecialKneelingShortTorso");
						else
							anim.Play("TeaSpecialKneeling");
					}
					else if(charIndex == 24)
					{
						if(selectCharacter.CurrentBody.GetOutfitType == CharacterCostume.OutfitType.ShortTorso)
							anim.Play("ArcherySpecialKneelingShortTorso");
						else
							anim.Play("ArcherySpecialKneeling");
					}
				}
			}
			else if( GameDatabase.CHAR_ANIM[charIndex].ContainsKey( itemIndex ) )
			{
				// "null" is a sentinel string here: a table entry holding exactly that text plays
				// nothing. ContainsKey has already passed, so TryGetValue finds the entry.
				string animName = "null";
				
				GameDatabase.CHAR_ANIM[charIndex].TryGetValue( itemIndex, out animName);

				if(animName != "null")
				{
					//  All items animations set here
					anim.Play(animName);
				}
			}
			else if(GameDatabase.SITTABLE_ITEMS.Contains(itemIndex) )
			{
				// Sittable items choose Sitting, SittingApron or SittingShortTorso by outfit; any
				// other outfit uses plain Sitting.
				if(selectCharacter.CurrentBody.GetOutfitType == CharacterCostume.OutfitType.Apron)
				{
					anim.Play("SittingApron");
				}
				else if(selectCharacter.CurrentBody.GetOutfitType == CharacterCostume.OutfitType.ShortTorso)
				{
					anim.Play("SittingShortTorso");
				}
				else
				{
					anim.Play("Sitting");
				}
				
				// For items 100 and 104 the spot is set to the absolute scale (-0.3, 0.3, 1),
				// which mirrors it whatever its previous sign was.
				if(itemIndex == 100 || itemIndex == 104)
				{
					//  adjustment for twinchairs, since we want to flip guest in the front chair
					
					Transform charTransform = null;
					
					if(GameScene.Instance.AreaCharacterSpots[ areaIndex ] != null)
						charTransform = GameScene.Instance.AreaCharacterSpots[ areaIndex ].transform;
					
					if(charTransform != null)
					{
						charTransform.localScale = new Vector3(-0.3f,0.3f,1);
					}
				}
			}
			else if(itemIndex == 52)
			{
				//  sitting anim for seaside special item (beach chair)
				anim.Play("Sitting");
				
				// The beach chair mirrors charSpot1 and moves it 131 units left, but only for
				// first seats. Second seats (areas 12, 13 and 20) and a null charSpot1 are left in
				// place.
				if(charSpot1 != null && areaIndex != 13 && areaIndex != 12 && areaIndex != 20)
				{
					charSpot1.localScale = new Vector3(-0.3f,0.3f,1);
					charSpot1.localPosition = Vector3.left * 131;
				}
			}
			else if(itemIndex == 69)
			{
				//  kneeling anim for custom special taiyaki
				
				if(selectCharacter.CurrentBody.GetOutfitType == CharacterCostume.OutfitType.Apron)
				{
					anim.Play("KneelingApron");
				}
				else if(selectCharacter.CurrentBody.GetOutfitType == CharacterCostume.OutfitType.Cape)
				{
					anim.Play("KneelingCape");
				}
				else if(selectCharacter.CurrentBody.GetOutfitType == CharacterCostume.OutfitType.ShortTorso)
				{
					anim.Play("KneelingShortTorso");
				}
				else
				{
					//  make sure this is random for the taiyaki since its 50/50
					int random = Random.Range(0, 4);
					
					switch (random)
					{
					case 0:
						anim.Play("Kneeling");
						break;
					case 1:
						anim.Play("Kneeling2");
						break;
					case 2:
						anim.Play("Kneeling3");
						break;
					case 3:
						anim.Play("Kneeling4");
						break;
					}
				}
			}
			else if(itemIndex == 70)
			{
				//  beach ball animation
				
				//  Only load the bounceball when this item is used
				int adjustIndex = areaIndex;
				
				// Same second-seat mapping as elsewhere: 13 becomes 11, 12 becomes 10 and 20
				// becomes 19.
				if(adjustIndex == 13)
					adjustIndex = 11;
				
				if(adjustIndex == 12)
					adjustIndex = 10;
				
				if(adjustIndex == 20)
					adjustIndex = 19;
				
				// Any existing ball is passed to SafeDestroy and the field cleared, then a fresh
				// ball is loaded. Other props in this method are reused once loaded instead.
				if(GameScene.Instance.m_bounceBall != null)
				{
					UtilityLib.SafeDestroy(GameScene.Instance.m_bounceBall);
					GameScene.Instance.m_bounceBall = null;
				}
				
				if(GameScene.Instance.m_bounceBall == null)
				{
					GameScene.Instance.m_bounceBall = ResourceLoader.GetResource(PrefabID.Beachball);
				}
				
				int expansionAdjust = 0;
				
				if(expansionIndex == 2)
					expansionAdjust = 2;
				
				if(GameScene.Instance.m_bounceBall != null)
				{
					// The ball hangs under the parent of the item slot, not the slot itself. It
					// therefore stays visible when AdjustItems hides that slot's model for item
					// 70. Its scale is 0.4.
					GameScene.Instance.m_bounceBall.transform.parent = GameScene.Instance.m_areaItemTransforms[ adjustIndex-expansionAdjust ].parent;
					
					GameScene.Instance.m_bounceBall.transform.localPosition = Vector3.zero;
					GameScene.Instance.m_bounceBall.transform.localScale = Vector3.one * 0.4f;
				}
				
				// Areas other than 12, 13 and 20 are first seats. The partner is checked at
				// areaIndex+2 in the plain layout and at areaIndex+1 in the expansion layout. For
				// example, area 10 with expansionIndex 0 checks area 12.
				if(areaIndex != 13 && areaIndex != 12 && areaIndex != 20)
				{
					if(charSpot1 != null)
					{
						charSpot1.localScale = new Vector3(-0.3f,0.3f,1);
						charSpot1.localPosition = Vector3.left * 65;
					}
					
					if( (expansionIndex < 2 && GameManager.Instance.GetCafe.CurrentAreaArray[areaIndex+2].CharacterIndexInArea != -1) ||
					    (expansionIndex == 2 && GameManager.Instance.GetCafe.CurrentAreaArray[areaIndex+ 1].CharacterIndexInArea != -1 ))
					{
						// Doubles starts at normalized time 0 in the first seat and at 0.5 in the
						// second, so the two characters play half a cycle apart.
						anim.Play ("VolleyBallDoubles", 0, 0.0f);
						
						if(GameScene.Instance.m_bounceBall != null)
						{
							charSpots[ areaIndex ].transform.localPosition = new Vector3(-85, -40, 0);
							
							// Each doubles start also restarts the ball's "Beach Volleyball" child
							// animation from time 0.
							GameScene.Instance.m_bounceBall.transform.FindChild ("Beach Volleyball").GetComponent<Animator>().Play ("ballDoubles", 0, 0.0f);
						}
					}
					else
					{
						anim.Play ("VolleyballSolo");
					}
				}
				else
				{
					// Second seats look back by the same amounts: areaIndex-2 in the plain layout
					// and areaIndex-1 in the expansion layout. Seeing a partner there, they play
					// the doubles half.
					if( (expansionIndex < 2 && GameManager.Instance.GetCafe.CurrentAreaArray[areaIndex-2].CharacterIndexInArea != -1) ||
					    (expansionIndex == 2 && GameManager.Instance.GetCafe.CurrentAreaArray[areaIndex-1].CharacterIndexInArea != -1 ))
					{
						anim.Play ("VolleyBallDoubles", 0, 0.5f);
						
						if(GameScene.Instance.m_bounceBall != null)
						{
							charSpots[ areaIndex ].transform.localPosition = new Vector3(150, -50, 0);
							
							GameScene.Instance.m_bounceBall.transform.FindChild ("Beach Volleyball").GetComponent<Animator>().Play ("ballDoubles", 0, 0.0f);
						}
					}
					else
					{
						anim.Play ("VolleyballSolo");
					}
				}
			}
			else if(itemIndex == 71)
			{
				if(expansionIndex < 2)
				{
					// A second seat (12 or 13 in the plain layout) with someone in areaIndex-2
					// plays the two-person role. Every other case plays the solo role and moves
					// the spot to (-10, -40).
					if( (areaIndex == 13 || areaIndex == 12) && GameManager.Instance.GetCafe.CurrentAreaArray[areaIndex-2].CharacterIndexInArea != -1)
					{
						
						// A child named "animProp" marks that a hand prop is already attached.
						// Checking for it keeps repeated calls from stacking props on the same
						// hand.
						if( charObj.transform.FindChild( "torso/rightShoulder/rightArm/rightHand" ).FindChild( "animProp" ) == null )
						{
							GameObject prop = ResourceLoader.GetResource(PrefabID.LotionAddOn);
							prop.transform.parent = charObj.transform.FindChild( "torso/rightShoulder/rightArm/rightHand" );
							prop.transform.localPosition = Vector3.zero;
							prop.name = "animProp";
						}
						
						anim.Play ("LotioningMat");
					}
					else
					{
						charSpots[ areaIndex ].transform.localPosition = new Vector3(-10, -40, 0);
						
						anim.Play ("RelaxingMat");
					}
				}
				else
				{
					// In the expansion layout only area 20 counts as a second seat, and its
					// partner is checked at areaIndex-1.
					if(areaIndex == 20 && GameManager.Instance.GetCafe.CurrentAreaArray[areaIndex-1].CharacterIndexInArea != -1)
					{
						
						if( charObj.transform.FindChild( "torso/rightShoulder/rightArm/rightHand" ).FindChild( "animProp" ) == null )
						{
							GameObject prop = ResourceLoader.GetResource(PrefabID.LotionAddOn);
							prop.transform.parent = charObj.transform.FindChild( "torso/rightShoulder/rightArm/rightHand" );
							prop.transform.localPosition = Vector3.zero;
							prop.name = "animProp";
						}
						anim.Play ("LotioningMat");
					}
					else
					{
						charSpots[ areaIndex ].transform.localPosition = new Vector3(-10, -40, 0);
						
						anim.Play ("RelaxingMat");
					}
				}
			}
			else if(itemIndex == 78)
			{
				//  goldfish
				
				if(expansionIndex < 2)
				{
					if( (areaIndex == 13 || areaIndex == 12) && GameManager.Instance.GetCafe.CurrentAreaArray[areaIndex-2].CharacterIndexInArea != -1)
					{
						// The goldfish prop goes in the left hand and only the second seat gets
						// it; the other seat plays GoldfishRight with no prop.
						if( charObj.transform.FindChild( "torso/leftShoulder/leftArm/leftHand" ).FindChild( "animProp" ) == null )
						{
							GameObject prop = ResourceLoader.GetResource(PrefabID.GoldfishAddOn);
							prop.transform.parent = charObj.transform.FindChild( "torso/leftShoulder/leftArm/leftHand" );
							prop.transform.localPosition = Vector3.zero;
							prop.name = "animProp";
						}
						
						anim.Play ("GoldfishLeft");
					}
					else
					{
						anim.Play ("GoldfishRight");
					}
				}
				else
				{
					if(areaIndex == 20 && GameManager.Instance.GetCafe.CurrentAreaArray[areaIndex-1].CharacterIndexInArea != -1)
					{
						if( charObj.transform.FindChild( "torso/leftShoulder/leftArm/leftHand" ).FindChild( "animProp" ) == null )
						{
							GameObject prop = ResourceLoader.GetResource(PrefabID.GoldfishAddOn);
							prop.transform.parent = charObj.transform.FindChild( "torso/leftShoulder/leftArm/leftHand" );
							prop.transform.localPosition = Vector3.zero;
							prop.name = "animProp";
						}
						anim.Play ("GoldfishLeft");
					}
					else
					{
						anim.Play ("GoldfishRight");
					}
				}
			}
			else if(itemIndex == 79)
			{
				//  YAKITORI
				if(charIndex == 26)
				{
					// Character 26 plays its own yakitori animation, skips the seat logic, and
					// attaches no prop.
					anim.Play ("PartTimerYakitori");
				}
				else if(expansionIndex < 2)
				{
					if( (areaIndex == 13 || areaIndex == 12) && GameManager.Instance.GetCafe.CurrentAreaArray[areaIndex-2].CharacterIndexInArea != -1)
					{
						if( charObj.transform.FindChild( "torso/leftShoulder/leftArm/leftHand" ).FindChild( "animProp" ) == null )
						{
							GameObject prop = ResourceLoader.GetResource(PrefabID.YakitoriLeftAddOn);
							prop.transform.parent = charObj.transform.FindChild( "torso/leftShoulder/leftArm/leftHand" );
							prop.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
							prop.name = "animProp";
						}
						
						anim.Play ("YakitoriRight");
					}
					else
					{
						if( charObj.transform.FindChild( "torso/leftShoulder/leftArm/leftHand" ).FindChild( "animProp" ) == null )
						{
							GameObject prop = ResourceLoader.GetResource(PrefabID.YakitoriLeftAddOn);
							prop.transform.parent = charObj.transform.FindChild( "torso/leftShoulder/leftArm/leftHand" );
							// Both seats get the same left-hand prop. The solo side offsets it to
							// (-40, 20), while the paired side keeps it at the hand's origin.
							prop.transform.localPosition = new Vector3(-40.0f, 20.0f, 0.0f);
							prop.name = "animProp";
						}
						
						anim.Play ("YakitoriLeft");
					}
				}
				else
				{
					if(areaIndex == 20 && GameManager.Instance.GetCafe.CurrentAreaArray[areaIndex-1].CharacterIndexInArea != -1)
					{
						if( charObj.transform.FindChild( "torso/leftShoulder/leftArm/leftHand" ).FindChild( "animProp" ) == null )
						{
							GameObject prop = ResourceLoader.GetResource(PrefabID.YakitoriLeftAddOn);
							prop.transform.parent = charObj.transform.FindChild( "torso/leftShoulder/leftArm/leftHand" );
							prop.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
							prop.name = "animProp";
						}
						anim.Play ("YakitoriRight");
					}
					else
					{
						if( charObj.transform.FindChild( "torso/leftShoulder/leftArm/leftHand" ).FindChild( "animProp" ) == null )
						{
							GameObject prop = ResourceLoader.GetResource(PrefabID.YakitoriLeftAddOn);
							prop.transform.parent = charObj.transform.FindChild( "torso/leftShoulder/leftArm/leftHand" );
							prop.transform.localPosition = new Vector3(-40.0f, 20.0f, 0.0f);
							prop.name = "animProp";
						}
						anim.Play ("YakitoriLeft");
					}
				}
			}
			else if(itemIndex == 80)
			{
				//  MAID CAFE
				
				//  destroy old one only if one is here..
				if(GameScene.Instance.m_maidCafeTable != null)
				{
					// Like the beach ball, the table is destroyed and reloaded on every call for
					// this item.
					UtilityLib.SafeDestroy(GameScene.Instance.m_maidCafeTable);
					GameScene.Instance.m_maidCafeTable = null;
				}
				
				if(GameScene.Instance.m_maidCafeTable == null)
				{
					GameScene.Instance.m_maidCafeTable = ResourceLoader.GetResource(PrefabID.MaidCafeTable);
				}
				
				int adjustIndex = areaIndex;
				
				if(adjustIndex == 13)
					adjustIndex = 11;
				
				if(adjustIndex == 12)
					adjustIndex = 10;
				
				if(adjustIndex == 20)
					adjustIndex = 19;
				
				int expansionAdjust = 0;
				
				if(expansionIndex == 2)
					expansionAdjust = 2;
				
				if(GameScene.Instance.m_maidCafeTable != null)
				{
					// Unlike the ball, the table goes under the mapped item slot itself, at zero
					// offset and unit scale.
					GameScene.Instance.m_maidCafeTable.transform.parent = GameScene.Instance.m_areaItemTransforms[ adjustIndex-expansionAdjust ];
					
					GameScene.Instance.m_maidCafeTable.transform.localPosition = Vector3.zero;
					GameScene.Instance.m_maidCafeTable.transform.localScale = Vector3.one;
				}
				
				if(expansionIndex < 2)
				{
					if( (areaIndex == 13 || areaIndex == 12) && GameManager.Instance.GetCafe.CurrentAreaArray[areaIndex-2].CharacterIndexInArea != -1)
					{
						// Only the paired second seat gets the ketchup prop in the right hand.
						// Other seats play a guest animation chosen by outfit.
						if( charObj.transform.FindChild( "torso/rightShoulder/rightArm/rightHand" ).FindChild( "animProp" ) == null )
						{
							GameObject prop = ResourceLoader.GetResource(PrefabID.MaidCafeKetchup);
							prop.transform.parent = charObj.transform.FindChild( "torso/rightShoulder/rightArm/rightHand" );
							prop.transform.localPosition = Vector3.zero;
							prop.name = "animProp";
						}
						
						anim.Play ("MaidCafeMaid");
					}
					else
					{
						if(selectCharacter.CurrentBody.GetOutfitType == CharacterCostume.OutfitType.Apron)
						{
							anim.Play ("MaidCafeGuestApron");
						}
						else if(selectCharacter.CurrentBody.GetOutfitType == CharacterCostume.OutfitType.ShortTorso)
						{
							anim.Play ("MaidCafeGuestShortTorso");
						}
						else
						{
							anim.Play ("MaidCafeGuest");
						}
					}
				}
				else
				{
					if(areaIndex == 20 && GameManager.Instance.GetCafe.CurrentAreaArray[areaIndex-1].CharacterIndexInArea != -1)
					{
						if( charObj.transform.FindChild( "torso/rightShoulder/rightArm/rightHand" ).FindChild( "animProp" ) == null )
						{
							GameObject prop = ResourceLoader.GetResource(PrefabID.MaidCafeKetchup);
							prop.transform.parent = charObj.transform.FindChild( "torso/rightShoulder/rightArm/rightHand" );
							prop.transform.localPosition = Vector3.zero;
							prop.name = "animProp";
						}
						anim.Play ("MaidCafeMaid");
					}
					else
					{
						if(selectCharacter.CurrentBody.GetOutfitType == CharacterCostume.OutfitType.Apron)
						{
							anim.Play ("MaidCafeGuestApron");
						}
						else if(selectCharacter.CurrentBody.GetOutfitType == CharacterCostume.OutfitType.ShortTorso)
						{
							anim.Play ("MaidCafeGuestShortTorso");
						}
						else
						{
							anim.Play ("MaidCafeGuest");
						}
					}
				}
			}
			else if(itemIndex == 83)
			{
				//  First Aid
				if(expansionIndex < 2)
				{
					// First aid: the paired second seat plays the duo animation, using the apron
					// variant when needed, with a swab in the right hand. Every other seat plays a
					// solo animation.
					if( (areaIndex == 13 || areaIndex == 12) && GameManager.Instance.GetCafe.CurrentAreaArray[areaIndex-2].CharacterIndexInArea != -1)
					{
						if(selectCharacter.CurrentBody.GetOutfitType == CharacterCostume.OutfitType.Apron)
						{
							anim.Play ("FirstAidDuoApron");
							
							if( charObj.transform.FindChild( "torso/rightShoulder/rightArm/rightHand" ).FindChild( "animProp" ) == null )
							{
								GameObject prop = ResourceLoader.GetResource(PrefabID.SwabAddOn);
								prop.transform.parent = charObj.transform.FindChild( "torso/rightShoulder/rightArm/rightHand" );
								prop.transform.localPosition = Vector3.zero;
								prop.name = "animProp";
							}
						}
						else
						{
							anim.Play ("FirstAidDuo");
							
							if( charObj.transform.FindChild( "torso/rightShoulder/rightArm/rightHand" ).FindChild( "animProp" ) == null )
							{
								GameObject prop = ResourceLoader.GetResource(PrefabID.SwabAddOn);
								prop.transform.parent = charObj.transform.FindChild( "torso/rightShoulder/rightArm/rightHand" );
								prop.transform.localPosition = Vector3.zero;
								prop.name = "animProp";
							}
						}
						
						// The duo spot sits at (-100, -20) and the solo spot at (0, -30). These
						// are set after the animation and replace any offset from AdjustItems.
						charSpots[ areaIndex ].transform.localPosition = new Vector3(-100, -20, 0);
					}
					else
					{
						if(selectCharacter.CurrentBody.GetOutfitType == CharacterCostume.OutfitType.Apron)
						{
							anim.Play ("FirstAidSoloApron");
						}
						else
						{
							anim.Play ("FirstAidSolo");
						}
						
						charSpots[ areaIndex ].transform.localPosition = new Vector3(0, -30, 0);
					}
				}
				else
				{
					if(areaIndex == 20 && GameManager.Instance.GetCafe.CurrentAreaArray[areaIndex-1].CharacterIndexInArea != -1)
					{
						
						if(selectCharacter.CurrentBody.GetOutfitType == CharacterCostume.OutfitType.Apron)
						{
							anim.Play ("FirstAidDuoApron");
							
							if( charObj.transform.FindChild( "torso/rightShoulder/rightArm/rightHand" ).FindChild( "animProp" ) == null )
							{
								GameObject prop = ResourceLoader.GetResource(PrefabID.SwabAddOn);
								prop.transform.parent = charObj.transform.FindChild( "torso/rightShoulder/rightArm/rightHand" );
								prop.transform.localPosition = Vector3.zero;
								prop.name = "animProp";
							}
						}
						else
						{
							anim.Play ("FirstAidDuo");
							
							if( charObj.transform.FindChild( "torso/rightShoulder/rightArm/rightHand" ).FindChild( "animProp" ) == null )
							{
								GameObject prop = ResourceLoader.GetResource(PrefabID.SwabAddOn);
								prop.transform.parent = charObj.transform.FindChild( "torso/rightShoulder/rightArm/rightHand" );
								prop.transform.localPosition = Vector3.zero;
								prop.name = "animProp";
							}
						}
						
						charSpots[ areaIndex ].transform.localPosition = new Vector3(-100, -20, 0);
					}
					else
					{
						if(selectCharacter.CurrentBody.GetOutfitType == CharacterCostume.OutfitType.Apron)
						{
							anim.Play ("FirstAidSoloApron");
						}
						else
						{
							anim.Play ("FirstAidSolo");
						}
						
						charSpots[ areaIndex ].transform.localPosition = new Vector3(0, -30, 0);
					}
				}
			}
			else if(itemIndex == 84)
			{
				//STRETCHING
				if(expansionIndex < 2)
				{
					// Stretching has no prop. The spot goes to (80, 55) for the duo and to (0, 10)
					// for the solo.
					if( (areaIndex == 13 || areaIndex == 12) && GameManager.Instance.GetCafe.CurrentAreaArray[areaIndex-2].CharacterIndexInArea != -1)
					{
						if(selectCharacter.CurrentBody.GetOutfitType == CharacterCostume.OutfitType.ShortTorso)
						{
							anim.Play ("StretchingDuoShortTorso");
						}
						else
						{
							anim.Play ("StretchingDuo");
						}
						
						charSpots[ areaIndex ].transform.localPosition = new Vector3(80, 55, 0);
					}
					else
					{
						charSpots[ areaIndex ].transform.localPosition = new Vector3(0, 10, 0);
						anim.Play ("StretchingSolo");
					}
				}
				else
				{
					if(areaIndex == 20 && GameManager.Instance.GetCafe.CurrentAreaArray[areaIndex-1].CharacterIndexInArea != -1)
					{
						if(selectCharacter.CurrentBody.GetOutfitType == CharacterCostume.OutfitType.ShortTorso)
						{
							anim.Play ("StretchingDuoShortTorso");
						}
						else
						{
							anim.Play ("StretchingDuo");
						}
						
						charSpots[ areaIndex ].transform.localPosition = new Vector3(80, 55, 0);
					}
					else
					{
						anim.Play ("StretchingSolo");
						charSpots[ areaIndex ].transform.localPosition = new Vector3(0, 10, 0);
					}
				}
			}
			else if(itemIndex == 85)
			{
			//  RACE PRACTICE TRACK
			//  Keep adjusting the "chair" because of the narrower width
			
			//  Only load the RacePracticeArea when this item is used
			if(GameScene.Instance.m_racePracticeArea != null)
			{
				// Replaces any track that AdjustItems loaded for this item with a freshly loaded
				// one.
				UtilityLib.SafeDestroy(GameScene.Instance.m_racePracticeArea);
				GameScene.Instance.m_racePracticeArea = null;
			}
			
			if(GameScene.Instance.m_racePracticeArea == null)
			{
				GameScene.Instance.m_racePracticeArea = ResourceLoader.GetResource(PrefabID.RacePracticeAreaFront);
			}
			
			int adjustIndex = areaIndex;
			
			if(adjustIndex == 13)
				adjustIndex = 11;
			
			if(adjustIndex == 12)
				adjustIndex = 10;
			
			if(adjustIndex == 20)
				adjustIndex = 19;
			
			int expansionAdjust = 0;
			
			if(expansionIndex == 2)
				expansionAdjust = 2;
			
			if(GameScene.Instance.m_racePracticeArea != null)
			{
				GameScene.Instance.m_racePracticeArea.transform.parent = GameScene.Instance.m_areaItemTransforms[ adjustIndex-expansionAdjust ];
				
				GameScene.Instance.m_racePracticeArea.transform.localPosition = Vector3.zero;
				GameScene.Instance.m_racePracticeArea.transform.localScale = Vector3.one;
			}
				
				if(areaIndex != 13 && areaIndex != 12 && areaIndex != 20)
				{
					if(charSpot1 != null)
					{
						// First seats are scaled to a positive 0.3 here, not mirrored as for the
						// other items, and moved 65 units left.
						charSpot1.localScale = new Vector3(0.3f,0.3f,1);
						charSpot1.localPosition = Vector3.left * 65;
					}
					
					// The pairing test matches the beach ball: areaIndex+2 in the plain layout and
					// areaIndex+1 in the expansion layout. Both outcomes put the spot at (110,
					// 60).
					if( (expansionIndex < 2 && GameManager.Instance.GetCafe.CurrentAreaArray[areaIndex+2].CharacterIndexInArea != -1) ||
					    (expansionIndex == 2 && GameManager.Instance.GetCafe.CurrentAreaArray[areaIndex+ 1].CharacterIndexInArea != -1 ))
					{
						if(selectCharacter.CurrentBody.GetOutfitType == CharacterCostume.OutfitType.SolidLegSkirt)
						{
							anim.Play ("RaceTrackSolidLeg");
						}
						else if(selectCharacter.CurrentBody.GetOutfitType == CharacterCostume.OutfitType.ShortTorso)
						{
							anim.Play ("RaceTrackDuoLeftShortTorso");
						}
						else
						{
							anim.Play ("RaceTrackDuoLeft");
						}
						
						charSpots[ areaIndex ].transform.localPosition = new Vector3(110, 60, 0);
					}
					else
					{
						if(selectCharacter.CurrentBody.GetOutfitType == CharacterCostume.OutfitType.SolidLegSkirt)
						{
							anim.Play ("RaceTrackSolidLeg");
						}
						else if(selectCharacter.CurrentBody.GetOutfitType == CharacterCostume.OutfitType.ShortTorso)
						{
							anim.Play ("RaceTrackJoggingShortTorso");
						}
						else
						{
							anim.Play ("RaceTrackJogging");
						}
						
						charSpots[ areaIndex ].transform.localPosition = new Vector3(110, 60, 0);
					}
				}
				else
				{
					if( (expansionIndex < 2 && GameManager.Instance.GetCafe.CurrentAreaArray[areaIndex-2].CharacterIndexInArea != -1) ||
					    (expansionIndex == 2 && GameManager.Instance.GetCafe.CurrentAreaArray[areaIndex-1].CharacterIndexInArea != -1 ))
					{
						// A paired second seat goes to (150, 55). Only the non-solid-leg outfits
						// get the leg-tie prop on the left foot.
						charSpots[ areaIndex ].transform.localPosition = new Vector3(150, 55, 0);
						
						if(selectCharacter.CurrentBody.GetOutfitType == CharacterCostume.OutfitType.SolidLegSkirt)
						{
							anim.Play ("RaceTrackSolidLeg");
						}
						else
						{
							if(selectCharacter.CurrentBody.GetOutfitType == CharacterCostume.OutfitType.ShortTorso)
							{
								anim.Play ("RaceTrackDuoRightShortTorso");
							}
							else
							{
								anim.Play ("RaceTrackDuoRight");
							}
							
							if( charObj.transform.FindChild( "leftThigh/leftFoot" ).FindChild( "animProp" ) == null )
							{
								GameObject prop = ResourceLoader.GetResource(PrefabID.LegTieAddOn);
								prop.transform.parent = charObj.transform.FindChild( "leftThigh/leftFoot" );
								prop.transform.localPosition = Vector3.zero;
								prop.name = "animProp";
							}
						}
					}
					else
					{
						if(selectCharacter.CurrentBody.GetOutfitType == CharacterCostume.OutfitType.SolidLegSkirt)
						{
							anim.Play ("RaceTrackSolidLeg");
						}
						else if(selectCharacter.CurrentBody.GetOutfitType == CharacterCostume.OutfitType.ShortTorso)
						{
							anim.Play ("RaceTrackJoggingShortTorso");
						}
						else
						{
							anim.Play ("RaceTrackJogging");
						}
						
						charSpots[ areaIndex ].transform.localPosition = new Vector3(110, 60, 0);
					}
				}
			}
			else if(itemIndex == 95)
			{
				//  GOTHIC TABLE
				if(GameScene.Instance.m_gothicTableSet == null)
				{
					// The gothic table set is loaded once and reused. Every area that uses item 95
					// shares this single instance and its two chairs.
					GameScene.Instance.m_gothicTableSet = ResourceLoader.GetResource(PrefabID.GothicTableSet);
				}
				GameObject myGothicTable = GameScene.Instance.m_gothicTableSet;
				
				int adjustIndex = areaIndex;
				
				if(adjustIndex == 13)
					adjustIndex = 11;
				
				if(adjustIndex == 12)
					adjustIndex = 10;
				
				if(adjustIndex == 20)
					adjustIndex = 19;
				
				int expansionAdjust = 0;
				
				if(expansionIndex == 2)
					expansionAdjust = 2;
				
				if(myGothicTable != null)
				{
					// The set goes under the parent of the mapped slot at 0.7 scale, so it stays
					// visible when AdjustItems hides that slot's model.
					myGothicTable.transform.parent = GameScene.Instance.m_areaItemTransforms[ adjustIndex-expansionAdjust ].parent;
					myGothicTable.transform.localPosition = Vector3.zero;
					myGothicTable.transform.localScale = Vector3.one * 0.7f;
					myGothicTable.GetComponent<Animator>().Play ("floatingChairs");
				}
				
				//  prop animation modifications
				Transform charTransform = null;
				
				if(GameScene.Instance.AreaCharacterSpots[ areaIndex ] != null)
					charTransform = GameScene.Instance.AreaCharacterSpots[ areaIndex ].transform;
				
				if(charTransform != null)
				{
					// Spots named "charSpot" go to chair1 and any other spot to chair2, scaled to
					// 0.45 at the chair's origin. The spot stays parented to the chair afterwards;
					// the empty-area path in AdjustItems only zeroes its localPosition.
					if(charTransform.name == "charSpot")
					{
						charTransform.parent = myGothicTable.transform.FindChild ("chair1");
						charTransform.localScale = new Vector3(0.45f,0.45f,charTransform.localScale.z);
					}
					else
					{
						charTransform.parent = myGothicTable.transform.FindChild ("chair2");
						charTransform.localScale = new Vector3(0.45f,0.45f,charTransform.localScale.z);
					}
					
					charTransform.localPosition = Vector3.zero;
				}
				
				if(selectCharacter.CurrentBody.GetOutfitType == CharacterCostume.OutfitType.Apron)
				{
					anim.Play ("SittingApron");
				}
				else if(selectCharacter.CurrentBody.GetOutfitType == CharacterCostume.OutfitType.ShortTorso)
				{
					anim.Play ("SittingShortTorso");
				}
				else
				{
					anim.Play ("Sitting");
				}
			}
			else if(itemIndex == 96)
			{
				//  Operating Table
				if(expansionIndex < 2)
				{
					// Operating table: the paired second seat goes to (150, -100) with the duo
					// animation, and every other seat goes to (-80, -60) with the solo animation.
					if( (areaIndex == 13 || areaIndex == 12) && GameManager.Instance.GetCafe.CurrentAreaArray[areaIndex-2].CharacterIndexInArea != -1)
					{
						anim.Play ("OperatingTableDuo");
						charSpots[ areaIndex ].transform.localPosition = new Vector3(150, -100, 0);
					}
					else
					{
						anim.Play ("OperatingTableSolo");
						charSpots[ areaIndex ].transform.localPosition = new Vector3(-80, -60, 0);
					}
				}
				else
				{
					if(areaIndex == 20 && GameManager.Instance.GetCafe.CurrentAreaArray[areaIndex-1].CharacterIndexInArea != -1)
					{
						
						anim.Play ("OperatingTableDuo");
						charSpots[ areaIndex ].transform.localPosition = new Vector3(150, -100, 0);
					}
					else
					{
						anim.Play ("OperatingTableSolo");
						charSpots[ areaIndex ].transform.localPosition = new Vector3(-80, -60, 0);
					}
				}
			}
			else if(itemIndex == 97)
			{
				//  Bento
				if(expansionIndex < 2)
				{
					if(selectCharacter.CurrentBody.GetOutfitType == CharacterCostume.OutfitType.Apron)
					{
						anim.Play ("SittingApron");
					}
					else if(selectCharacter.CurrentBody.GetOutfitType == CharacterCostume.OutfitType.ShortTorso)
					{
						anim.Play ("SittingShortTorso");
					}
					else
					{
						anim.Play ("Sitting");
					}
					
					// Bento seats everyone with an outfit-specific sitting animation. Only the
					// spot offset differs: (140, 30) when paired, (60, 45) otherwise.
					if( (areaIndex == 13 || areaIndex == 12) && GameManager.Instance.GetCafe.CurrentAreaArray[areaIndex-2].CharacterIndexInArea != -1)
					{
						charSpots[ areaIndex ].transform.localPosition = new Vector3(140, 30, 0);
					}
					else
					{
						charSpots[ areaIndex ].transform.localPosition = new Vector3(60,45, 0);
					}
				}
				else
				{
					if(selectCharacter.CurrentBody.GetOutfitType == CharacterCostume.OutfitType.Apron)
					{
						anim.Play ("SittingApron");
					}
					else if(selectCharacter.CurrentBody.GetOutfitType == CharacterCostume.OutfitType.ShortTorso)
					{
						anim.Play ("SittingShortTorso");
					}
					else
					{
						anim.Play ("Sitting");
					}
					
					if(areaIndex == 20 && GameManager.Instance.GetCafe.CurrentAreaArray[areaIndex-1].CharacterIndexInArea != -1)
					{
						
						charSpots[ areaIndex ].transform.localPosition = new Vector3(140, 30, 0);
					}
					else
					{
						charSpots[ areaIndex ].transform.localPosition = new Vector3(60,45, 0);
					}
				}
			}
			else if(itemIndex == 107)
			{
				//  Onsen
				if(GameScene.Instance.m_bigBucket == null)
				{
					// The big bucket is loaded once and reused. It goes under the mapped slot's
					// parent at 0.7 scale.
					GameScene.Instance.m_bigBucket = ResourceLoader.GetResource(PrefabID.BigBucketcover);
				}
				GameObject myOnsenBucket = GameScene.Instance.m_bigBucket;
				
				int adjustIndex = areaIndex;
				
				if(adjustIndex == 13)
					adjustIndex = 11;
				
				if(adjustIndex == 12)
					adjustIndex = 10;
				
				if(adjustIndex == 20)
					adjustIndex = 19;
				
				int expansionAdjust = 0;
				
				if(expansionIndex == 2)
					expansionAdjust = 2;
				
				if(myOnsenBucket != null)
				{
					myOnsenBucket.transform.parent = GameScene.Instance.m_areaItemTransforms[ adjustIndex-expansionAdjust ].parent;
					myOnsenBucket.transform.localPosition = Vector3.zero;
					myOnsenBucket.transform.localScale = Vector3.one * 0.7f;
					
					// Outside theme 22 the bucket's Animator runs at speed 0, so it holds its
					// current pose. The splash renderers below are likewise enabled only in theme
					// 22.
					if(GameManager.Instance.GetCafe.CafeTheme == 22)
					{
						myOnsenBucket.GetComponent<Animator>().speed = 1.0f;
						myOnsenBucket.GetComponent<Animator>().Play ("bigBucket");
					}
					else
					{
						myOnsenBucket.GetComponent<Animator>().speed = 0.0f;
					}
					
					//  adjust for splash rings to contol transparency in aesthetic chal theme
					Transform splashChild = myOnsenBucket.transform.FindChild("splash1");
					
					if(splashChild != null)
					{
						SVGRenderer splashRenderer = splashChild.GetComponent<SVGRenderer>();
						
						if(splashRenderer != null)
						{
							// The splashes sit 5 and 4 below the mapped slot's sorting entry. For
							// example, an entry of 500 gives 495 and 496.
							splashRenderer.sortingOrder = GameScene.m_areaSortingOrder[ adjustIndex-expansionAdjust ] - 5;
							
							splashRenderer.enabled = GameManager.Instance.GetCafe.CafeTheme == 22;
						}
					}
					
					splashChild = myOnsenBucket.transform.FindChild("splash2");
					
					if(splashChild != null)
					{
						SVGRenderer splashRenderer = splashChild.GetComponent<SVGRenderer>();
						
						if(splashRenderer != null)
						{
							splashRenderer.sortingOrder = GameScene.m_areaSortingOrder[ adjustIndex-expansionAdjust ] - 4;
							
							splashRenderer.enabled = GameManager.Instance.GetCafe.CafeTheme == 22;
						}
					}
				}
				
				//  prop animation modifications
				Transform charTransform = null;
				
				if(GameScene.Instance.AreaCharacterSpots[ areaIndex ] != null)
					charTransform = GameScene.Instance.AreaCharacterSpots[ areaIndex ].transform;
				
				if(charTransform != null)
				{
					// The spot moves under the bucket's "front" child. A "charSpot" spot is placed
					// at (-80, 30) and mirrored; other spots go to (80, 30) facing forward.
					if(charTransform.name == "charSpot")
					{
						charTransform.parent = myOnsenBucket.transform.FindChild ("front");
						charTransform.localPosition = new Vector3(-80, 30, 0);
						charTransform.localScale = new Vector3(-0.3f,0.3f,charTransform.localScale.z);
					}
					else
					{
						charTransform.parent = myOnsenBucket.transform.FindChild ("front");
						charTransform.localPosition = new Vector3(80, 30, 0);
						charTransform.localScale = new Vector3(0.3f,0.3f,charTransform.localScale.z);
					}
				}
				
				if(selectCharacter.CurrentBody.GetOutfitType == CharacterCostume.OutfitType.Apron)
				{
					anim.Play ("onsenBucketApron");
				}
				else
				{
					anim.Play ("onsenBucket");
				}
			}
			else if(itemIndex == 99)
			{
				//  Onsen Aesthetic Chal. Reward
				if(GameScene.Instance.m_smallBucket == null)
				{
					GameScene.Instance.m_smallBucket = ResourceLoader.GetResource(PrefabID.SmallBucketCover);
				}
				GameObject mySmallBucket = GameScene.Instance.m_smallBucket;
				
				int adjustIndex = areaIndex;
				
				if(adjustIndex == 13)
					adjustIndex = 11;
				
				if(adjustIndex == 12)
					adjustIndex = 10;
				
				if(adjustIndex == 20)
					adjustIndex = 19;
				
				int expansionAdjust = 0;
				
				if(expansionIndex == 2)
					expansionAdjust = 2;
				
				if(mySmallBucket != null)
				{
					mySmallBucket.transform.parent = GameScene.Instance.m_areaItemTransforms[ adjustIndex-expansionAdjust ].parent;
					
					// The small bucket's back is pushed 2000 below the slot entry and its front 6
					// below, so the character placed under "front" sits between them.
					Transform backSmallBucket = mySmallBucket.transform.FindChild("back");
					
					if(backSmallBucket != null)
					{
						SVGRenderer backSmallBucketRenderer = backSmallBucket.GetComponent<SVGRenderer>();
						
						if(backSmallBucketRenderer != null)
						{
							backSmallBucketRenderer.sortingOrder = GameScene.m_areaSortingOrder[ adjustIndex-expansionAdjust ] - 2000;
						}
					}
					
					Transform frontSmallBucket = mySmallBucket.transform.FindChild("front");
					
					if(frontSmallBucket != null)
					{
						SVGRenderer frontSmallBucketRenderer = frontSmallBucket.GetComponent<SVGRenderer>();
						
						if(frontSmallBucketRenderer != null)
						{
							frontSmallBucketRenderer.sortingOrder = GameScene.m_areaSortingOrder[ adjustIndex-expansionAdjust ] - 6;
						}
					}
					
					//  adjust for splash rings to contol transparency in aesthetic chal theme
					Transform splashChild = mySmallBucket.transform.FindChild("splash1");
					
					if(splashChild != null)
					{
						SVGRenderer splashRenderer = splashChild.GetComponent<SVGRenderer>();
						
						if(splashRenderer != null)
						{
							splashRenderer.sortingOrder = GameScene.m_areaSortingOrder[ adjustIndex-expansionAdjust ] - 5;
							
							splashRenderer.enabled = GameManager.Instance.GetCafe.CafeTheme == 22;
						}
					}
					
					splashChild = mySmallBucket.transform.FindChild("splash2");
					
					if(splashChild != null)
					{
						SVGRenderer splashRenderer = splashChild.GetComponent<SVGRenderer>();
						
						if(splashRenderer != null)
						{
							splashRenderer.sortingOrder = GameScene.m_areaSortingOrder[ adjustIndex-expansionAdjust ] - 4;
							
							splashRenderer.enabled = GameManager.Instance.GetCafe.CafeTheme == 22;
						}
					}
					
					mySmallBucket.transform.localPosition = Vector3.zero;
					mySmallBucket.transform.localScale = Vector3.one * 0.7f;
					
					if(GameManager.Instance.GetCafe.CafeTheme == 22)
					{
						mySmallBucket.GetComponent<Animator>().speed = 1.0f;
						mySmallBucket.GetComponent<Animator>().Play ("smallBucket");
					}
					else
					{
						mySmallBucket.GetComponent<Animator>().speed = 0.0f;
					}
				}
				
				//  prop animation modifications
				Transform charTransform = null;
				
				if(GameScene.Instance.AreaCharacterSpots[ areaIndex ] != null)
					charTransform = GameScene.Instance.AreaCharacterSpots[ areaIndex ].transform;
				
				// Unlike the big bucket, every spot goes to the same place: under "front" at (0,
				// 30), facing right at 0.3 scale.
				if(charTransform != null)
				{
					//  Snowflake seat is facing right, so always that slot, and the sorting suggests with wrong area order, top left position is the only way it can see the character
					
					charTransform.parent = mySmallBucket.transform.FindChild ("front");
					charTransform.localPosition = new Vector3(0, 30, 0);
					
					charTransform.localScale = new Vector3(0.3f,0.3f,charTransform.localScale.z);
				}
				
				if(selectCharacter.CurrentBody.GetOutfitType == CharacterCostume.OutfitType.Apron)
				{
					anim.Play ("onsenBucketApron");
				}
				else
				{
					anim.Play ("onsenBucket");
				}
			}
			else if(itemIndex == 109)
			{
				//  Stool //  Custom Special
				if(GameScene.Instance.m_stool == null)
				{
					// The stool is loaded once, shared by all areas using item 109, and kept under
					// the mapped slot's parent.
					GameScene.Instance.m_stool = ResourceLoader.GetResource(PrefabID.Stool);
				}
				
				GameObject myStool = GameScene.Instance.m_stool;
				
				int adjustIndex = areaIndex;
				
				if(adjustIndex == 13)
					adjustIndex = 11;
				
				if(adjustIndex == 12)
					adjustIndex = 10;
				
				if(adjustIndex == 20)
					adjustIndex = 19;
				
				int expansionAdjust = 0;
				
				if(expansionIndex == 2)
					expansionAdjust = 2;
				
				if(myStool != null)
				{
					myStool.transform.parent = GameScene.Instance.m_areaItemTransforms[ adjustIndex-expansionAdjust ].parent;
					myStool.transform.localPosition = Vector3.zero;
					myStool.transform.localScale = Vector3.one;
				}
				
				if(expansionIndex < 2)
				{
					// The paired second seat plays the duo animation with a towel in the right
					// hand. Every other seat plays the solo animation with a basin prop.
					if( (areaIndex == 13 || areaIndex == 12) && GameManager.Instance.GetCafe.CurrentAreaArray[areaIndex-2].CharacterIndexInArea != -1)
					{
						//  Two people..
						if(selectCharacter.CurrentBody.GetOutfitType == CharacterCostume.OutfitType.Apron)
						{
							anim.Play ("plasticStoolDuoApron");
							
							// Apron outfits use the "torsoB" hierarchy while the others use
							// "torso", so every path here is looked up under the root that matches
							// the outfit.
							if( charObj.transform.FindChild( "torsoB/rightShoulder/rightArm/rightHand" ).FindChild( "animProp" ) == null )
							{
								GameObject prop = ResourceLoader.GetResource(PrefabID.Towel);
								prop.transform.parent = charObj.transform.FindChild( "torsoB/rightShoulder/rightArm/rightHand" );
								prop.transform.localPosition = Vector3.zero;
								
								prop.GetComponent<Animator>().Play ("towelBubbles");
								
								prop.name = "animProp";
							}
							
							// These are absolute orders. The left arm and hand are set to -11001
							// and -11002 regardless of the slot offset added by
							// AdjustCharSortingOrderByItemIndex.
							charObj.transform.FindChild( "torsoB/leftShoulder/leftArm" ).GetComponent<SVGImporter.SVGRenderer>().sortingOrder = -11001;
							charObj.transform.FindChild( "torsoB/leftShoulder/leftArm/leftHand" ).GetComponent<SVGImporter.SVGRenderer>().sortingOrder = -11002;
						}
						else if(selectCharacter.CurrentBody.GetOutfitType == CharacterCostume.OutfitType.ShortTorso)
						{
							anim.Play ("plasticStoolDuoShortTorso");
							
							if( charObj.transform.FindChild( "torso/rightShoulder/rightArm/rightHand" ).FindChild( "animProp" ) == null )
							{
								GameObject prop = ResourceLoader.GetResource(PrefabID.Towel);
								prop.transform.parent = charObj.transform.FindChild( "torso/rightShoulder/rightArm/rightHand" );
								prop.transform.localPosition = Vector3.zero;
								
								prop.GetComponent<Animator>().Play ("towelBubbles");
								
								prop.name = "animProp";
							}
							
							charObj.transform.FindChild( "torso/leftShoulder/leftArm" ).GetComponent<SVGImporter.SVGRenderer>().sortingOrder = -11001;
							charObj.transform.FindChild( "torso/leftShoulder/leftArm/leftHand" ).GetComponent<SVGImporter.SVGRenderer>().sortingOrder = -11002;
						}
						else
						{
							anim.Play ("plasticStoolDuo");
							
							if( charObj.transform.FindChild( "torso/rightShoulder/rightArm/rightHand" ).FindChild( "animProp" ) == null )
							{
								GameObject prop = ResourceLoader.GetResource(PrefabID.Towel);
								prop.transform.parent = charObj.transform.FindChild( "torso/rightShoulder/rightArm/rightHand" );
								prop.transform.localPosition = Vector3.zero;
								
								prop.GetComponent<Animator>().Play ("towelBubbles");
								
								prop.name = "animProp";
							}
							
							charObj.transform.FindChild( "torso/leftShoulder/leftArm" ).GetComponent<SVGImporter.SVGRenderer>().sortingOrder = -11001;
							charObj.transform.FindChild( "torso/leftShoulder/leftArm/leftHand" ).GetComponent<SVGImporter.SVGRenderer>().sortingOrder = -11002;
						}
						
						charSpots[ areaIndex ].transform.localPosition = new Vector3(60, 30, 0);
					}
					else
					{
						if(selectCharacter.CurrentBody.GetOutfitType == CharacterCostume.OutfitType.Apron)
						{
							anim.Play ("plasticStoolSoloApron");
							
							if( charObj.transform.FindChild( "torsoB/rightShoulder/rightArm/rightHand" ).FindChild( "animProp" ) == null )
							{
								GameObject prop = ResourceLoader.GetResource(PrefabID.BasinCover);
								prop.transform.parent = charObj.transform.FindChild( "torsoB/rightShoulder/rightArm/rightHand" );
								// The basin is offset to (-50, 80) and rotated 90 degrees around z
								// relative to the hand.
								prop.transform.localPosition = new Vector3(-50.0f, 80.0f, 0.0f);
								prop.transform.localRotation = Quaternion.Euler(new Vector3(0.0f,0.0f,90.0f));
								prop.name = "animProp";
							}
						}
						else if(selectCharacter.CurrentBody.GetOutfitType == CharacterCostume.OutfitType.ShortTorso)
						{
							anim.Play ("plasticStoolSoloShortTorso");
							
							if( charObj.transform.FindChild( "torso/rightShoulder/rightArm/rightHand" ).FindChild( "animProp" ) == null )
							{
								GameObject prop = ResourceLoader.GetResource(PrefabID.BasinCover);
								prop.transform.parent = charObj.transform.FindChild( "torso/rightShoulder/rightArm/rightHand" );
								prop.transform.localPosition = new Vector3(-50.0f, 80.0f, 0.0f);
								prop.transform.localRotation = Quaternion.Euler(new Vector3(0.0f,0.0f,90.0f));
								prop.name = "animProp";
							}
						}
						else
						{
							anim.Play ("plasticStoolSolo");
							
							if( charObj.transform.FindChild( "torso/rightShoulder/rightArm/rightHand" ).FindChild( "animProp" ) == null )
							{
								GameObject prop = ResourceLoader.GetResource(PrefabID.BasinCover);
								prop.transform.parent = charObj.transform.FindChild( "torso/rightShoulder/rightArm/rightHand" );
								prop.transform.localPosition = new Vector3(-50.0f, 80.0f, 0.0f);
								prop.transform.localRotation = Quaternion.Euler(new Vector3(0.0f,0.0f,90.0f));
								
								prop.name = "animProp";
							}
						}
						
						charSpots[ areaIndex ].transform.localPosition = new Vector3(-40, 30, 0);
					}
				}
				else
				{
					// The expansion layout repeats the stool logic with area 20 as the only second
					// seat.
					if(areaIndex == 20 && GameManager.Instance.GetCafe.CurrentAreaArray[areaIndex-1].CharacterIndexInArea != -1)
					{
						//  Two people..
						if(selectCharacter.CurrentBody.GetOutfitType == CharacterCostume.OutfitType.Apron)
						{
							anim.Play ("plasticStoolDuoApron");
							
							if( charObj.transform.FindChild( "torsoB/rightShoulder/rightArm/rightHand" ).FindChild( "animProp" ) == null )
							{
								GameObject prop = ResourceLoader.GetResource(PrefabID.Towel);
								prop.transform.parent = charObj.transform.FindChild( "torsoB/rightShoulder/rightArm/rightHand" );
								prop.transform.localPosition = Vector3.zero;
								
								prop.GetComponent<Animator>().Play ("towelBubbles");
								
								prop.name = "animProp";
							}
							
							charObj.transform.FindChild( "torsoB/leftShoulder/leftArm" ).GetComponent<SVGImporter.SVGRenderer>().sortingOrder = -11001;
							charObj.transform.FindChild( "torsoB/leftShoulder/leftArm/leftHand" ).GetComponent<SVGImporter.SVGRenderer>().sortingOrder = -11002;
						}
						else if(selectCharacter.CurrentBody.GetOutfitType == CharacterCostume.OutfitType.ShortTorso)
						{
							anim.Play ("plasticStoolDuoShortTorso");
							
							if( charObj.transform.FindChild( "torso/rightShoulder/rightArm/rightHand" ).FindChild( "animProp" ) == null )
							{
								GameObject prop = ResourceLoader.GetResource(PrefabID.Towel);
								prop.transform.parent = charObj.transform.FindChild( "torso/rightShoulder/rightArm/rightHand" );
								prop.transform.localPosition = Vector3.zero;
								
								prop.GetComponent<Animator>().Play ("towelBubbles");
								
								prop.name = "animProp";
							}
							
							charObj.transform.FindChild( "torso/leftShoulder/leftArm" ).GetComponent<SVGImporter.SVGRenderer>().sortingOrder = -11001;
							charObj.transform.FindChild( "torso/leftShoulder/leftArm/leftHand" ).GetComponent<SVGImporter.SVGRenderer>().sortingOrder = -11002;
						}
						else
						{
							anim.Play ("plasticStoolDuo");
							
							if( charObj.transform.FindChild( "torso/rightShoulder/rightArm/rightHand" ).FindChild( "animProp" ) == null )
							{
								GameObject prop = ResourceLoader.GetResource(PrefabID.Towel);
								prop.transform.parent = charObj.transform.FindChild( "torso/rightShoulder/rightArm/rightHand" );
								prop.transform.localPosition = Vector3.zero;
								
								prop.GetComponent<Animator>().Play ("towelBubbles");
								
								prop.name = "animProp";
							}
							
							charObj.transform.FindChild( "torso/leftShoulder/leftArm" ).GetComponent<SVGImporter.SVGRenderer>().sortingOrder = -11001;
							charObj.transform.FindChild( "torso/leftShoulder/leftArm/leftHand" ).GetComponent<SVGImporter.SVGRenderer>().sortingOrder = -11002;
						}
						
						charSpots[ areaIndex ].transform.localPosition = new Vector3(60, 30, 0);
					}
					else
					{
						if(selectCharacter.CurrentBody.GetOutfitType == CharacterCostume.OutfitType.Apron)
						{
							anim.Play ("plasticStoolSoloApron");
							
							if( charObj.transform.FindChild( "torsoB/rightShoulder/rightArm/rightHand" ).FindChild( "animProp" ) == null )
							{
								GameObject prop = ResourceLoader.GetResource(PrefabID.BasinCover);
								prop.transform.parent = charObj.transform.FindChild( "torsoB/rightShoulder/rightArm/rightHand" );
								prop.transform.localPosition = new Vector3(-50.0f, 80.0f, 0.0f);
								prop.transform.localRotation = Quaternion.Euler(new Vector3(0.0f,0.0f,90.0f));
								prop.name = "animProp";
							}
						}
						else if(selectCharacter.CurrentBody.GetOutfitType == CharacterCostume.OutfitType.ShortTorso)
						{
							anim.Play ("plasticStoolSoloShortTorso");
							
							if( charObj.transform.FindChild( "torso/rightShoulder/rightArm/rightHand" ).FindChild( "animProp" ) == null )
							{
								GameObject prop = ResourceLoader.GetResource(PrefabID.BasinCover);
								prop.transform.parent = charObj.transform.FindChild( "torso/rightShoulder/rightArm/rightHand" );
								prop.transform.localPosition = new Vector3(-50.0f, 80.0f, 0.0f);
								prop.transform.localRotation = Quaternion.Euler(new Vector3(0.0f,0.0f,90.0f));
								prop.name = "animProp";
							}
						}
						else
						{
							anim.Play ("plasticStoolSolo");
							
							if( charObj.transform.FindChild( "torso/rightShoulder/rightArm/rightHand" ).FindChild( "animProp" ) == null )
							{
								GameObject prop = ResourceLoader.GetResource(PrefabID.BasinCover);
								prop.transform.parent = charObj.transform.FindChild( "torso/rightShoulder/rightArm/rightHand" );
								prop.transform.localPosition = new Vector3(-50.0f, 80.0f, 0.0f);
								prop.transform.localRotation = Quaternion.Euler(new Vector3(0.0f,0.0f,90.0f));
								
								prop.name = "animProp";
							}
						}
						
						charSpots[ areaIndex ].transform.localPosition = new Vector3(-40, 30, 0);
					}
				}
			}
			else if(itemIndex == 98 && GameManager.Instance.GetCafe.CafeTheme == 22 )
			{
				//  Duck
				if(GameScene.Instance.m_duck == null)
				{
					// The duck prop is loaded once and reused. This branch runs only in theme 22;
					// elsewhere item 98 falls through to the later cases.
					GameScene.Instance.m_duck = ResourceLoader.GetResource(PrefabID.Duck);
				}
				GameObject myDuck = GameScene.Instance.m_duck;
				
				int adjustIndex = areaIndex;
				
				if(adjustIndex == 13)
					adjustIndex = 11;
				
				if(adjustIndex == 12)
					adjustIndex = 10;
				
				if(adjustIndex == 20)
					adjustIndex = 19;
				
				int expansionAdjust = 0;
				
				if(expansionIndex == 2)
					expansionAdjust = 2;
				
				if(myDuck != null)
				{
					// The duck goes under the mapped slot's parent at 0.3 scale. Its back piece is
					// sorted 6 below that slot's entry.
					myDuck.transform.parent = GameScene.Instance.m_areaItemTransforms[ adjustIndex-expansionAdjust ].parent;
					myDuck.transform.localPosition = Vector3.zero;
					myDuck.transform.localScale = Vector3.one * 0.3f;
					
					//  adjust for model to make duck float towards back
					Transform backForeignObject = myDuck.transform.FindChild("back");
					
					if(backForeignObject != null)
					{
						SVGRenderer backForeignObjectRenderer = backForeignObject.GetComponent<SVGRenderer>();
						
						if(backForeignObjectRenderer != null)
						{
							// The back part uses the area order for adjustIndex with the
							// expansion shift, like the parent lookup just above.
							backForeignObjectRenderer.sortingOrder = GameScene.m_areaSortingOrder[ adjustIndex-expansionAdjust ] - 6;
						}
					}
					
					myDuck.GetComponent<Animator>().Play ("duckLilypad");
					
					// The "table" looked up here is a sibling under the duck's new parent.
					// Disabling its SpriteRenderer stops it from drawing while the duck is in
					// place.
					Transform itemTable = myDuck.transform.parent.FindChild("table");
					
					if(itemTable != null)
					{
						SpriteRenderer itemTableRenderer = itemTable.GetComponent<SpriteRenderer>();
						
						if(itemTableRenderer != null)
							itemTableRenderer.enabled = false;
					}
				}
				
				
				if(selectCharacter.CurrentBody.GetOutfitType == CharacterCostume.OutfitType.Apron)
				{
					anim.Play ("KneelingApron");
				}
				else if(selectCharacter.CurrentBody.GetOutfitType == CharacterCostume.OutfitType.Cape)
				{
					anim.Play ("KneelingCape");
				}
				else if(selectCharacter.CurrentBody.GetOutfitType == CharacterCostume.OutfitType.ShortTorso)
				{
					anim.Play ("KneelingShortTorso");
				}
				else
				{
					//  make sure this is random for the taiyaki since its 50/50
					int random = Random.Range(0, 4);
					
					switch (random)
					{
					case 0:
						anim.Play ("Kneeling");
						break;
					case 1:
						anim.Play ("Kneeling2");
						break;
					case 2:
						anim.Play ("Kneeling3");
						break;
					case 3:
						anim.Play ("Kneeling4");
						break;
					}
				}
				
				// After the kneeling choice, the spot is set to (-40, -50) with an absolute
				// mirrored scale.
				charSpots[ areaIndex ].transform.localPosition = new Vector3(-40, -50, 0);
				charSpots[ areaIndex ].transform.localScale = new Vector3(-0.3f,0.3f,1);
			}
			else if(itemIndex == 105 && GameManager.Instance.GetCafe.CafeTheme == 22)
			{
				//  Lilypad
				if(GameScene.Instance.m_lilypad == null)
				{
					// The lilypad repeats the duck's setup with its own prop, 0.6 scale and the
					// "lilypad" state.
					GameScene.Instance.m_lilypad = ResourceLoader.GetResource(PrefabID.Lilypad);
				}
				GameObject myLilypad = GameScene.Instance.m_lilypad;
				
				int adjustIndex = areaIndex;
				
				if(adjustIndex == 13)
					adjustIndex = 11;
				
				if(adjustIndex == 12)
					adjustIndex = 10;
				
				if(adjustIndex == 20)
					adjustIndex = 19;
				
				int expansionAdjust = 0;
				
				if(expansionIndex == 2)
					expansionAdjust = 2;
				
				if(myLilypad != null)
				{
					myLilypad.transform.parent = GameScene.Instance.m_areaItemTransforms[ adjustIndex-expansionAdjust ].parent;
					myLilypad.transform.localPosition = Vector3.zero;
					myLilypad.transform.localScale = Vector3.one * 0.6f;
					
					//  adjust for model to make Lilypad float towards back
					Transform backForeignObject = myLilypad.transform.FindChild("back");
					
					if(backForeignObject != null)
					{
						SVGRenderer backForeignObjectRenderer = backForeignObject.GetComponent<SVGRenderer>();
						
						if(backForeignObjectRenderer != null)
						{
							backForeignObjectRenderer.sortingOrder = GameScene.m_areaSortingOrder[ adjustIndex-expansionAdjust ] - 6;
						}
					}
					
					myLilypad.GetComponent<Animator>().Play ("lilypad");
					
					Transform itemTable = myLilypad.transform.parent.FindChild("table");
					
					if(itemTable != null)
					{
						SpriteRenderer itemTableRenderer = itemTable.GetComponent<SpriteRenderer>();
						
						if(itemTableRenderer != null)
							itemTableRenderer.enabled = false;
					}
				}
				
				
				if(selectCharacter.CurrentBody.GetOutfitType == CharacterCostume.OutfitType.Apron)
				{
					anim.Play ("KneelingApron");
				}
				else if(selectCharacter.CurrentBody.GetOutfitType == CharacterCostume.OutfitType.Cape)
				{
					anim.Play ("KneelingCape");
				}
				else if(selectCharacter.CurrentBody.GetOutfitType == CharacterCostume.OutfitType.ShortTorso)
				{
					anim.Play ("KneelingShortTorso");
				}
				else
				{
					//  make sure this is random for the taiyaki since its 50/50
					int random = Random.Range(0, 4);
					
					switch (random)
					{
					case 0:
						anim.Play ("Kneeling");
						break;
					case 1:
						anim.Play ("Kneeling2");
						break;
					case 2:
						anim.Play ("Kneeling3");
						break;
					case 3:
						anim.Play ("Kneeling4");
						break;
					}
				}
				
				charSpots[ areaIndex ].transform.localPosition = new Vector3(-40, -50, 0);
				charSpots[ areaIndex ].transform.localScale = new Vector3(-0.3f,0.3f,1);
			}
			else if(itemIndex == 108)
			{
				//  divider
				if(selectCharacter.CurrentBody.GetOutfitType == CharacterCostume.OutfitType.Apron)
				{
					anim.Play ("SittingApron");
				}
				else if(selectCharacter.CurrentBody.GetOutfitType == CharacterCostume.OutfitType.ShortTorso)
				{
					anim.Play ("SittingShortTorso");
				}
				else
				{
					anim.Play ("Sitting");
				}
				
				Transform charTransform = null;
				
				if(GameScene.Instance.AreaCharacterSpots[ areaIndex ] != null)
					charTransform = GameScene.Instance.AreaCharacterSpots[ areaIndex ].transform;
				
				if(charTransform != null)
				{
					// Divider: spots named "charSpot" are mirrored and moved to (-120, -100).
					// Other spots move to (40, -50) and keep their scale.
					if(charTransform.name == "charSpot")
					{
						charTransform.localPosition = new Vector3(-120, -100, 0);
						charTransform.localScale = new Vector3(-0.3f,0.3f,1);
					}
					else
					{
						charTransform.localPosition = new Vector3(40, -50, 0);
					}
				}
			}
			else if(itemIndex == 110)
			{
				//  Christmas tree
				if(GameScene.Instance.m_xmasTree == null)
				{
					// The tree is loaded once and reused. It plays its glow state each call.
					GameScene.Instance.m_xmasTree = ResourceLoader.GetResource(PrefabID.XmasTree);
				}
				GameObject xmasTree = GameScene.Instance.m_xmasTree;
				
				int adjustIndex = areaIndex;
				
				if(adjustIndex == 13)
					adjustIndex = 11;
				
				if(adjustIndex == 12)
					adjustIndex = 10;
				
				if(adjustIndex == 20)
					adjustIndex = 19;
				
				int expansionAdjust = 0;
				
				if(expansionIndex == 2)
					expansionAdjust = 2;
				
				if(xmasTree != null)
				{
					xmasTree.GetComponent<Animator>().Play ("ChristmasTreeGlow");
					
					// The tree goes under the mapped item slot itself. The SpriteRenderer disabled
					// next is the one on that slot.
					xmasTree.transform.parent = GameScene.Instance.m_areaItemTransforms[ adjustIndex-expansionAdjust ];
					xmasTree.transform.localPosition = Vector3.zero;
					xmasTree.transform.localScale = Vector3.one;
					
					//  Remove the transparent table asset from the ground because anamation uses the actual ground
					SpriteRenderer itemRenderer = xmasTree.transform.parent.GetComponent<SpriteRenderer>();
					
					if(itemRenderer != null)
					{
						itemRenderer.enabled = false;
					}
				}
				
				//  Small piece of dialog animation
				anim.Play ("christmasTreeGift");
				
				Transform charTransform = null;
				
				if(GameScene.Instance.AreaCharacterSpots[ areaIndex ] != null)
					charTransform = GameScene.Instance.AreaCharacterSpots[ areaIndex ].transform;
				
				if(charTransform != null)
				{
					if(charTransform.name == "charSpot")
					{
						// Either spot gets a gift in the right hand once, guarded by the
						// "animProp" name. A "charSpot" spot is mirrored at (-80, -50); the other
						// goes to (80, -50).
						if( charObj.transform.FindChild( "torso/rightShoulder/rightArm/rightHand" ).FindChild( "animProp" ) == null )
						{
							GameObject prop = ResourceLoader.GetResource(PrefabID.Gift1);
							prop.transform.parent = charObj.transform.FindChild( "torso/rightShoulder/rightArm/rightHand" );
							prop.transform.localPosition = Vector3.zero;
							prop.transform.localScale = Vector3.one;
							prop.name = "animProp";
						}
						
						charTransform.localPosition = new Vector3(-80, -50, 0);
						charTransform.localScale = new Vector3(-0.3f,0.3f,1);
					}
					else
					{
						if( charObj.transform.FindChild( "torso/rightShoulder/rightArm/rightHand" ).FindChild( "animProp" ) == null )
						{
							GameObject prop = ResourceLoader.GetResource(PrefabID.Gift1);
							prop.transform.parent = charObj.transform.FindChild( "torso/rightShoulder/rightArm/rightHand" );
							prop.transform.localPosition = Vector3.zero;
							prop.transform.localScale = Vector3.one;
							prop.name = "animProp";
						}
						
						charTransform.localPosition = new Vector3(80, -50, 0);
					}
				}
			}
			else if(itemIndex == 119)
			{
				//  Snowboard
				if(selectCharacter.CurrentBody.GetOutfitType == CharacterCostume.OutfitType.Apron)
				{
					anim.Play ("KneelingApron");
				}
				else if(selectCharacter.CurrentBody.GetOutfitType == CharacterCostume.OutfitType.Cape)
				{
					anim.Play ("KneelingCape");
				}
				else if(selectCharacter.CurrentBody.GetOutfitType == CharacterCostume.OutfitType.ShortTorso)
				{
					anim.Play ("KneelingShortTorso");
				}
				else
				{
					//  make sure this is random for the taiyaki since its 50/50
					int random = Random.Range(0, 4);
					
					switch (random)
					{
					case 0:
						anim.Play ("Kneeling");
						break;
					case 1:
						anim.Play ("Kneeling2");
						break;
					case 2:
						anim.Play ("Kneeling3");
						break;
					case 3:
						anim.Play ("Kneeling4");
						break;
					}
				}
				

				//  prop animation modifications
				Transform charTransform = GameScene.Instance.AreaCharacterSpots[ areaIndex ].transform;
				
				// The spot is fetched without a null test, so it must exist for this item.
				if(charTransform != null)
				{
					charTransform.localPosition = new Vector3(-20, -20, 0);
				}
			}
			else if(itemIndex == 114)
			{
				//  GIFT
				anim.Play ("ChristmasGift");
				
				// The gift prop is loaded once. It is parented to the "item" child of the spot's
				// parent only when the spot exists.
				if(GameScene.Instance.m_gift == null)
				{
					GameScene.Instance.m_gift = ResourceLoader.GetResource(PrefabID.Gift);
				}
				GameObject gift = GameScene.Instance.m_gift;
				
				Transform charTransform = null;
				
				if(GameScene.Instance.AreaCharacterSpots[ areaIndex ] != null)
				{
					charTransform = GameScene.Instance.AreaCharacterSpots[ areaIndex ].transform;
					
					gift.transform.parent = charTransform.parent.FindChild("item");
					gift.transform.localPosition = Vector3.zero;
					gift.transform.localScale = Vector3.one;
				}
				
				int adjustIndex = areaIndex;
				
				if(adjustIndex == 13)
					adjustIndex = 11;
				
				if(adjustIndex == 12)
					adjustIndex = 10;
				
				if(adjustIndex == 20)
					adjustIndex = 19;
				
				int expansionAdjust = 0;
				
				if(expansionIndex == 2)
					expansionAdjust = 2;
				
				if(gift != null)
				{
					Transform giftChild = gift.transform.FindChild("gift");
					
					if(giftChild != null)
					{
						SVGRenderer giftRenderer = giftChild.GetComponent<SVGRenderer>();
						
						if(giftRenderer != null)
						{
							// The gift's inner renderer sits 5 below the mapped slot's sorting
							// entry.
							giftRenderer.sortingOrder = GameScene.m_areaSortingOrder[ adjustIndex-expansionAdjust ] - 5;
						}
					}
				}

				if(charTransform != null)
				{
					charTransform.localPosition = new Vector3(-40.0f, -20.0f, 0.0f);
				}
			}
			else if(itemIndex == 120)
			{
				//santa
				Transform charTransform = null;
				
				if(GameScene.Instance.AreaCharacterSpots[ areaIndex ] != null)
					charTransform = GameScene.Instance.AreaCharacterSpots[ areaIndex ].transform;
				
				if(charTransform != null)
				{
					if(expansionIndex < 2)
					{
						// The paired second seat plays the lap animation and is mirrored at (-20,
						// -20). Every other seat plays SantaOnChair and gets the Santa prop.
						if( (areaIndex == 13 || areaIndex == 12) && GameManager.Instance.GetCafe.CurrentAreaArray[areaIndex-2].CharacterIndexInArea != -1)
						{
							//  Special part - cant store this to the charactercustom because its a shared conveyor
							if(selectCharacter.CurrentBody.GetOutfitType == CharacterCostume.OutfitType.Apron)
							{
								anim.Play ("SantaOnLapApron");
							}
							else
							{
								anim.Play ("SantaOnLap");
							}
							
							charTransform.localPosition = new Vector3(-20, -20, 0);
							charTransform.localScale = new Vector3(-0.3f,0.3f,1);
						}
						else
						{
							anim.Play ("SantaOnChair");
							
							//  Fix Santa Glow Sorting
							Transform torsoTransform = charObj.transform.Find("torso/head");
							
							if(torsoTransform != null)
							{
								SVGRenderer torsoRenderer = torsoTransform.GetComponent<SVGRenderer>();
								
								if(torsoRenderer != null)
								{
									// These are absolute orders: the head goes to -10001 and the
									// torso to -10002, one and two below -10000, regardless of
									// slot offsets.
									torsoRenderer.sortingOrder = -10001;
								}
							}
							
							//  Fix Santa Beard Sorting
							torsoTransform = charObj.transform.Find("torso");
							
							if(torsoTransform != null)
							{
								SVGRenderer torsoRenderer = torsoTransform.GetComponent<SVGRenderer>();
								
								if(torsoRenderer != null)
								{
									torsoRenderer.sortingOrder = -10002;
								}
							}
							
							charTransform.localPosition = new Vector3(58f, -2, 0);
							
							// A new Santa prop is loaded on each call into m_santa, replacing that
							// reference. It goes under the "item" child of the spot's parent at
							// 1.5 scale.
							GameScene.Instance.m_santa = ResourceLoader.GetResource(PrefabID.Santa );
							GameScene.Instance.m_santa.transform.parent = charTransform.parent.FindChild("item");
							GameScene.Instance.m_santa.transform.localPosition = new Vector3(-13, 52, 0);
							GameScene.Instance.m_santa.transform.localScale = Vector3.one * 1.5f;
						}
					}
					else
					{
						if(areaIndex == 20 && GameManager.Instance.GetCafe.CurrentAreaArray[areaIndex-1].CharacterIndexInArea != -1)
						{
							//  Special part - cant store this to the charactercustom because its a shared conveyor
							if(selectCharacter.CurrentBody.GetOutfitType == CharacterCostume.OutfitType.Apron)
							{
								anim.Play ("SantaOnLapApron");
							}
							else
							{
								anim.Play ("SantaOnLap");
							}
							
							charTransform.localPosition = new Vector3(-20, -20, 0);
							charTransform.localScale = new Vector3(-0.3f,0.3f,1);
						}
						else
						{
							anim.Play ("SantaOnChair");
							
							//  Fix Santa Glow Sorting
							Transform torsoTransform = charObj.transform.Find("torso/head");
							
							if(torsoTransform != null)
							{
								SVGRenderer torsoRenderer = torsoTransform.GetComponent<SVGRenderer>();
								
								if(torsoRenderer != null)
								{
									torsoRenderer.sortingOrder = -10001;
								}
							}
							
							//  Fix Santa Beard Sorting
							torsoTransform = charObj.transform.Find("torso");
							
							if(torsoTransform != null)
							{
								SVGRenderer torsoRenderer = torsoTransform.GetComponent<SVGRenderer>();
								
								if(torsoRenderer != null)
								{
									torsoRenderer.sortingOrder = -10002;
								}
							}
							
							
							charTransform.localPosition = new Vector3(58f, -2, 0);
							GameScene.Instance.m_santa = ResourceLoader.GetResource(PrefabID.Santa );
							GameScene.Instance.m_santa.transform.parent = charTransform.parent.FindChild("item");
							GameScene.Instance.m_santa.transform.localPosition = new Vector3(-13, 52, 0);
							GameScene.Instance.m_santa.transform.localScale = Vector3.one * 1.5f;
						}
					}
				}

			}
			else if(itemIndex == 121)
			{
				//mistletoe
				Transform charTransform = null;
				
				if(GameScene.Instance.AreaCharacterSpots[ areaIndex ] != null)
					charTransform = GameScene.Instance.AreaCharacterSpots[ areaIndex ].transform;
				
				if(charTransform != null)
				{
					if(charTransform.name == "charSpot")
					{
						charTransform.localPosition = new Vector3(-80, -50, 0);
						charTransform.localScale = new Vector3(-0.3f,0.3f,1);
						
						GameObject prop = ResourceLoader.GetResource(PrefabID.BlushLeft );
						prop.transform.parent = charObj.transform.FindChild("torso/head");
						prop.transform.localPosition = Vector3.zero;
						
						anim.Play ("MistletoeLeft");
					}
					else
					{
						charTransform.localPosition = new Vector3(80, -50, 0);
						
						GameObject prop = ResourceLoader.GetResource(PrefabID.BlushRight );
						prop.transform.parent = charObj.transform.FindChild("torso/head");
						//  Make sure this sorts on top the head
						charObj.transform.FindChild("torso/head").GetComponent<SVGImporter.SVGRenderer>().sortingOrder = -350;
						prop.transform.localPosition = Vector3.zero;
						
						anim.Play ("MistletoeRight");
					}
				}
			}
			else if(itemIndex == 129)
			{
				//	KITE
				anim.Play ("KiteHold");
				
				// The kite prop is guarded by the "animProp" name like the other hand props.
				if(charObj.transform.FindChild( "torso/rightShoulder/rightArm/rightHand" ).FindChild( "animProp" ) == null )
				{
					GameObject prop = ResourceLoader.GetResource(PrefabID.Kite);
					prop.transform.parent = charObj.transform.FindChild( "torso/rightShoulder/rightArm/rightHand" );
					prop.transform.localPosition = new Vector3(-80.0f, -35.0f, 0.0f);
					prop.transform.localScale = Vector3.one;
					// This sets world rotation, not localRotation, so the kite's angle is 75
					// degrees in world space whatever the hand's pose is at that moment.
					prop.transform.rotation = Quaternion.Euler(new Vector3(0.0f,0.0f,75.0f));
					prop.name = "animProp";
				}
			}
			else if(itemIndex == 130)
			{
				if(expansionIndex < 2)
				{
					// Bento give and receive: the paired second seat gives, with chopsticks in the
					// left hand. Every other seat receives and is mirrored at (-50, -20).
					if( (areaIndex == 13 || areaIndex == 12) && GameManager.Instance.GetCafe.CurrentAreaArray[areaIndex-2].CharacterIndexInArea != -1)
					{
						if(selectCharacter.CurrentBody.GetOutfitType == CharacterCostume.OutfitType.Apron)
						{
							anim.Play ("BentoGiveApron");
							
							if( charObj.transform.FindChild( "torso/leftShoulder/leftArm/leftHand" ).FindChild( "animProp" ) == null )
							{
								GameObject prop = ResourceLoader.GetResource(PrefabID.Chopsticks);
								prop.transform.parent = charObj.transform.FindChild( "torso/leftShoulder/leftArm/leftHand" );
								prop.transform.localPosition = Vector3.zero;
								prop.name = "animProp";
							}
						}
						else
						{
							anim.Play ("BentoGive");
							
							if( charObj.transform.FindChild( "torso/leftShoulder/leftArm/leftHand" ).FindChild( "animProp" ) == null )
							{
								GameObject prop = ResourceLoader.GetResource(PrefabID.Chopsticks);
								prop.transform.parent = charObj.transform.FindChild( "torso/leftShoulder/leftArm/leftHand" );
								prop.transform.localPosition = Vector3.zero;
								prop.name = "animProp";
							}
						}
						
						charSpots[ areaIndex ].transform.localPosition = new Vector3(100, -20, 0);
					}
					else
					{
						if(selectCharacter.CurrentBody.GetOutfitType == CharacterCostume.OutfitType.Apron)
						{
							anim.Play ("BentoReceiveApron");
						}
						else
						{
							anim.Play ("BentoReceive");
						}
						
						charSpots[ areaIndex ].transform.localPosition = new Vector3(-50, -20, 0);
						charSpots[ areaIndex ].transform.localScale = new Vector3(-0.3f,0.3f,0.3f);
					}
				}
				else
				{
					if(areaIndex == 20 && GameManager.Instance.GetCafe.CurrentAreaArray[areaIndex-1].CharacterIndexInArea != -1)
					{
						if(selectCharacter.CurrentBody.GetOutfitType == CharacterCostume.OutfitType.Apron)
						{
							anim.Play ("BentoGiveApron");
							
							if( charObj.transform.FindChild( "torso/leftShoulder/leftArm/leftHand" ).FindChild( "animProp" ) == null )
							{
								GameObject prop = ResourceLoader.GetResource(PrefabID.Chopsticks);
								prop.transform.parent = charObj.transform.FindChild( "torso/leftShoulder/leftArm/leftHand" );
								prop.transform.localPosition = Vector3.zero;
								prop.name = "animProp";
							}
						}
						else
						{
							anim.Play ("BentoGive");
							
							if( charObj.transform.FindChild( "torso/leftShoulder/leftArm/leftHand" ).FindChild( "animProp" ) == null )
							{
								GameObject prop = ResourceLoader.GetResource(PrefabID.Chopsticks);
								prop.transform.parent = charObj.transform.FindChild( "torso/leftShoulder/leftArm/leftHand" );
								prop.transform.localPosition = Vector3.zero;
								prop.name = "animProp";
							}
						}
						
						charSpots[ areaIndex ].transform.localPosition = new Vector3(100, -20, 0);
					}
					else
					{
						if(selectCharacter.CurrentBody.GetOutfitType == CharacterCostume.OutfitType.Apron)
						{
							anim.Play ("BentoReceiveApron");
						}
						else
						{
							anim.Play ("BentoReceive");
						}
						
						charSpots[ areaIndex ].transform.localPosition = new Vector3(-50, -20, 0);
						charSpots[ areaIndex ].transform.localScale = new Vector3(-0.3f,0.3f,1);
					}
				}
			}
			else if(itemIndex == 132)
			{
				if(expansionIndex < 2)
				{
					// The paired second seat kneels, using Kneeling2 as the fixed default rather
					// than a random pick. Every other seat lies down with the kotatsu prop.
					if( (areaIndex == 13 || areaIndex == 12) && GameManager.Instance.GetCafe.CurrentAreaArray[areaIndex-2].CharacterIndexInArea != -1)
					{
						if(selectCharacter.CurrentBody.GetOutfitType == CharacterCostume.OutfitType.Apron)
						{
							anim.Play ("KneelingApron");
						}
						else if(selectCharacter.CurrentBody.GetOutfitType == CharacterCostume.OutfitType.Cape)
						{
							anim.Play ("KneelingCape");
						}
						else if(selectCharacter.CurrentBody.GetOutfitType == CharacterCostume.OutfitType.ShortTorso)
						{
							anim.Play ("KneelingShortTorso");
						}
						else
						{
							anim.Play ("Kneeling2");
						}
						
						charSpots[ areaIndex ].transform.localPosition = new Vector3(50, -20, 0);
					}
					else
					{
						anim.Play ("KotatsuLieDown");
						
						charSpots[ areaIndex ].transform.localPosition = new Vector3(100, -80, 0);
						charSpots[ areaIndex ].transform.localScale = new Vector3(0.3f,0.3f,0.3f);
						
						Transform charTransform = charSpots[ areaIndex ].transform;
						
						// The kotatsu prop is stored in the m_santa field, replacing whatever
						// reference that field held. It goes under the spot's parent at 0.6 scale.
						GameScene.Instance.m_santa = ResourceLoader.GetResource(PrefabID.Kotatsu );
						GameScene.Instance.m_santa.transform.parent = charTransform.parent;
						GameScene.Instance.m_santa.transform.localPosition = new Vector3(-13, -60, 0);
						GameScene.Instance.m_santa.transform.localScale = Vector3.one * 0.6f;
					}
				}
				else
				{
					if(areaIndex == 20 && GameManager.Instance.GetCafe.CurrentAreaArray[areaIndex-1].CharacterIndexInArea != -1)
					{
						if(selectCharacter.CurrentBody.GetOutfitType == CharacterCostume.OutfitType.Apron)
						{
							anim.Play ("KneelingApron");
						}
						else if(selectCharacter.CurrentBody.GetOutfitType == CharacterCostume.OutfitType.Cape)
						{
							anim.Play ("KneelingCape");
						}
						else if(selectCharacter.CurrentBody.GetOutfitType == CharacterCostume.OutfitType.ShortTorso)
						{
							anim.Play ("KneelingShortTorso");
						}
						else
						{
							anim.Play ("Kneeling2");
						}
						
						charSpots[ areaIndex ].transform.localPosition = new Vector3(50, -20, 0);
					}
					else
					{
						anim.Play ("KotatsuLieDown");
						
						charSpots[ areaIndex ].transform.localPosition = new Vector3(100, -80, 0);
						charSpots[ areaIndex ].transform.localScale = new Vector3(0.3f,0.3f,0.3f);
						
						Transform charTransform = charSpots[ areaIndex ].transform;
						
						GameScene.Instance.m_santa = ResourceLoader.GetResource(PrefabID.Kotatsu );
						GameScene.Instance.m_santa.transform.parent = charTransform.parent;
						GameScene.Instance.m_santa.transform.localPosition = new Vector3(-13, -60, 0);
						GameScene.Instance.m_santa.transform.localScale = Vector3.one * 0.6f;
					}
				}
			}
			else if(itemIndex == 131)
			{
				if(expansionIndex < 2)
				{
					if( (areaIndex == 13 || areaIndex == 12) && GameManager.Instance.GetCafe.CurrentAreaArray[areaIndex-2].CharacterIndexInArea != -1)
					{
						// Both roles play BellPull. Only the solo side loads a bell prop into
						// m_bell, under the spot's parent at (150, -20) and half scale.
						anim.Play ("BellPull");
						
						//  prop animation modifications
						Transform charTransform = null;
						
						if(GameScene.Instance.AreaCharacterSpots[ areaIndex ] != null)
							charTransform = GameScene.Instance.AreaCharacterSpots[ areaIndex ].transform;

						// On this path the spot is used without a null test after the guarded
						// lookup.
						charTransform.localPosition = new Vector3(-75, -120, 0);
						charTransform.localScale = new Vector3(0.3f,0.3f,0.3f);
					}
					else
					{
						anim.Play ("BellPull");
						
						charSpots[ areaIndex ].transform.localPosition = new Vector3(0, -100, 0);
						charSpots[ areaIndex ].transform.localScale = new Vector3(0.3f,0.3f,0.3f);
						
						Transform charTransform = charSpots[ areaIndex ].transform;
						
						GameScene.Instance.m_bell = ResourceLoader.GetResource(PrefabID.Bell );
						GameScene.Instance.m_bell.transform.parent = charTransform.parent;
						GameScene.Instance.m_bell.transform.localPosition = new Vector3(150, -20, 0);
						GameScene.Instance.m_bell.transform.localScale = Vector3.one * 0.5f;
					}
				}
				else
				{
					if(areaIndex == 20 && GameManager.Instance.GetCafe.CurrentAreaArray[areaIndex-1].CharacterIndexInArea != -1)
					{
						anim.Play ("BellPull");
						
						//  prop animation modifications
						Transform charTransform = null;
						
						charTransform = GameScene.Instance.AreaCharacterSpots[ areaIndex ].transform;
						
						charTransform.localPosition = new Vector3(-75, -120, 0);
						charTransform.localScale = new Vector3(0.3f,0.3f,0.3f);
					}
					else
					{
						anim.Play ("BellPull");
						
						charSpots[ areaIndex ].transform.localPosition = new Vector3(0, -100, 0);
						charSpots[ areaIndex ].transform.localScale = new Vector3(0.3f,0.3f,0.3f);
						
						Transform charTransform = charSpots[ areaIndex ].transform;
						
						GameScene.Instance.m_bell = ResourceLoader.GetResource(PrefabID.Bell );
						GameScene.Instance.m_bell.transform.parent = charTransform.parent;
						GameScene.Instance.m_bell.transform.localPosition = new Vector3(150, -20, 0);
						GameScene.Instance.m_bell.transform.localScale = Vector3.one * 0.5f;
					}
				}
			}
			else if(itemIndex == 133)
			{
				//  bed (dont care about duo)
				anim.Play ("BedSleeping");
				
				Transform charTransform = null;
				
				if(GameScene.Instance.AreaCharacterSpots[ areaIndex ] != null)
					charTransform = GameScene.Instance.AreaCharacterSpots[ areaIndex ].transform;
				
				if(charTransform != null)
				{
					// Bed: both spot names get a 330-degree z rotation, which is 30 degrees
					// clockwise; only the x offset differs.
					if(charTransform.name == "charSpot")
					{
						charTransform.localPosition = new Vector3(-45, 0, 0);
						charTransform.localRotation = Quaternion.Euler(new Vector3(0.0f,0.0f,330.0f));
					}
					else
					{
						charTransform.localPosition = new Vector3(25, 0, 0);
						charTransform.localRotation = Quaternion.Euler(new Vector3(0.0f,0.0f,330.0f));
					}
				}
			}
			else if(itemIndex == 134)
			{
				// Fort kneeling chooses the apron variant by outfit before any props are placed.
				if(selectCharacter.CurrentBody.GetOutfitType == CharacterCostume.OutfitType.Apron)
				{
					anim.Play ("FortKneelingApron");
				}
				else
				{
					anim.Play ("FortKneeling");
				}
				
				Transform charTransform = null;
				
				if(GameScene.Instance.AreaCharacterSpots[ areaIndex ] != null)
				{
					charTransform = GameScene.Instance.AreaCharacterSpots[ areaIndex ].transform;
					
					// The fort is loaded once and parented to the spot's parent only on that first
					// load. Later calls reuse it wherever it already sits.
					if(GameScene.Instance.m_fort == null)
					{
						GameScene.Instance.m_fort = ResourceLoader.GetResource(PrefabID.PillowFort);
						GameScene.Instance.m_fort.transform.parent = charTransform.parent;
						GameScene.Instance.m_fort.transform.localPosition = new Vector3(0, 0, 0);
						GameScene.Instance.m_fort.transform.localScale = Vector3.one;
					}
				}
				
				if(charTransform != null)
				{
					if(charTransform.name == "charSpot")
					{
						charTransform.localPosition = new Vector3(-60, -120, 0);
						charTransform.localScale = new Vector3(-0.3f,0.3f,1);
						
						if(selectCharacter.CurrentBody.GetOutfitType == CharacterCostume.OutfitType.Apron)
						{
							if( charObj.transform.FindChild( "torsoB/rightShoulder/rightArm" ).FindChild( "animProp" ) == null )
							{
								GameObject prop = ResourceLoader.GetResource(PrefabID.PillowFortPillow);
								prop.transform.parent = charObj.transform.FindChild( "torsoB/rightShoulder/rightArm" );
								prop.transform.localPosition = Vector3.zero;
								
								//  Make sure pillow sorts in front
								int charHijackSortingOrder = charObj.transform.FindChild ("torsoB/rightShoulder/rightArm").GetComponent<SVGImporter.SVGRenderer>().sortingOrder;
								
								// Higher orders draw over lower ones. For example, a right arm at
								// -500 puts the pillow at -610 and the left arm and hand at -620,
								// so from front to back the order is right arm, pillow, left arm.
								prop.transform.GetChild(0).GetComponent<SVGImporter.SVGRenderer>().sortingOrder = charHijackSortingOrder-110;
								
								//  Need to adjust the other arms manually to make them too render on top, since the other catch all are sorted to "always" be behind the pillow
								charObj.transform.FindChild ("torsoB/leftShoulder/leftArm").GetComponent<SVGImporter.SVGRenderer>().sortingOrder = charHijackSortingOrder-120;
								charObj.transform.FindChild ("torsoB/leftShoulder/leftArm/leftHand").GetComponent<SVGImporter.SVGRenderer>().sortingOrder = charHijackSortingOrder-120;
								
								prop.name = "animProp";
							}
						}
						else
						{
							if( charObj.transform.FindChild( "torso/rightShoulder/rightArm" ).FindChild( "animProp" ) == null )
							{
								GameObject prop = ResourceLoader.GetResource(PrefabID.PillowFortPillow);
								prop.transform.parent = charObj.transform.FindChild( "torso/rightShoulder/rightArm" );
								prop.transform.localPosition = Vector3.zero;
								
								//  Make sure pillow sorts in front
								int charHijackSortingOrder = charObj.transform.FindChild ("torso/rightShoulder/rightArm").GetComponent<SVGImporter.SVGRenderer>().sortingOrder;
								
								prop.transform.GetChild(0).GetComponent<SVGImporter.SVGRenderer>().sortingOrder = charHijackSortingOrder-110;
								
								//  Need to adjust the other arms manually to make them too render on top, since the other catch all are sorted to "always" be behind the pillow
								charObj.transform.FindChild ("torso/leftShoulder/leftArm").GetComponent<SVGImporter.SVGRenderer>().sortingOrder = charHijackSortingOrder-120;
								charObj.transform.FindChild ("torso/leftShoulder/leftArm/leftHand").GetComponent<SVGImporter.SVGRenderer>().sortingOrder = charHijackSortingOrder-120;
								
								prop.name = "animProp";
							}
						}
					}
					else
					{
						charTransform.localPosition = new Vector3(50, -120, 0);
						
						if(selectCharacter.CurrentBody.GetOutfitType == CharacterCostume.OutfitType.Apron)
						{
							if( charObj.transform.FindChild( "torsoB/rightShoulder/rightArm" ).FindChild( "animProp" ) == null )
							{
								GameObject prop = ResourceLoader.GetResource(PrefabID.PillowFortPillow);
								prop.transform.parent = charObj.transform.FindChild( "torsoB/rightShoulder/rightArm" );
								prop.transform.localPosition = Vector3.zero;
								
								//  Make sure pillow sorts in front
								int charHijackSortingOrder = charObj.transform.FindChild ("torsoB/rightShoulder/rightArm").GetComponent<SVGImporter.SVGRenderer>().sortingOrder;
								
								prop.transform.GetChild(0).GetComponent<SVGImporter.SVGRenderer>().sortingOrder = charHijackSortingOrder-110;
								
								//  Need to adjust the other arms manually to make them too render on top, since the other catch all are sorted to "always" be behind the pillow
								charObj.transform.FindChild ("torsoB/leftShoulder/leftArm").GetComponent<SVGImporter.SVGRenderer>().sortingOrder = charHijackSortingOrder-120;
								charObj.transform.FindChild ("torsoB/leftShoulder/leftArm/leftHand").GetComponent<SVGImporter.SVGRenderer>().sortingOrder = charHijackSortingOrder-120;
								
								prop.name = "animProp";
							}
						}
						else
						{
							if( charObj.transform.FindChild( "torso/rightShoulder/rightArm" ).FindChild( "animProp" ) == null )
							{
								GameObject prop = ResourceLoader.GetResource(PrefabID.PillowFortPillow);
								prop.transform.parent = charObj.transform.FindChild( "torso/rightShoulder/rightArm" );
								prop.transform.localPosition = Vector3.zero;
								
								//  Make sure pillow sorts in front
								int charHijackSortingOrder = charObj.transform.FindChild ("torso/rightShoulder/rightArm").GetComponent<SVGImporter.SVGRenderer>().sortingOrder;
								
								prop.transform.GetChild(0).GetComponent<SVGImporter.SVGRenderer>().sortingOrder = charHijackSortingOrder-110;
								
								//  Need to adjust the other arms manually to make them too render on top, since the other catch all are sorted to "always" be behind the pillow
								charObj.transform.FindChild ("torso/leftShoulder/leftArm").GetComponent<SVGImporter.SVGRenderer>().sortingOrder = charHijackSortingOrder-120;
								charObj.transform.FindChild ("torso/leftShoulder/leftArm/leftHand").GetComponent<SVGImporter.SVGRenderer>().sortingOrder = charHijackSortingOrder-120;
								
								prop.name = "animProp";
							}
						}
					}
				}
			}
			else if(itemIndex == 135)
			{
				//  Pillow Figte
				//  prop animation modifications
				Transform charTransform = null;
				
				if(GameScene.Instance.AreaCharacterSpots[ areaIndex ] != null)
				{
					charTransform = GameScene.Instance.AreaCharacterSpots[ areaIndex ].transform;
					
					// The pillow-fight prop is loaded and parented once, at (0, -50) and half
					// scale, and plays its own "pillowFight" state.
					if(GameScene.Instance.m_pillowFight == null)
					{
						GameScene.Instance.m_pillowFight = ResourceLoader.GetResource(PrefabID.PillowFight );
						GameScene.Instance.m_pillowFight.transform.parent = charTransform.parent;
						GameScene.Instance.m_pillowFight.transform.localPosition = new Vector3(0, -50, 0);
						GameScene.Instance.m_pillowFight.transform.localScale = Vector3.one * 0.5f;
						GameScene.Instance.m_pillowFight.GetComponent<Animator>().Play ("pillowFight");
					}
				}
				
				if(charTransform != null)
				{
					if(charTransform.name == "charSpot")
					{
						// The "charSpot" side starts the hit animation at time 0. The other side
						// starts it at 0.5, so the two swing half a cycle apart.
						anim.Play ("PillowFightHit");
						
						charTransform.localPosition = new Vector3(-70, 0, 0);
						
						charTransform.localScale = new Vector3(-0.3f,0.3f,1);
						
						if( charObj.transform.FindChild( "torso/rightShoulder/rightArm" ).FindChild( "animProp" ) == null )
						{
							GameObject prop = ResourceLoader.GetResource(PrefabID.PillowFightPillow);
							prop.transform.parent = charObj.transform.FindChild( "torso/rightShoulder/rightArm" );
							prop.transform.localPosition = new Vector3(0, -16, 0);
							
							//  Make sure pillow sorts in front
							int charHijackSortingOrder = charObj.transform.FindChild ("torso/rightShoulder/rightArm").GetComponent<SVGImporter.SVGRenderer>().sortingOrder;
							
							prop.transform.GetChild(0).GetComponent<SVGImporter.SVGRenderer>().sortingOrder = charHijackSortingOrder-110;
							
							//  Need to adjust the other arms manually to make them too render on top, since the other catch all are sorted to "always" be behind the pillow
							charObj.transform.FindChild ("torso/leftShoulder/leftArm").GetComponent<SVGImporter.SVGRenderer>().sortingOrder = charHijackSortingOrder-120;
							charObj.transform.FindChild ("torso/leftShoulder/leftArm/leftHand").GetComponent<SVGImporter.SVGRenderer>().sortingOrder = charHijackSortingOrder-120;
							
							prop.name = "animProp";
						}
					}
					else
					{
						anim.Play ("PillowFightHit", 0, 0.5f);
						
						charTransform.localPosition = new Vector3(60, 0, 0);
						
						if( charObj.transform.FindChild( "torso/rightShoulder/rightArm" ).FindChild( "animProp" ) == null )
						{
							GameObject prop = ResourceLoader.GetResource(PrefabID.PillowFightPillow);
							prop.transform.parent = charObj.transform.FindChild( "torso/rightShoulder/rightArm" );
							prop.transform.localPosition = new Vector3(25, -10, 0);
							
							//  Make sure pillow sorts in front
							int charHijackSortingOrder = charObj.transform.FindChild ("torso/rightShoulder/rightArm").GetComponent<SVGImporter.SVGRenderer>().sortingOrder;
							
							prop.transform.GetChild(0).GetComponent<SVGImporter.SVGRenderer>().sortingOrder = charHijackSortingOrder-110;
							
							//  Need to adjust the other arms manually to make them too render on top, since the other catch all are sorted to "always" be behind the pillow
							charObj.transform.FindChild ("torso/leftShoulder/leftArm").GetComponent<SVGImporter.SVGRenderer>().sortingOrder = charHijackSortingOrder-120;
							charObj.transform.FindChild ("torso/leftShoulder/leftArm/leftHand").GetComponent<SVGImporter.SVGRenderer>().sortingOrder = charHijackSortingOrder-120;
							
							prop.name = "animProp";
						}
					}
				}

			}
			else if(itemIndex == 140)
			{
				Transform charTransform = null;
				
				// Body pillow: apron outfits first adjust the "torsoB" hierarchy. The "torso"
				// adjustment further down runs for every outfit.
				if(selectCharacter.CurrentBody.GetOutfitType == CharacterCostume.OutfitType.Apron)
				{
					anim.Play ("BodyPillowHugApron");
					
					//  Reset sorts from Idle
					int rootSorting = charObj.transform.FindChild ("torsoB").GetComponent<SVGImporter.SVGRenderer>().sortingOrder;
					
					charObj.transform.FindChild ("torsoB/leftShoulder").GetComponent<SVGImporter.SVGRenderer>().sortingOrder = rootSorting-2000;
					charObj.transform.FindChild ("torsoB/leftShoulder/leftArm").GetComponent<SVGImporter.SVGRenderer>().sortingOrder = rootSorting-2000;
					charObj.transform.FindChild ("torsoB/leftShoulder/leftArm/leftHand").GetComponent<SVGImporter.SVGRenderer>().sortingOrder = rootSorting-2000;
				}
				else
				{
					anim.Play ("BodyPillowHug");
				}
				
				if(GameScene.Instance.AreaCharacterSpots[ areaIndex ] != null)
				{
					charTransform = GameScene.Instance.AreaCharacterSpots[ areaIndex ].transform;
				}
				
				charTransform.localPosition = new Vector3(40, -55, 0);
				
				//  Reset sorts from Idle
				int rootSorting2 = charObj.transform.FindChild ("torso").GetComponent<SVGImporter.SVGRenderer>().sortingOrder;
				
				// Shoulder, arm and hand under "torso" are set 2000 below the torso itself. For
				// example, a torso at -300 puts them at -2300.
				charObj.transform.FindChild ("torso/leftShoulder").GetComponent<SVGImporter.SVGRenderer>().sortingOrder = rootSorting2-2000;
				charObj.transform.FindChild ("torso/leftShoulder/leftArm").GetComponent<SVGImporter.SVGRenderer>().sortingOrder = rootSorting2-2000;
				charObj.transform.FindChild ("torso/leftShoulder/leftArm/leftHand").GetComponent<SVGImporter.SVGRenderer>().sortingOrder = rootSorting2-2000;
			}
			else if(itemIndex == 141)
			{
				Transform charTransform = null;
				
				if(selectCharacter.CurrentBody.GetOutfitType == CharacterCostume.OutfitType.Apron)
				{
					anim.Play ("BlanketKneelApron");
					
					int rootSorting = charObj.transform.FindChild ("torsoB").GetComponent<SVGImporter.SVGRenderer>().sortingOrder;
					
					//  bring arms forward in front of the blanket
					charObj.transform.FindChild ("torsoB/leftShoulder/leftArm").GetComponent<SVGImporter.SVGRenderer>().sortingOrder = rootSorting + 10;
					// The left arm goes 10 above the torso and the hand 5 above, so they draw over
					// the blanket's back piece.
					charObj.transform.FindChild ("torsoB/leftShoulder/leftArm/leftHand").GetComponent<SVGImporter.SVGRenderer>().sortingOrder = rootSorting + 5;
					
					//  bring the whole torso layers down to make sure the cape cape is in front
					if(charObj.transform.FindChild( "torsoB" ).FindChild( "animProp" ) == null )
					{
						
						GameObject prop = ResourceLoader.GetResource(PrefabID.Blanket);
						prop.transform.parent = charObj.transform.FindChild( "torsoB" );
						prop.transform.localPosition = new Vector3(10.0f, 10.0f, 0.0f);
						prop.transform.localRotation = Quaternion.Euler(Vector3.zero);
						prop.transform.localScale = Vector3.one * 0.5f;
						
						// The blanket's back is 11000 below the torso and its front 1000 above,
						// enclosing the whole body between them.
						prop.transform.FindChild ("back").GetComponent<SVGImporter.SVGRenderer>().sortingOrder = rootSorting-11000;
						prop.transform.FindChild ("front").GetComponent<SVGImporter.SVGRenderer>().sortingOrder = rootSorting+1000;
						
						prop.name = "animProp";
					}
				}
				else
				{
					anim.Play ("BlanketKneel");
					
					int rootSorting = charObj.transform.FindChild ("torso").GetComponent<SVGImporter.SVGRenderer>().sortingOrder;
					
					//  bring arms forward in front of the blanket
					charObj.transform.FindChild ("torso/leftShoulder/leftArm").GetComponent<SVGImporter.SVGRenderer>().sortingOrder = rootSorting + 10;
					charObj.transform.FindChild ("torso/leftShoulder/leftArm/leftHand").GetComponent<SVGImporter.SVGRenderer>().sortingOrder = rootSorting + 5;
					
					//  bring the whole torso layers down to make sure the cape cape is in front
					if(charObj.transform.FindChild( "torso" ).FindChild( "animProp" ) == null )
					{
						
						GameObject prop = ResourceLoader.GetResource(PrefabID.Blanket);
						prop.transform.parent = charObj.transform.FindChild( "torso" );
						prop.transform.localPosition = new Vector3(10.0f, 10.0f, 0.0f);
						prop.transform.localRotation = Quaternion.Euler(Vector3.zero);
						prop.transform.localScale = Vector3.one * 0.5f;
						
						prop.transform.FindChild ("back").GetComponent<SVGImporter.SVGRenderer>().sortingOrder = rootSorting-11000;
						prop.transform.FindChild ("front").GetComponent<SVGImporter.SVGRenderer>().sortingOrder = rootSorting+1000;
						
						prop.name = "animProp";
					}
				}
				
				if(GameScene.Instance.AreaCharacterSpots[ areaIndex ] != null)
				{
					charTransform = GameScene.Instance.AreaCharacterSpots[ areaIndex ].transform;
				}
				
				charTransform.localPosition = new Vector3(-40, -35, 0);
			}
			else if(itemIndex == 143)
			{
				Transform charTransform = null;
				
				anim.Play ("SleepingBag");
				
				if(GameScene.Instance.AreaCharacterSpots[ areaIndex ] != null)
				{
					charTransform = GameScene.Instance.AreaCharacterSpots[ areaIndex ].transform;
				}
				
				charTransform.localPosition = new Vector3(-40, -35, 0);
				// The spot rotates to 300 degrees around z, 60 degrees clockwise, and moves to
				// (-40, -35).
				charTransform.localRotation = Quaternion.Euler(new Vector3(0.0f,0.0f,300.0f));
				
				int charSortingOrder = charObj.transform.FindChild ("torso/head").GetComponent<SVGImporter.SVGRenderer>().sortingOrder;
				
				//  Makes guests head sort in front since sleepingbag is 100% behind everything
				charObj.transform.FindChild ("torso/head").GetComponent<SVGImporter.SVGRenderer>().sortingOrder = charSortingOrder+350;
				
				if( charObj.transform.FindChild( "torso" ).FindChild( "animProp" ) == null )
				{
					GameObject prop = ResourceLoader.GetResource(PrefabID.SleepingBag);
					prop.transform.parent = charObj.transform.FindChild( "torso" );
					prop.transform.localPosition = new Vector3(10.0f, 55.0f, 0.0f);
					prop.transform.localScale = Vector3.one;
					prop.transform.localRotation = Quaternion.Euler(new Vector3(0.0f,0.0f,30.0f));
					
					// The bag's back is 345 above the head's original order, 5 below the head's
					// new +350. For example, a head at -1000 becomes -650 and the bag back -655.
					prop.transform.FindChild ("back").GetComponent<SVGImporter.SVGRenderer>().sortingOrder = charSortingOrder+345;
					
					prop.name = "animProp";
				}
			}
			else if(itemIndex == 144)
			{
				Transform charTransform = null;
				
				if(selectCharacter.CurrentBody.GetOutfitType == CharacterCostume.OutfitType.Apron)
				{
					anim.Play ("SpaSitApron");
					
					// For aprons the cucumber is attached only when a "torsoB" child exists; the
					// other outfits look under "torso/head" directly.
					if( charObj.transform.FindChild( "torsoB" ) != null )
					{
						if( charObj.transform.FindChild( "torsoB/head" ).FindChild( "animProp" ) == null )
						{
							GameObject prop = ResourceLoader.GetResource(PrefabID.Cucumber);
							prop.transform.parent = charObj.transform.FindChild( "torsoB/head" );
							prop.transform.localPosition = new Vector3(-9f, 33.0f, 0.0f);
							prop.transform.localRotation = Quaternion.Euler(Vector3.zero);
							prop.transform.localScale = Vector3.one * 0.8f;
							prop.name = "animProp";
						}
					}
				}
				else
				{
					anim.Play ("SpaSit");
					
					if( charObj.transform.FindChild( "torso/head" ).FindChild( "animProp" ) == null )
					{
						GameObject prop = ResourceLoader.GetResource(PrefabID.Cucumber);
						prop.transform.parent = charObj.transform.FindChild( "torso/head" );
						prop.transform.localPosition = new Vector3(-9f, 33.0f, 0.0f);
						prop.transform.localRotation = Quaternion.Euler(Vector3.zero);
						prop.transform.localScale = Vector3.one * 0.8f;
						prop.name = "animProp";
					}
				}
				
				if(GameScene.Instance.AreaCharacterSpots[ areaIndex ] != null)
				{
					charTransform = GameScene.Instance.AreaCharacterSpots[ areaIndex ].transform;
				}
				
				charTransform.localPosition = new Vector3(-15, -20, 0);
				charTransform.localRotation = Quaternion.Euler(new Vector3(0.0f,0.0f,350.0f));
				
				// The left hand is always read under "torso", even for apron outfits.
				int charSortingOrder = charObj.transform.FindChild ("torso/leftShoulder/leftArm/leftHand").GetComponent<SVGImporter.SVGRenderer>().sortingOrder;
				
				if(GameScene.Instance.m_spa == null)
				{
					GameScene.Instance.m_spa = ResourceLoader.GetResource(PrefabID.Spa);
					
					Transform spa = GameScene.Instance.m_spa.transform;
					
					spa.parent = charTransform.parent;
					spa.transform.localPosition = new Vector3(0, 0, 0);
					spa.transform.localScale = Vector3.one * 0.5f;
					
					// The spa's back and bowl sit 20 and 10 below that hand, so the hand draws
					// over both. This is set only when the spa is first loaded.
					spa.FindChild( "back" ).GetComponent<SVGImporter.SVGRenderer>().sortingOrder = charSortingOrder-20;
					spa.FindChild( "bowl" ).GetComponent<SVGImporter.SVGRenderer>().sortingOrder = charSortingOrder-10;
				}
			}
			else if(itemIndex == 145)
			{
				Transform charTransform = null;
				
				charTransform = GameScene.Instance.AreaCharacterSpots[ areaIndex ].transform;
				
				if(selectCharacter.CurrentBody.GetOutfitType == CharacterCostume.OutfitType.Apron)
				{
					anim.Play ("SittingApron");
				}
				else if(selectCharacter.CurrentBody.GetOutfitType == CharacterCostume.OutfitType.ShortTorso)
				{
					anim.Play ("SittingShortTorso");
				}
				else
				{
					anim.Play ("Sitting");
				}
				
				Transform gondola = null;
				
				// The gondola is loaded, animated and parented to the spot's parent once at 0.8
				// scale; later calls only reuse the existing transform.
				if(GameScene.Instance.m_gondola == null)
				{
					GameScene.Instance.m_gondola = ResourceLoader.GetResource(PrefabID.Gondola);
					gondola = GameScene.Instance.m_gondola.transform;
					
					Animator gondAnim = gondola.GetComponentInChildren<Animator>();
					if(gondAnim != null)
						gondAnim.Play ("gondola");
					
					gondola.parent = charTransform.parent;
					gondola.transform.localPosition = new Vector3(0, 0, 0);
					gondola.transform.localScale = Vector3.one * 0.8f;
				}
				else
				{
					gondola = GameScene.Instance.m_gondola.transform;
				}
				
				if(gondola != null)
				{
					// The character object itself, not the spot, is reparented onto seat A or seat
					// B. The second-seat set tested here is areas 12, 13 and 19.
					if(charSpot1 != null && areaIndex != 13 && areaIndex != 12 && areaIndex != 19)
					{
						charObj.transform.parent = gondola.FindChild ("seat/1/A");
					}
					else
					{
						charObj.transform.parent = gondola.FindChild ("seat/1/B");
					}
				}

			}
			else if(itemIndex == 146)
			{
				Transform charTransform = null;
				
				charTransform = GameScene.Instance.AreaCharacterSpots[ areaIndex ].transform;
				
				if(selectCharacter.CurrentBody.GetOutfitType == CharacterCostume.OutfitType.Apron)
				{
					anim.Play ("SittingApron");
				}
				else if(selectCharacter.CurrentBody.GetOutfitType == CharacterCostume.OutfitType.ShortTorso)
				{
					anim.Play ("SittingShortTorso");
				}
				else
				{
					anim.Play ("Sitting");
				}
				
				Transform swing = null;
				
				if(GameScene.Instance.m_swing == null)
				{
					GameScene.Instance.m_swing = ResourceLoader.GetResource(PrefabID.Swing);
					swing = GameScene.Instance.m_swing.transform;
					
					Animator swingAnim = swing.GetComponentInChildren<Animator>();
					if(swingAnim != null)
						swingAnim.Play("swingSet");
					
					swing.parent = charTransform.parent;
					swing.transform.localPosition = new Vector3(0, 0, 0);
					swing.transform.localScale = Vector3.one * 0.8f;
				}
				else
				{
					swing = GameScene.Instance.m_swing.transform;
				}
				
				if(swing != null)
				{
					// The swing uses the same seat test as the gondola, reparenting the character
					// object under seat1 or seat2.
					if(charSpot1 != null && areaIndex != 13 && areaIndex != 12 && areaIndex != 19)
					{
						charObj.transform.parent = swing.FindChild ("seat/seat1/root");
					}
					else
					{
						charObj.transform.parent = swing.FindChild ("seat/seat2/root");
					}
				}
			}
			else if(itemIndex == 147)
			{
				Transform charTransform = null;
				
				charTransform = GameScene.Instance.AreaCharacterSpots[ areaIndex ].transform;
				
				anim.Play ("spaghettiSit");
				
				// First seats mirror charSpot1 and move it 100 units left. Second seats with a
				// charSpot1 move it 100 units right without changing scale.
				if(charSpot1 != null && areaIndex != 13 && areaIndex != 12 && areaIndex != 20)
				{
					charSpot1.localScale = new Vector3(-0.3f,0.3f,1);
					charSpot1.localPosition = Vector3.left * 100;
				}
				else if(charSpot1 != null)
				{
					charSpot1.localPosition = Vector3.right * 100;
				}
				
				GameObject fork = ResourceLoader.GetResource(PrefabID.Fork);
				Transform kidLeftHandItemSpot = charObj.transform.FindChild ("torso/leftShoulder/leftArm/leftHand");
				
				// The fork is attached only when the left hand exists and has no "animProp" child.
				if(kidLeftHandItemSpot != null && charObj.transform.FindChild( "torso/leftShoulder/leftArm/leftHand" ).FindChild( "animProp" ) == null )
				{
					fork.transform.parent = kidLeftHandItemSpot;
					fork.transform.localScale = Vector3.one;
					fork.transform.localPosition = Vector3.zero;
					
					SVGRenderer kidrenderer = kidLeftHandItemSpot.GetComponent<SVGRenderer>();
					SVGRenderer itemRenderer = fork.GetComponentInChildren<SVGRenderer>();
					
					if(itemRenderer != null && kidrenderer != null )
					{
						// The fork is sorted 20 above the left hand, so it draws in front of it.
						itemRenderer.sortingOrder = kidrenderer.sortingOrder + 20;
					}
					
					fork.name = "animProp";
				}
				
				// The spaghetti prop is loaded, animated and placed once at (0, -40) and 0.65
				// scale under the spot's parent.
				if(GameScene.Instance.m_spaghetti == null)
				{
					GameScene.Instance.m_spaghetti = ResourceLoader.GetResource(PrefabID.Spaghetti );
					
					Transform spaghetti = GameScene.Instance.m_spaghetti.transform;
					
					Animator spaghettiAnim = spaghetti.GetComponentInChildren<Animator>();
					if(spaghettiAnim != null)
						spaghettiAnim.Play ("spaghetti");
					
					spaghetti.parent = charTransform.parent;
					spaghetti.transform.localPosition = new Vector3(0, -40, 0);
					spaghetti.transform.localScale = Vector3.one * 0.65f;
				}
			}
			else if(itemIndex == 148)
			{
				Transform charTransform = null;
				
				charTransform = GameScene.Instance.AreaCharacterSpots[ areaIndex ].transform;
				
				if(selectCharacter.CurrentBody.GetOutfitType == CharacterCostume.OutfitType.Apron)
				{
					anim.Play ("vespaSitApron");
				}
				else
				{
					anim.Play ("vespaSit");
				}
				
				// This moves the parent of the character object, not the spot's own position.
				charObj.transform.parent.localPosition = new Vector3(25, 65, 0);
				
				if(GameScene.Instance.m_vespa == null)
				{
					GameScene.Instance.m_vespa = ResourceLoader.GetResource(PrefabID.Vespa);
					Transform vespa = GameScene.Instance.m_vespa.transform;
					
					vespa.parent = charTransform.parent;
					vespa.transform.localPosition = new Vector3(0, 0, 0);
					vespa.transform.localScale = new Vector3(1,1,1);
					
					int adjustIndex = areaIndex;
					
					if(adjustIndex == 13)
						adjustIndex = 11;
					
					if(adjustIndex == 12)
						adjustIndex = 10;
					
					if(adjustIndex == 20)
						adjustIndex = 19;
					
					int expansionAdjust = 0;
					
					if(expansionIndex == 2)
						expansionAdjust = 2;
					
					if(vespa != null)
					{
						// Assigning transform.parent keeps the world position. The zero offset set
						// above was relative to the spot's parent and is not re-zeroed under the
						// item slot's parent.
						vespa.transform.parent = GameScene.Instance.m_areaItemTransforms[ adjustIndex-expansionAdjust ].parent;
						
						Transform vespaChild = vespa.transform.FindChild("front");
						
						if(vespaChild != null)
						{
							SVGRenderer vespaRenderer = vespaChild.GetComponent<SVGRenderer>();
							
							if(vespaRenderer != null)
							{
								// The vespa's front sits 6 below the mapped slot's sorting entry.
								// This is set only on the first load.
								vespaRenderer.sortingOrder = GameScene.m_areaSortingOrder[ adjustIndex-expansionAdjust ] - 6;
							}
						}
					}
				}
			}
			else if(itemIndex == 157)
			{
				Transform charTransform = null;
				
				charTransform = GameScene.Instance.AreaCharacterSpots[ areaIndex ].transform;
				
				if(selectCharacter.CurrentBody.GetOutfitType == CharacterCostume.OutfitType.Apron)
				{
					anim.Play ("BenchSitApron");
				}
				else
				{
					anim.Play ("BenchSit");
				}
				
				Transform bench = null;
				
				// The bench is loaded, animated and parented once at 0.8 scale. Every area using
				// item 157 shares it afterwards.
				if(GameScene.Instance.m_bench == null)
				{
					GameScene.Instance.m_bench = ResourceLoader.GetResource(PrefabID.Bench );
					bench = GameScene.Instance.m_bench.transform;
					
					Animator benchtAnim = bench.GetComponentInChildren<Animator>();
					if(benchtAnim != null)
						benchtAnim.Play("benchDoves");
					
					bench.parent = charTransform.parent;
					bench.transform.localPosition = new Vector3(0, 0, 0);
					bench.transform.localScale = Vector3.one * 0.8f;
				}
				else
				{
					bench = GameScene.Instance.m_bench.transform;
				}
				
				if(GameScene.Instance.AreaCharacterSpots[ areaIndex ] != null)
				{
					charTransform = GameScene.Instance.AreaCharacterSpots[ areaIndex ].transform;
				}
				
				if(charTransform != null)
				{
					// A "charSpot" spot sits at (-40, 20) and any other spot at (40, 20), so two
					// characters share the bench side by side.
					if(charTransform.name == "charSpot")
						charTransform.localPosition = new Vector3(-40, 20, 0);
					else
						charTransform.localPosition = new Vector3(40, 20, 0);
				}
			}
			else if(itemIndex == 159)
			{
				if(expansionIndex < 2)
				{
					// Gazebo: the paired second seat is mirrored at (-50, -100) for the duo. Every
					// other seat gets a flower in the left hand at (50, -100).
					if( (areaIndex == 13 || areaIndex == 12) && GameManager.Instance.GetCafe.CurrentAreaArray[areaIndex-2].CharacterIndexInArea != -1)
					{
						anim.Play ("GazeboDuo");
						
						charSpots[ areaIndex ].transform.localPosition = new Vector3(-50, -100, 0);
						charSpots[ areaIndex ].transform.localScale = new Vector3(-0.3f,0.3f,1);
					}
					else
					{
						anim.Play ("GazeboSolo");
						
						// flower prop
						if( charObj.transform.FindChild( "torso/leftShoulder/leftArm/leftHand" ).FindChild( "animProp" ) == null )
						{
							GameObject prop = ResourceLoader.GetResource(PrefabID.Flower);
							prop.transform.parent = charObj.transform.FindChild( "torso/leftShoulder/leftArm/leftHand" );
							prop.transform.localPosition = Vector3.zero;
							prop.name = "animProp";
						}
						
						charSpots[ areaIndex ].transform.localPosition = new Vector3(50, -100, 0);
					}
				}
				else
				{
					if(areaIndex == 20 && GameManager.Instance.GetCafe.CurrentAreaArray[areaIndex-1].CharacterIndexInArea != -1)
					{
						anim.Play ("GazeboDuo");
						
						charSpots[ areaIndex ].transform.localPosition = new Vector3(-50, -100, 0);
						charSpots[ areaIndex ].transform.localScale = new Vector3(-0.3f,0.3f,1);
					}
					else
					{
						anim.Play ("GazeboSolo");
						
						// flower prop
						if( charObj.transform.FindChild( "torso/leftShoulder/leftArm/leftHand" ).FindChild( "animProp" ) == null )
						{
							GameObject prop = ResourceLoader.GetResource(PrefabID.Flower);
							prop.transform.parent = charObj.transform.FindChild( "torso/leftShoulder/leftArm/leftHand" );
							prop.transform.localPosition = Vector3.zero;
							prop.name = "animProp";
						}
						
						charSpots[ areaIndex ].transform.localPosition = new Vector3(50, -100, 0);
					}
				}
			}
			else if(itemIndex == 158)
			{
				Transform charTransform = null;
				
				charTransform = GameScene.Instance.AreaCharacterSpots[ areaIndex ].transform;
				
				if(charTransform != null)
				{
					// A "charSpot" spot moves to (160, 40) and uses Can1; the other spot moves to
					// (80, -60) and uses Can2.
					if(charTransform.name == "charSpot")
					{
						charTransform.localPosition = new Vector3(160, 40, 0);
						
						int charSortingOrder = charObj.transform.FindChild ("torso/rightShoulder/rightArm/rightHand").GetComponent<SVGImporter.SVGRenderer>().sortingOrder;
						
						//  Makes the watering can sort in front of the hand
						if( charObj.transform.FindChild( "torso/rightShoulder/rightArm/rightHand" ).FindChild( "animProp" ) == null )
						{
							GameObject prop = ResourceLoader.GetResource(PrefabID.Can1);
							prop.transform.parent = charObj.transform.FindChild( "torso/rightShoulder/rightArm/rightHand" );
							prop.transform.localPosition = Vector3.zero;
							// The prop is named "wateringCan" during setup and renamed "animProp"
							// at the end, which is the name the guard above checks.
							prop.name = "wateringCan";
							
							// The "can" child and each of its direct children are set one above
							// the right hand, so the whole can draws in front of the hand.
							prop.transform.FindChild ("can").GetComponent<SVGImporter.SVGRenderer>().sortingOrder = charSortingOrder+1;
							
							for(int i = 0; i < prop.transform.FindChild ("can").childCount; i++)
							{
								prop.transform.FindChild ("can").GetChild( i ).GetComponent<SVGImporter.SVGRenderer>().sortingOrder = charSortingOrder+1;
							}
							
							Animator canAnim = prop.GetComponentInChildren<Animator>();
							if(canAnim != null)
								canAnim.Play("wateringCanWater");
							
							prop.name = "animProp";
						}
						
						anim.Play ("WateringCan");
					}
					else
					{
						charTransform.localPosition = new Vector3(80, -60, 0);
						
						int charSortingOrder = charObj.transform.FindChild ("torso/rightShoulder/rightArm/rightHand").GetComponent<SVGImporter.SVGRenderer>().sortingOrder;
						
						//  Makes the watering can sort in front of the hand
						if( charObj.transform.FindChild( "torso/rightShoulder/rightArm/rightHand" ).FindChild( "animProp" ) == null )
						{
							GameObject prop = ResourceLoader.GetResource(PrefabID.Can2);
							prop.transform.parent = charObj.transform.FindChild( "torso/rightShoulder/rightArm/rightHand" );
							prop.transform.localPosition = Vector3.zero;
							prop.name = "wateringCan";
							
							prop.transform.FindChild ("can").GetComponent<SVGImporter.SVGRenderer>().sortingOrder = charSortingOrder+1;
							
							for(int i = 0; i < prop.transform.FindChild ("can").childCount; i++)
							{
								prop.transform.FindChild ("can").GetChild( i ).GetComponent<SVGImporter.SVGRenderer>().sortingOrder = charSortingOrder+1;
							}
							
							Animator canAnim = prop.GetComponentInChildren<Animator>();
							// In the second seat both the can and the character start at 0.7 of
							// their clip, so the pouring stays in step.
							if(canAnim != null)
								canAnim.Play("wateringCanWater", 0, 0.7f);
							
							prop.name = "animProp";
						}
						
						anim.Play ("WateringCan", 0, 0.7f);
					}
				}
			}
			else if( _isOnMat( areaIndex ) )
			{
				// Only reached when no earlier case matched. Like the favourite branch, it reads
				// IsTabled from the cafe's ItemList entry for itemIndex.
				Item matItem = GameManager.Instance.GetCafe.ItemList[ itemIndex ];
				bool isItemOnCounter = matItem.IsTabled;
				
				//  On Mat
				if( isItemOnCounter )
				{
					if(selectCharacter.CurrentBody.GetOutfitType == CharacterCostume.OutfitType.Apron)
					{
						anim.Play ("KneelingApron");
					}
					
					else if(selectCharacter.CurrentBody.GetOutfitType == CharacterCostume.OutfitType.Cape)
					{
						anim.Play ("KneelingCape");
					}
					else if(selectCharacter.CurrentBody.GetOutfitType == CharacterCostume.OutfitType.ShortTorso)
					{
						anim.Play ("KneelingShortTorso");
					}
					else
					{
						//  make sure this is random for the taiyaki since its 50/50
						int random = Random.Range(0, 4);
						
						switch (random)
						{
						case 0:
							anim.Play ("Kneeling");
							break;
						case 1:
							anim.Play ("Kneeling2");
							break;
						case 2:
							anim.Play ("Kneeling3");
							break;
						case 3:
							anim.Play ("Kneeling4");
							break;
						}
					}
				}
				else
				{
					// Character 26 with item 93 on an untabled mat item gets the broom. This broom
					// prop is not renamed "animProp", so no guard stops a second broom on a repeat
					// call.
					if( itemIndex == 93 && charIndex == 26 ) //Custom Special
					{
						anim.Play ("PartTimerBroom");
						
						GameObject prop = ResourceLoader.GetResource(PrefabID.Broom);
						prop.transform.parent = charObj.transform.FindChild( "torso/rightShoulder/rightArm/rightHand" );
						prop.transform.localPosition = new Vector3(45, -15, 0);
						prop.transform.localRotation = Quaternion.Euler(new Vector3(0.0f,0.0f,90.0f));
						// The broom keeps the 45, -15 offset and is scaled to 0.3, 0.3, 1.
						prop.transform.localScale = new Vector3(0.3f,0.3f,1);
					}
					else
					{
						// Untabled items on a mat fall back to the character's idle animation.
						anim.Play( CharacterManager.m_characterIdleAnimation[ charIndex ] );
					}
				}
			}
			else if( itemIndex == 93 && charIndex == 26 ) //Custom Special
			{
				// Off a mat, the same broom case as above applies.
				anim.Play ("PartTimerBroom");
				
				GameObject prop = ResourceLoader.GetResource(PrefabID.Broom);
				prop.transform.parent = charObj.transform.FindChild( "torso/rightShoulder/rightArm/rightHand" );
				prop.transform.localPosition = new Vector3(45, -15, 0);
				prop.transform.localRotation = Quaternion.Euler(new Vector3(0.0f,0.0f,90.0f));
				prop.transform.localScale = new Vector3(0.3f,0.3f,1);
			}
			else
			{
				// Anything unmatched plays the character's idle state from the static idle table.
				anim.Play( CharacterManager.m_characterIdleAnimation[ charIndex ] );
			}
			
			// The button updates use the area's id (AreaIndex), not the slot, and run only when
			// the area holds an item.
			int currentAreaIndex = GameManager.Instance.GetCafe.CurrentAreaArray[ areaIndex ].AreaIndex;
			Item areaItem = GameManager.Instance.GetCafe.CurrentAreaArray[ areaIndex ].ItemInArea;
			
			
			if( areaItem != null )
			{
				// Ids 3/4, 8/9 and 17/18 are the small areas of groups 0, 1 and 2. Ids 10, 11 and
				// 19 are the matching large areas, which also show their split buttons.
				if(currentAreaIndex == 3 || currentAreaIndex == 4 )
				{
					GameScene.Instance.SmallOrLargeAreaButtonsIndex(true, 0);
				}
				else if( currentAreaIndex == 10 )
				{
					// This runs after the favourite block. For a favourite in the expansion layout
					// at id 10, the SplitLargeAreaButtonsIndex(false, 0) call issued there is
					// followed by (true, 0) here.
					GameScene.Instance.SmallOrLargeAreaButtonsIndex(false, 0);
					GameScene.Instance.SplitLargeAreaButtonsIndex(true, 0);
				}
				
				if( currentAreaIndex == 8 || currentAreaIndex == 9 )
				{
					GameScene.Instance.SmallOrLargeAreaButtonsIndex(true,1);
				}
				else if( currentAreaIndex == 11 )
				{
					GameScene.Instance.SmallOrLargeAreaButtonsIndex(false, 1);
					GameScene.Instance.SplitLargeAreaButtonsIndex(true, 1);
				}
				
				if( currentAreaIndex == 17 || currentAreaIndex == 18 )
				{
					GameScene.Instance.SmallOrLargeAreaButtonsIndex(true, 2);
				}
				else if( currentAreaIndex == 19 )
				{
					GameScene.Instance.SmallOrLargeAreaButtonsIndex(false, 2);
					GameScene.Instance.SplitLargeAreaButtonsIndex(true, 2);
				}
			}
		}
	}
	
	/// <summary>
	/// Resets or swaps the head graphics on the main "torso/head" and on the "torsoB/head" used by
	/// apron outfits. In theme 8, characters below 28 get a headgear entry instead of their face
	/// when one is available.
	/// </summary>
	public static void AdjustCharFaceByCostumeEquipped( GameObject charObj, int charIndex )
	{
		Character selectCharacter = CharacterManager.Instance.CharacterList[ charIndex ];
		
		//  Adjustment for cases where height of expression on a special costume head is different ONLY when dancing
		if(charIndex == 1 && selectCharacter.CurrentBody.CostumeCharacterIndex == 1)
		{
			//  adjustment uses the th emodel change as a flag, so we dont have to do this again to our very sneaky separate head
		}
		else if(charIndex == 8 && selectCharacter.CurrentBody.CostumeCharacterIndex == 1)
		{
			//  adjustment uses the th emodel change as a flag, so we dont have to do this again to our very sneaky separate head
		}
		else if(charIndex == 18 && selectCharacter.CurrentBody.CostumeCharacterIndex == 11)
		{
			//  adjustment uses the th emodel change as a flag, so we dont have to do this again to our very sneaky separate head
		}
		else
		{
			// The three character and costume pairs above leave the main head untouched. Every
			// other case resets or swaps the "torso/head" graphic.
			Transform head_01_Transform = charObj.transform.FindChild("torso/head");
			
			if(head_01_Transform != null)
			{
				SVGRenderer head_01_Renderer = head_01_Transform.GetComponent<SVGRenderer>();
				
				if(head_01_Renderer != null)
				{
					//  Adjustment for Obake theme for extra mask switch when available
					if(GameManager.Instance.GetCafe.CafeTheme == 8 && charIndex < 28 )
					{
						// Worked cases: 5 available headgear entries keep slot 3; 3 available drop
						// to slot 2, and 3 > 2 applies entry 2; 2 available drop to slot 2, and 2
						// > 2 fails, so the face is restored. Characters 26 and 27 always use slot
						// 2.
						int specialIndex = 3;
						
						//  If there is only one spooky mask, we still want to keep the hat on
						if(selectCharacter.GetAvailableHeadgear <= specialIndex || charIndex == 26 || charIndex == 27)
						{
							specialIndex = 2;
						}
						
						//  Apply costume
						if(selectCharacter.GetAvailableHeadgear > specialIndex)
						{
							// CharacterHeadGearList is indexed first by slot, then by the
							// character's CurrentSpecial.
							SVGAssetID headgearSVGId = selectCharacter.CharacterHeadGearList[specialIndex][selectCharacter.CurrentSpecial];
							head_01_Renderer.vectorGraphics = ResourceLoader.GetResource(headgearSVGId);
						}
						else
						{
							//  Reset the head, since its pressumed there is no mask loaded yet
							head_01_Renderer.vectorGraphics = selectCharacter.GetCharacterFaceSVG();
						}
					}
					else
					{
						//  Update expression back to normal
						head_01_Renderer.vectorGraphics = selectCharacter.GetCharacterFaceSVG();
					}
				}
			}
		}
		
		
		//	kid
		Transform head_02_Transform = charObj.transform.FindChild("torsoB/head");
		
		// The "torsoB/head" is handled for every character, including the three pairs that skip
		// the main head, using the same theme-8 rule.
		if(head_02_Transform != null)
		{
			SVGRenderer head_02_Renderer = head_02_Transform.GetComponent<SVGRenderer>();
			
			if(head_02_Renderer != null)
			{
				//  Adjustment for Obake theme for extra mask switch when available
				if(GameManager.Instance.GetCafe.CafeTheme == 8 && charIndex < 28 )
				{
					int specialIndex = 3;
					
					//  If there is only one spooky mask, we still want to keep the hat on
					if(selectCharacter.GetAvailableHeadgear <= specialIndex || charIndex == 26 || charIndex == 27)
					{
						specialIndex = 2;
					}
					
					//  Apply costume
					if(selectCharacter.GetAvailableHeadgear > specialIndex)
					{
						SVGAssetID headgearSVGId = selectCharacter.CharacterHeadGearList[specialIndex][selectCharacter.CurrentSpecial];
						head_02_Renderer.vectorGraphics = ResourceLoader.GetResource(headgearSVGId);
					}
					else
					{
						//  Reset the head, since its pressumed there is no mask loaded yet
						head_02_Renderer.vectorGraphics = selectCharacter.GetCharacterFaceSVG();
					}
				}
				else
				{
					//  Update expression back to normal
					head_02_Renderer.vectorGraphics = selectCharacter.GetCharacterFaceSVG();
				}
			}
		}
	}
	
	/// <summary>
	/// Reports whether an area counts as a mat from the cafe theme alone, except in theme 11 where
	/// the slot decides. Themes 9, 10, 12, 13 and 22 count for every slot.
	/// </summary>
	public static bool _isOnMat( int areaIndex )
	{
		if( GameManager.Instance.GetCafe.CafeTheme >= 9 && GameManager.Instance.GetCafe.CafeTheme <= 10 )
		{
			return true;
		}
		
		if( GameManager.Instance.GetCafe.CafeTheme >= 12 && GameManager.Instance.GetCafe.CafeTheme <= 13 )
		{
			return true;
		}
		
		// In theme 11 only slots 0 to 4 are mats. The else-if below belongs to this theme test, so
		// theme 11 with slot 5 or more falls through to false.
		if( GameManager.Instance.GetCafe.CafeTheme == 11 )
		{
			if(areaIndex < 5)
				return true;
		}
		
		  //  Special Case, all are on mats
		else if( GameManager.Instance.GetCafe.CafeTheme == 22)
		{
			// Theme 22 counts every slot as a mat.
			return true;
		}
		
		// Any other theme returns false. For example, theme 11 with slot 7 returns false, and
		// theme 12 with slot 7 returns true.
		return false;
	}
}
