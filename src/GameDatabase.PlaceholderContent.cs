using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Placeholder content for the game tables. The game's real content is not part of this project:
/// names are placeholders, numbers are the constants the code names or the plainest value that
/// keeps each rule working. Rows are '|'-separated with 1-based columns, as CharacterManager and
/// Cafe parse them.
/// </summary>
public partial class GameDatabase
{
	/// <summary>
	/// Costume rows: WhiteDayData reads ids up to 1270.
	/// </summary>
	private const int COSTUME_COUNT = 1271;

	/// <summary>
	/// Gems charged for a theme past the listed prices, as ThemeScene charges when it has none.
	/// </summary>
	private const int PLACEHOLDER_THEME_PRICE = 80;

	private const int PLACEHOLDER_ITEM_PRICE = 100;
	private const int PLACEHOLDER_COFFEE_PRICE = 100;

	/// <summary>
	/// Cafe takes 50 from a coffee slot per step, so a full slot lasts 10 steps.
	/// </summary>
	private const int PLACEHOLDER_COFFEE_VOLUME = 500;

	/// <summary>
	/// Each character's default outfit, in character order.
	/// </summary>
	private static readonly PrefabID[] s_defaultBodies = new PrefabID[] {
		PrefabID.Nerd_Senpai,
		PrefabID.Young_Senpai,
		PrefabID.Lazy_Senpai,
		PrefabID.Art_Club_Senpai,
		PrefabID.Matsuri_Senpai,
		PrefabID.Science_Lab_Senpai,
		PrefabID.Gamer_Senpai,
		PrefabID.Gourmet_Club_Senpai,
		PrefabID.Delinquent_Senpai,
		PrefabID.Basketball_Captain_Senpai,
		PrefabID.Drama_Club_Senpai,
		PrefabID.Goat_Senpai,
		PrefabID.Calligraphy_Club_Senpai,
		PrefabID.Butler_Senpai,
		PrefabID.Student_Council_President_Senpai,
		PrefabID.Crammer_Senpai,
		PrefabID.Idol_Senpai,
		PrefabID.Rocker_Senpai,
		PrefabID.Sensei_Senpai,
		PrefabID.Childhood_Friend_Senpai,
		PrefabID.Infirmary_Sensei,
		PrefabID.Playboy_Senpai,
		PrefabID.Cupid_Senpai,
		PrefabID.Tea_Senpai,
		PrefabID.Archery_Senpai,
		PrefabID.Ninja_Senpai,
		PrefabID.PartTime_Senpai,
		PrefabID.Swimmer_Senpai,
		PrefabID.Villain_Senpai_Default,
		PrefabID.Director_Senpai_Default,
		PrefabID.Vampire_Senpai_Default,
		PrefabID.Ghost_Senpai_Default,
		PrefabID.Character_Breakdance_Default,
		PrefabID.Character_Robo_Default
	};

	/// <summary>
	/// Each character's default face, in character order.
	/// </summary>
	private static readonly SVGAssetID[] s_defaultFaces = new SVGAssetID[] {
		SVGAssetID.Nerd_Senpai_FACE,
		SVGAssetID.Young_Senpai_FACE,
		SVGAssetID.Lazy_Senpai_FACE,
		SVGAssetID.Art_Club_Senpai_FACE,
		SVGAssetID.Matsuri_Senpai_FACE,
		SVGAssetID.Science_Lab_Senpai_FACE,
		SVGAssetID.Gamer_Senpai_FACE,
		SVGAssetID.Gourmet_Club_Senpai_FACE,
		SVGAssetID.Delinquent_Senpai_FACE,
		SVGAssetID.Basketball_Captain_Senpai_FACE,
		SVGAssetID.Drama_Club_Senpai_FACE,
		SVGAssetID.Goat_Senpai_FACE,
		SVGAssetID.Calligraphy_Club_Senpai_FACE,
		SVGAssetID.Butler_Senpai_FACE,
		SVGAssetID.Student_Council_President_Senpai_FACE,
		SVGAssetID.Crammer_Senpai_FACE,
		SVGAssetID.Idol_Senpai_FACE,
		SVGAssetID.Rocker_Senpai_FACE,
		SVGAssetID.Sensei_Senpai_FACE,
		SVGAssetID.Childhood_Friend_Senpai_FACE,
		SVGAssetID.Infirmary_Sensei_FACE,
		SVGAssetID.Playboy_Senpai_FACE,
		SVGAssetID.Cupid_Senpai_FACE,
		SVGAssetID.Tea_Senpai_FACE,
		SVGAssetID.Archery_Senpai_FACE,
		SVGAssetID.Ninja_Senpai_FACE,
		SVGAssetID.PartTime_Senpai_FACE,
		SVGAssetID.SwimClub_Senpai_FACE,
		SVGAssetID.Villain_Senpai_FACE,
		SVGAssetID.Director_Senpai_FACE,
		SVGAssetID.Vampire_Senpai_FACE,
		SVGAssetID.Ghost_Senpai_FACE,
		SVGAssetID.Breakdance_Default,
		SVGAssetID.Robo_Default
	};

	static GameDatabase()
	{
		int charCount = DataManager.MAN_NUMBER;

		// Columns: 1 id, 2 romanised name, 3 (unread), 4 height, 5 coffee preference digit,
		// 6 favourite item, 7 max visit count, 8 stay minutes, 9 collectible count,
		// 10 power level, 11 rarity (1 = Common), 12 birthday ("January 01").
		m_characterData = new string[charCount];
		for (int c = 0; c < charCount; ++c)
		{
			string birthday = CultureInfo.InvariantCulture.DateTimeFormat.GetMonthName(c % 12 + 1) + " " + (c / 12 + 1).ToString("00");
			m_characterData[c] = c + "|Character " + c + "||160 cm|" + (c % GameConst.kItemTypeNum) + "|" + c + "|20|30|1|100|" + (int)Character.Rarity.Common + "|" + birthday;
		}

		// Columns as Cafe reads them: 1 name, 2 cost, 3 size, 4 currency, 5 table flag. Items 27 and
		// 43 (near the top of the shop's gem list) are priced in gems.
		m_itemData = new string[GameConst.kItemMaxNum];
		for (int i = 0; i < m_itemData.Length; ++i)
		{
			m_itemData[i] = "Item " + i + "|" + PLACEHOLDER_ITEM_PRICE + "|1|" + (i == 27 || i == 43 ? "gem" : "coin") + "|0";
		}

		// Columns as Cafe reads them: 1 name, 2 cost, 3 fill time (the full volume), 4 currency.
		// The last two coffees are priced in gems.
		m_coffeeData = new string[GameConst.kItemTypeNum];
		for (int i = 0; i < m_coffeeData.Length; ++i)
		{
			m_coffeeData[i] = "Coffee " + i + "|" + PLACEHOLDER_COFFEE_PRICE + "|" + PLACEHOLDER_COFFEE_VOLUME + "|" + (i >= 5 ? "gem" : "coin");
		}

		// Column j+1 is "1" when the character likes item j: each likes its favourite item.
		m_itemPreferenceData = new string[charCount];
		for (int c = 0; c < charCount; ++c)
		{
			string[] likes = new string[GameConst.kItemMaxNum];
			for (int j = 0; j < likes.Length; ++j)
			{
				likes[j] = (j == c) ? "1" : "0";
			}
			m_itemPreferenceData[c] = string.Join("|", likes);
		}

		CostumeMasterList = new CostumeInfo[COSTUME_COUNT];
		for (int i = 0; i < COSTUME_COUNT; ++i)
		{
			CostumeMasterList[i] = _PlaceholderCostume(i);
		}

		for (int c = 0; c < CHAR_BIRTHDAY_CG.Length; ++c)
		{
			CHAR_BIRTHDAY_CG[c] = new Dictionary<int, SpriteID>();
			CHAR_NEW_VISIT_CG[c] = new Dictionary<int, SpriteID>();
			CHAR_ANIM[c] = new Dictionary<int, string>();
		}
		// Each character's birthday picture: the birthday pictures stand in the order of the
		// gallery's birthday list.
		for (int i = 0; i < CGScene.m_realIndexArray3.Length; ++i)
		{
			CHAR_BIRTHDAY_CG[CGScene.m_realIndexArray3[i]].Add(0, SpriteID.Sensei_Senpai_CG_Birthday + i);
		}

		// The theme screens show every theme; the listed prices stay first.
		int[] themePrices = new int[GameConst.kThemeMaxNum];
		for (int i = 0; i < themePrices.Length; ++i)
		{
			themePrices[i] = (i < CAFE_THEME_PRICES.Length) ? CAFE_THEME_PRICES[i] : PLACEHOLDER_THEME_PRICE;
		}
		CAFE_THEME_PRICES = themePrices;
	}

	/// <summary>
	/// Builds costume row index. The character and type follow the index ranges that the code
	/// reads: CharacterCostume (Tanabata pairs, barista, Halloween, onsen, winter confession),
	/// HalloweenData, ChristmasData, WinterChristmasData, PajamaPillowData, ValentinesData and
	/// WhiteDayData. The event blocks that add the character index swap 26 and 27, as their
	/// readers do.
	/// </summary>
	private static CostumeInfo _PlaceholderCostume(int index)
	{
		int charIndex;
		CharacterCostume.Types type;

		if (index < 272)
		{
			// Four outfits, then four headgears, per character.
			charIndex = index / 8;
			type = (index % 8 < 4) ? CharacterCostume.Types.BODY : CharacterCostume.Types.HEAD;
		}
		else if (index < 328)
		{
			// Tanabata pairs for characters 0-27: the outfit, then its unlockable twin.
			charIndex = (index - 272) / 2;
			type = CharacterCostume.Types.BODY;
		}
		else if (index >= 483 && index < 498)
		{
			// Barista outfits, characters 0-14.
			charIndex = index - 483;
			type = CharacterCostume.Types.BODY;
		}
		else if (index >= 588 && index < 603)
		{
			// Barista outfits, characters 15-29.
			charIndex = index - 588 + 15;
			type = CharacterCostume.Types.BODY;
		}
		else if (index >= 605 && index < 733)
		{
			// Halloween: trick outfits, treat outfits, trick headgear, treat headgear.
			charIndex = _EventCharacter((index - 605) % 32);
			type = ((index - 605) / 32 < 2) ? CharacterCostume.Types.BODY : CharacterCostume.Types.HEAD;
		}
		else if (index >= 765 && index < 829)
		{
			// Onsen: outfits, then headgear.
			charIndex = (index - 765) % 32;
			type = (index < 797) ? CharacterCostume.Types.BODY : CharacterCostume.Types.HEAD;
		}
		else if (index >= 829 && index < 863)
		{
			// Santa hats.
			charIndex = _EventCharacter(index - 829);
			type = CharacterCostume.Types.HEAD;
		}
		else if (index >= 863 && index < 895)
		{
			// Winter confession outfits.
			charIndex = index - 863;
			type = CharacterCostume.Types.BODY;
		}
		else if (index >= 927 && index < 961)
		{
			// Sweaters.
			charIndex = _EventCharacter(index - 927);
			type = CharacterCostume.Types.BODY;
		}
		else if (index >= 1169 && index < 1203)
		{
			// Eye masks (PajamaPillowData adds the character index with no swap).
			charIndex = index - 1169;
			type = CharacterCostume.Types.HEAD;
		}
		else if (index >= 1203 && index < 1237)
		{
			// Valentines headgear.
			charIndex = _EventCharacter(index - 1203);
			type = CharacterCostume.Types.HEAD;
		}
		else if (index >= 1237)
		{
			// White Day outfits.
			charIndex = _EventCharacter(index - 1237);
			type = CharacterCostume.Types.BODY;
		}
		else
		{
			// Other outfits and headgear: runs of one per character, outfits and headgear in turn.
			charIndex = index % DataManager.MAN_NUMBER;
			type = ((index / DataManager.MAN_NUMBER) % 2 == 0) ? CharacterCostume.Types.BODY : CharacterCostume.Types.HEAD;
		}

		// The first outfit and headgear of each character are its defaults.
		bool isDefault = index < 272 && index % 4 == 0;
		// The third outfit and headgear of each character are its special ones, sold for gems.
		bool isSpecial = index < 272 && index % 4 == 2;

		if (type == CharacterCostume.Types.BODY)
		{
			return new CostumeInfo(s_defaultBodies[charIndex], null, isDefault ? FREE : isSpecial ? SPECIAL_COSTUME_PRICE : DEFAULT_COSTUME_PRICE, isSpecial, type, charIndex);
		}

		// Characters 8, 11 and 15 have a second face variant (the SPECIAL closet).
		SVGAssetID[] faces;
		switch (charIndex)
		{
			case 8:
				faces = new SVGAssetID[] { s_defaultFaces[charIndex], SVGAssetID.Delinquent_Senpai_SPECIALFACE };
				break;
			case 11:
				faces = new SVGAssetID[] { s_defaultFaces[charIndex], SVGAssetID.Goat_Senpai_SPECIALFACE };
				break;
			case 15:
				faces = new SVGAssetID[] { s_defaultFaces[charIndex], SVGAssetID.Crammer_Senpai_SPECIALFACE };
				break;
			default:
				faces = new SVGAssetID[] { s_defaultFaces[charIndex] };
				break;
		}
		return new CostumeInfo(PrefabID.Size, faces, isDefault ? FREE : isSpecial ? SPECIAL_HEADGEAR_PRICE : DEFAULT_HEADGEAR_PRICE, isSpecial, type, charIndex);
	}

	/// <summary>
	/// Character of the row at offset k of an event block: the readers place 26 at k = 27 and
	/// 27 at k = 26.
	/// </summary>
	private static int _EventCharacter(int k)
	{
		if (k == 26)
		{
			return 27;
		}
		if (k == 27)
		{
			return 26;
		}
		return k;
	}
}
