/*
 * Describes one kind of coffee. Its name, cost, cup volume and currency are fixed by the
 * constructor, and it keeps an owned count in step with DataManager. LoadCount reads the saved
 * count, and AddCount and SubCount change it and save it at once. Per-index volumes go straight
 * through DataManager and are not cached here.
 */
using System;
using UnityEngine;

/// <summary>
/// Contains coffee brand information
/// </summary>
[Serializable]
public class Coffee
{
    public enum CurrencyType
    {
        COIN,
        GEM,
        NONE
    }

    private string      m_coffeeName    = "Brand X";
    /// <summary>
    /// The constructor passes an int cost, and it is stored as a float.
    /// </summary>
    private float       m_cost          = 0;
    private int         m_count         = 0;

    /// <summary>
    /// The max volume of the cup
    /// </summary>
    private int         m_fullVolume    = 1;

    private CurrencyType m_type = CurrencyType.NONE;
    private int         m_coffeeIndex   = -1;

    public Coffee( int coffeeIndex, string name, int fullVolume, int cost, CurrencyType type )
    {
        m_coffeeIndex = coffeeIndex;
        m_coffeeName = name;
        m_cost = cost;
        m_fullVolume = fullVolume;
        m_type = type;
    }

    #region Count
    
    /// <summary>
    /// The count stays 0 until this is called.
    /// </summary>
    public void LoadCount()
    {
        if (DataManager.Instance != null)
        {
            m_count = DataManager.Instance.GetCoffeeCount(m_coffeeIndex);
        }
    }

    private void _SaveCount()
    {
        if (DataManager.Instance != null)
        {
            DataManager.Instance.SetCoffeeCount(m_coffeeIndex, m_count);
        }
    }

    public void SubCount()
    {
        // The count never drops below zero, and a call at zero saves nothing.
        if (m_count <= 0) return;

        m_count--;

        _SaveCount();
    }

    public void AddCount(int count = 1)
    {
        // There is no lower bound here, so a negative argument lowers the count.
        m_count += count;

        _SaveCount();
    }

    #endregion

    #region Properties

    public string CoffeeName
    {
        get { return m_coffeeName; }
    }

    public int CoffeeIndex
    {
        get { return m_coffeeIndex; }
    }

    public float Cost
    {
        get { return m_cost; }
    }

    public int Count
    {
        get { return m_count; }
    }

    public int FullVolume
    {
        get { return m_fullVolume; }
    }

    public float GetVolume(int index)
    {
        // Uses the index argument, not this coffee's index, and needs DataManager.Instance.
        return DataManager.Instance.GetCoffeeVolume(index);
    }

    public void SetVolume(int index, float volume)
    {
        DataManager.Instance.SaveCoffeeVolume(index, volume);
    }

    public CurrencyType Currency
    {
        get { return m_type; }
    }

    public SVGImporter.SVGAsset GetSVG 
    {
        // The asset id is the base id plus the coffee index, so coffee indexes must line up with
        // the enum's order from that base.
        get { return ResourceLoader.GetResource(SVGAssetID.GAME_DISPLAY_247 + m_coffeeIndex); } // Game_Display_247
    }
    
    public Sprite GetSprite 
    {
        get { return ResourceLoader.GetResource(SpriteID.SPRITE_ITEM_207 + m_coffeeIndex); } // "Sprite_Item_207"
    }

    #endregion
}
