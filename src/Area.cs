/*
 * Holds the state of one area: its index, the item placed in it, its coin and gem totals and the
 * index of the character in it. The class is marked Serializable. The two index fields start at
 * -1.
 */
using System;
using UnityEngine;

/// <summary>
/// Contains area data that is stored and persisted.  
/// </summary>
[Serializable]
public class Area
{
    private Item m_itemInArea;

    private int  m_coinsInArea;
    private int  m_gemsInArea;

    private int  m_areaIndex            = -1;
    private int  m_characterIndexInArea   = -1;

    /// <summary>
    /// The name argument is accepted but never stored. The item defaults to null.
    /// </summary>
    public Area( int areaIndex, string name, Item item = null )
    {
        m_areaIndex = areaIndex;
        m_itemInArea = item;
    }

    /// <summary>
    /// Leaves every field at its default, so both indexes stay -1 and the item is null.
    /// </summary>
    public Area() : base() { }

    #region properties

    public int AreaIndex {
        get { return m_areaIndex; }
    }

    public int CharacterIndexInArea {
        get { return m_characterIndexInArea; }
        set { m_characterIndexInArea = value; }
    }

    public Item ItemInArea {
        get { return m_itemInArea; }
        set { m_itemInArea = value; }
    }

    public int CoinsInArea {
        get { return m_coinsInArea; }
        set { m_coinsInArea = value; }
    }

    public int GemsInArea {
        get { return m_gemsInArea; }
        set { m_gemsInArea = value; }
    }
    
    #endregion
    
}
