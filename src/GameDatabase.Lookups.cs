/*
 * Static lookup helpers for the game database. One builds a sorted, duplicate-free list of
 * character IDs from the sections chosen in GameParam. Others map a rarity to a base count, flag
 * certain theme indices as reversed and turn an index into an area label. The file also defines an
 * immutable costume record, and several instance properties return static data arrays, so every
 * instance sees the same arrays.
 */
using System;

public partial class GameDatabase {
    /// <summary>
    /// Merges the ID arrays of the included sections in a fixed order, skipping IDs already
    /// present, then sorts ascending. For example, Section3A {5,2} and Section3B {2,9} give
    /// [2,5,9]. When SectionsIncluded is null, the list comes back empty.
    /// </summary>
    public static System.Collections.Generic.List<int> EffectiveCharacterList() {
        System.Collections.Generic.List<int> idList = new System.Collections.Generic.List<int>();

        if(null != GameParam.SectionsIncluded) {
            if(GameParam.SectionsIncluded.Contains(GameParam.Sections.Section3A)) {
                for(int i = 0; i < Section3A.Length; ++i) {
                    // The linear Contains check keeps each ID once even when sections overlap, at
                    // a cost that grows with list size.
                    if(false == idList.Contains(Section3A[i])) {
                        idList.Add(Section3A[i]);
                    }
                }
            }
            if(GameParam.SectionsIncluded.Contains(GameParam.Sections.Section3B)) {
                for(int i = 0; i < Section3B.Length; ++i) {
                    if(false == idList.Contains(Section3B[i])) {
                        idList.Add(Section3B[i]);
                    }
                }
            }
            if(GameParam.SectionsIncluded.Contains(GameParam.Sections.Section3C)) {
                for(int i = 0; i < Section3C.Length; ++i) {
                    if(false == idList.Contains(Section3C[i])) {
                        idList.Add(Section3C[i]);
                    }
                }
            }
            if(GameParam.SectionsIncluded.Contains(GameParam.Sections.SchoolStaff)) {
                for(int i = 0; i < SchoolStaff.Length; ++i) {
                    if(false == idList.Contains(SchoolStaff[i])) {
                        idList.Add(SchoolStaff[i]);
                    }
                }
            }
        }
        idList.Sort();

        return idList;
    }
    public string[] CharacterData { get { return GameDatabase.m_characterData; } }

    public static int GetBaseCountForNewCG(Character.Rarity rarity)
    {
		// This is reached only for rarity values outside the three cases, which then fall back to
		// the rare count.
		int baseCount = NEWCGBASECOUNT_RARE;

		switch (rarity) {

		case Character.Rarity.Common:

			// Common returns a fixed 100 rather than a named constant.
			return 100;

		case Character.Rarity.Uncommon:

			return NEWCGBASECOUNT_UNCOMMON;

		case Character.Rarity.Rare:

			return NEWCGBASECOUNT_RARE;

		}

		return baseCount;
    }

    public string[] ItemData { get { return GameDatabase.m_itemData; } }

    /// <summary>
    /// Only the listed indices return true; any other value, including negative ones, returns
    /// false.
    /// </summary>
    public static bool IsThemeReversed(int themeIndex) {

        switch (themeIndex) {

        case 1:
        case 4:
        case 5:
        case 6:
        case 10:
        case 11:
        case 14:
        case 16:
        case 18:
        case 20:
        case 22:
        case 24:
        case 25:
        case 28:
            return true;

        default:
             return false;
        }
    }

    public static string GetAreaName(int i) {

        // Turns a zero-based index into a one-based label, so 0 gives "Spot 1".
        return "Spot " + (i + 1);
    }

	public struct CostumeInfo
	{
		private PrefabID prefabID;
		private SVGAssetID[] svgAssetIDs;
		private int cost;
		private bool isCurrencyGem;
		private CharacterCostume.Types type;
		private int charIndex;
		private CharacterCostume.OutfitType outfitType;

		/// <summary>
		/// outfitType is Default when omitted. The svgIDs array is stored by reference, so later
		/// changes to the caller's array appear through HeadGearAssetIDArray.
		/// </summary>
		public CostumeInfo(PrefabID prefID, SVGAssetID[] svgIDs, int cost, bool isCurrencyGem, CharacterCostume.Types type, int charIndex, CharacterCostume.OutfitType outfitType = CharacterCostume.OutfitType.Default)
		{
			this.prefabID = prefID;
			this.svgAssetIDs = svgIDs;
			this.cost = cost;
			this.isCurrencyGem = isCurrencyGem;
			this.type = type;
			this.charIndex = charIndex;
			this.outfitType = outfitType;
		}

		public PrefabID BodyPrefabID { get { return this.prefabID; } }
		public SVGAssetID[] HeadGearAssetIDArray { get { return this.svgAssetIDs; } }
		public int Cost { get { return this.cost; } }
		public bool IsCurrencyGem { get { return this.isCurrencyGem; } }
		public CharacterCostume.Types CostumeType { get { return this.type; } }
		public int CharacterIndex { get { return this.charIndex; } }
		public CharacterCostume.OutfitType OutfitType { get { return this.outfitType; } }
	}

    public string[] CoffeeData { get { return GameDatabase.m_coffeeData; } }

    public string[] ItemPreferenceData { get { return m_itemPreferenceData; } }
}
