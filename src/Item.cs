/*
 * Describes one item: its name, size, cost, currency and whether it is tabled, all fixed at
 * construction, plus an unlocked flag. The main constructor unlocks an item whose saved count in
 * DataManager is above zero, without writing anything back. UnlockItem marks an item unlocked and
 * saves a count of 1.
 */
using System;
using UnityEngine;

[Serializable]
public class Item
{
    public enum CurrencyType
    {
        COIN,
        GEM,
        NONE
    }

    private string m_itemName   = "Item A";
    private int    m_itemSize   =  -1;
    private int    m_itemCost   =  -1;
    private int    m_itemIndex  =  -1;
    private bool   m_unlocked   = false;
	private CurrencyType m_type = CurrencyType.NONE;
	private bool m_isTabled     = false;

    public Item(int itemIndex, string name, int size, int cost, CurrencyType type, bool isTabled)
    {
        this.m_itemIndex = itemIndex;  
        this.m_itemName = name;    
        this.m_itemSize = size;
        this.m_itemCost = cost;
		this.m_type = type;
		this.m_isTabled = isTabled;
		if (DataManager.Instance != null && DataManager.Instance.GetItemCount(this.m_itemIndex) > 0) {
           // false is passed because a count is already saved.
           this.UnlockItem(false);
        }
    }

    /// <summary>
    /// Copies the fixed fields only, so the copy starts locked whatever the source's state.
    /// </summary>
    public Item(Item item)
    {
        this.m_itemIndex = item.ItemIndex;  
        this.m_itemName = item.ItemName;    
        this.m_itemSize = item.ItemSize;
        this.m_itemCost = item.ItemCost;
		this.m_type = item.Currency;
		this.m_isTabled = item.IsTabled;
    }

    public string ItemName {
        get { return m_itemName; }
    }

    public int ItemSize {
        get { return m_itemSize; }
    }

    public int ItemCost {
        get { return m_itemCost; }
    }

    public int ItemIndex {
        get { return m_itemIndex; }
    }

    public bool IsUnlocked {
        get { return m_unlocked; }
    }

	public CurrencyType Currency {
		get { return m_type; }
	}

    
    public bool IsNew {
        // True for every index above 156.
        get { return m_itemIndex > 156; }
    }

	public bool IsTabled {
		get { return m_isTabled; }
	}


    public SVGImporter.SVGAsset GetSVG {
        // Uses the same base id as Coffee.GetSVG, so item and coffee indexes are offsets from the
        // same base.
        get { return ResourceLoader.GetResource(SVGAssetID.GAME_DISPLAY_247 + m_itemIndex); } // Game_Display_247
    }
    
    public Sprite GetSprite {
        get { return ResourceLoader.GetResource(SpriteID.SPRITE_ITEM_38 + m_itemIndex); } // "Sprite_Item_38"
    }

    public void UnlockItem(bool saveToData = true)
    {
        m_unlocked = true;
        if (saveToData && DataManager.Instance != null)
        {
            // Unlocking always saves a count of 1, whatever count was stored before.
            DataManager.Instance.SetItemCount(m_itemIndex, 1);
        }
    }
}
