/*
 * Maps game identifiers (enum values, item and costume indices, character indices and English
 * birthday strings) to display text by indexing static string tables of the SpanishTranslator
 * class. The methods keep no state of their own beyond those shared tables, so once the tables
 * hold data they can be called in any order. WordType values double as positions in the general
 * word table. Each character occupies a fixed block of seven consecutive entries in the
 * character-info table, which both the name and info methods read. Most lookups do no range check,
 * so an out-of-range index fails at the table access.
 */
using UnityEngine;

public partial class SpanishTranslator
{
	/// <summary>
	/// Casting the enum to int makes the member's declaration order its index in the general word
	/// table. Tab characters are stripped from the result, so table entries may contain tabs that
	/// never reach the screen.
	/// </summary>
	public static string Translate(WordType word)
	{
		return s_englishStrings[(int)word].Replace("\t", string.Empty);
	}

	/// <summary>
	/// Returns the coffee table entry at itemIndex as stored, with no range check and no tab
	/// stripping.
	/// </summary>
	public static string TranslateCoffeeName(int itemIndex)
	{
		return s_englishCoffeeItemStrings[itemIndex];
	}

	/// <summary>
	/// Returns the item table entry at itemIndex as stored, with no range check and no tab
	/// stripping.
	/// </summary>
	public static string TranslateItemName(int itemIndex)
	{
		return s_englishItemStrings[itemIndex];
	}

	/// <summary>
	/// Looks up through two tables: the database index first selects a position from the conversion
	/// table, and that position selects the name text. For example, if conversion entry 4 holds 1,
	/// the result is name text 1.
	/// </summary>
	public static string TranslateCostumeName(int databaseIndex)
	{
		return s_costumeNameTexts[s_costumeNameIndexConversion[databaseIndex]];
	}

	/// <summary>
	/// Tests January through December in that order and replaces only the first month found, using
	/// word-table entries 78 to 89, which are the positions of WordType.MONTH1 to MONTH12. Matching
	/// is case-sensitive. A string with no month name returns an empty string rather than the
	/// input, so "3 March" becomes "3 " followed by entry 80, while "3/3" becomes empty. Unlike
	/// Translate, the inserted text keeps any tabs. A null bday throws at the first Contains call.
	/// </summary>
	public static string TranslateBday(string bday)
	{
		if (bday.Contains("January"))
		{
			return bday.Replace("January", s_englishStrings[78]);
		}
		if (bday.Contains("February"))
		{
			return bday.Replace("February", s_englishStrings[79]);
		}
		if (bday.Contains("March"))
		{
			return bday.Replace("March", s_englishStrings[80]);
		}
		if (bday.Contains("April"))
		{
			return bday.Replace("April", s_englishStrings[81]);
		}
		if (bday.Contains("May"))
		{
			return bday.Replace("May", s_englishStrings[82]);
		}
		if (bday.Contains("June"))
		{
			return bday.Replace("June", s_englishStrings[83]);
		}
		if (bday.Contains("July"))
		{
			return bday.Replace("July", s_englishStrings[84]);
		}
		if (bday.Contains("August"))
		{
			return bday.Replace("August", s_englishStrings[85]);
		}
		if (bday.Contains("September"))
		{
			return bday.Replace("September", s_englishStrings[86]);
		}
		if (bday.Contains("October"))
		{
			return bday.Replace("October", s_englishStrings[87]);
		}
		if (bday.Contains("November"))
		{
			return bday.Replace("November", s_englishStrings[88]);
		}
		if (bday.Contains("December"))
		{
			return bday.Replace("December", s_englishStrings[89]);
		}
		return string.Empty;
	}

	/// <summary>
	/// Returns fixed Spanish labels for the alternate costume of characters 8, 11 and 15. A ccIndex
	/// of 0 gives the first label, and any other value, including a negative one, gives the second.
	/// Every other character index returns an empty string.
	/// </summary>
	public static string TranslateSpecialCostumeName(int charIndex, int ccIndex)
	{
		switch (charIndex)
		{
		case 8:
			switch (ccIndex)
			{
			case 0:
				return "Copete";
			default:
				return "Corte de Pelo";
			}
		case 11:
			switch (ccIndex)
			{
			case 0:
				return "Máscara de Cabra";
			default:
				return "Sin Máscara";
			}
		case 15:
			switch (ccIndex)
			{
			case 0:
				return "Modo Estudioso";
			default:
				return "Modo Normal";
			}
		}
		return string.Empty;
	}

	/// <summary>
	/// Each character owns seven slots in the character-info table, and slots 2 to 5 hold its
	/// names. nameIndex is clamped to 0..3 so it selects one of those four slots. For example,
	/// charIndex 3 with nameIndex 9 gives nameStart 23, the clamp gives 3, and entry 26 is read.
	/// When the block start lies past the table end, the literal "name" is returned.
	/// </summary>
	public static string TranslateCharacterName(int charIndex, int nameIndex)
	{
		int nameStart = charIndex * 7 + 2;
		nameIndex = Mathf.Clamp(nameIndex, 0, 3);
		if (nameStart < s_charInfoTexts.Length)
		{
			return s_charInfoTexts[nameStart + nameIndex];
		}
		return "name";
	}

	/// <summary>
	/// Reads one slot of the character's seven-slot block. TITLE has no case, so it uses offset 0;
	/// DESCRIPTION uses offset 1 and NOTE uses offset 6. Offsets 2 to 5 belong to the names read by
	/// TranslateCharacterName. For charIndex 2 with NOTE, the index is 14 + 6 = 20. A character
	/// whose block starts beyond the table yields an empty string.
	/// </summary>
	public static string TranslateCharacterInfo(CharInfoType charInfo, int charIndex)
	{
		int entryIndex = charIndex * 7;
		if (entryIndex < s_charInfoTexts.Length)
		{
			switch (charInfo)
			{
			case CharInfoType.NOTE:
				entryIndex += 6;
				break;
			case CharInfoType.DESCRIPTION:
				entryIndex++;
				break;
			}
			return s_charInfoTexts[entryIndex];
		}
		return string.Empty;
	}

	/// <summary>
	/// Chooses which info slot TranslateCharacterInfo reads. The switch matches members by name, so
	/// their numeric values do not affect the lookup.
	/// </summary>
	public enum CharInfoType
	{
		TITLE,
		DESCRIPTION,
		NOTE
	}

	/// <summary>
	/// Each member's position is the index Translate reads, so the declaration order must match the
	/// word table. Inserting or removing a member shifts every later member onto a different entry.
	/// </summary>
	public enum WordType
	{
		ALL,
		LOADING,
		UPDATING,
		OK,
		CANCEL,
		NEXT,
		BACK,
		DONE,
		SUCCESS,
		FAILED,
		ERROR,
		POST,
		BUY,
		COINS,
		GEMS,
		SENPAI,
		SPECIAL,
		CG,
		NOTES,
		NAME,
		CAFE,
		CHARACTER,
		RECEIVE,
		DELETE,
		DEFAULT,
		WELCOME,
		ETC1,
		ETC2,
		ETC3,
		ETC4,
		ETC5,
		ETC6,
		ETC7,
		ETC8,
		ETC9,
		ETC10,
		NAME1,
		NAME2,
		NAME3,
		DAILY1,
		DAILY2,
		DAILY3,
		DAILY4,
		DAILY5,
		DAILY6,
		DAILY7,
		DAILY8,
		MENU1,
		MENU2,
		MENU3,
		MENU4,
		MENU5,
		MENU6,
		MENU7,
		MENU8,
		MENU9,
		EQUIP1,
		EQUIP2,
		EQUIP3,
		EQUIP4,
		EQUIP5,
		EQUIP6,
		SENPAILIST1,
		SENPAILIST2,
		SENPAILIST3,
		SENPAILIST4,
		SENPAILIST5,
		SENPAILIST6,
		SENPAILIST7,
		SENPAILIST8,
		SENPAILIST9,
		SENPAILIST10,
		SENPAILIST11,
		SENPAILIST12,
		SENPAILIST13,
		SENPAILIST14,
		SENPAILIST15,
		SENPAILIST16,
		/// <summary>
		/// MONTH1 sits at position 78 and MONTH12 at 89, the literal indices TranslateBday uses.
		/// Any member added or removed above this line would make birthdays pick the wrong words.
		/// </summary>
		MONTH1,
		MONTH2,
		MONTH3,
		MONTH4,
		MONTH5,
		MONTH6,
		MONTH7,
		MONTH8,
		MONTH9,
		MONTH10,
		MONTH11,
		MONTH12,
		SHOP1,
		SHOPLABEL1,
		SHOP2,
		SHOP3,
		SHOP4,
		SHOP5,
		SHOP6,
		SHOP7,
		SHOP8,
		SHOP9,
		THEME1,
		THEME2,
		THEME3,
		THEME4,
		COLLECTION1,
		OPTIONS1,
		OPTIONS2,
		OPTIONS3,
		OPTIONS4,
		OPTIONS5,
		OPTIONS6,
		OPTIONS7,
		OPTIONS8,
		OPTIONS9,
		OPTIONS10,
		OPTIONS11,
		OPTIONS12,
		OPTIONS13,
		OPTIONS14,
		OPTIONS15,
		OPTIONS16,
		PHOTO1,
		PHOTO2,
		PHOTO3,
		PLAYSTORE1,
		PLAYSTORE2,
		PLAYSTORE3,
		PLAYSTORE4,
		PLAYSTORE5,
		PLAYSTORE6,
		PLAYSTORE7,
		PLAYSTORE8,
		PLAYSTORE9,
		PLAYSTORE10,
		PLAYSTORE11,
		PLAYSTORE12,
		PLAYSTORE13,
		PLAYSTORE14,
		ITUNES1,
		COLLECTION2,
		INTERACTION1,
		INTERACTION2,
		INTERACTION3,
		INTERACTION4,
		INTERACTION5,
		INTERACTION6,
		INTERACTION7,
		INTERACTION8,
		INTERACTION9,
		INTERACTION10,
		INTERACTION11,
		INTERACTION12,
		INTERACTION13,
		INTERACTION14,
		INTERACTION15,
		INTERACTION16,
		INTERACTION17,
		INTERACTION18,
		INTERACTION19,
		BIRTHDAY1,
		BIRTHDAY2,
		BIRTHDAY3,
		BIRTHDAY4,
		REFERRAL1,
		REFERRAL2,
		REFERRAL3,
		REFERRAL4,
		REFERRAL5,
		REFERRAL6,
		REFERRAL7,
		REFERRAL8,
		REFERRAL9,
		REFERRAL10,
		REFERRAL11,
		REFERRAL12,
		REFERRAL13,
		REFERRAL14,
		REFERRAL15,
		REFERRAL16,
		REFERRAL17,
		REFERRAL18,
		REFERRAL19,
		REFERRAL20,
		REFERRAL21,
		OPTIONS17,
		OPTIONS18,
		SHOP10,
		TANABATA1,
		TANABATA2,
		TANABATA3,
		TANABATA4,
		TANABATA5,
		TANABATA6,
		TANABATA7,
		TANABATA8,
		TANABATA9,
		TANABATA10,
		TANABATA11,
		TANABATA12,
		TANABATA13,
		MENU10,
		TUTORIAL1,
		TUTLABEL1,
		TUTORIAL2,
		TUTLABEL2,
		TUTORIAL3,
		TUTORIAL4,
		TUTORIAL5,
		TUTORIAL6,
		TUTLABEL3,
		TUTORIAL7,
		TUTLABEL4,
		TUTORIAL8,
		CLOSETUTORIAL1,
		CLOSETLABEL1,
		CLOSETUTORIAL2,
		FAQ1,
		FAQ2,
		FAQ3,
		FAQ4,
		FAQ5,
		FAQ6,
		FAQ7,
		FAQ2_1,
		FAQ2_2,
		FAQ2_3,
		FAQ2_4,
		FAQ2_5,
		FAQ2_6,
		FAQ2_7,
		FAQ2_8,
		FAQ2_9,
		FAQ2_10,
		FAQ2_11,
		FAQ2_12,
		FAQ2_13,
		FAQ2_14,
		FAQ2_15,
		FAQ2_16,
		FAQ2_17,
		FAQ2_18,
		FAQ2_19,
		FAQ2_20,
		FAQ2_21,
		FAQ3_1,
		FAQ3_2,
		FAQ3_3,
		FAQ4_1,
		FAQ4_2,
		FAQ5_1,
		FAQ5_2,
		FAQ6_1,
		FAQ6_2,
		FAQ6_3,
		FAQ6_4,
		FAQ6_5,
		FAQ6_6,
		FAQ6_7,
		FAQ6_8,
		FAQ6_9,
		FAQ7_1,
		FAQ7_2,
		FAQ7_3,
		FAQ7_4,
		FAQ7_5,
		FAQ7_6,
		FAQ7_7,
		FAQ7_8,
		FAQ7_9,
		FAQ7_10,
		TUTORIAL9,
		TUTORIAL10,
		TUTORIAL11,
		TUTORIAL12,
		TUTORIAL13,
		TUTORIAL14,
		TUTORIAL15,
		TUTORIAL16,
		TUTORIAL17,
		TUTORIAL18,
		TUTORIAL19,
		TUTORIAL20,
		TUTORIAL21,
		TUTORIAL22,
		FAQ8,
		FAQ8_1,
		FAQ8_2,
		FAQ8_3,
		FAQ8_4,
		FAQ8_5,
		MENU11,
		MENU12,
		MENU13,
		MENU14,
		OPTIONS19,
		OPTIONS20,
		OPTIONS21,
		OPTIONS22,
		COLLECTION3,
		SCHOOLFEST1,
		SCHOOLFEST2,
		SCHOOLFEST3,
		SCHOOLFEST4,
		SCHOOLFEST5,
		SCHOOLFEST6,
		SCHOOLFEST7,
		SCHOOLFEST8,
		SCHOOLFEST9,
		SCHOOLFEST10,
		SCHOOLFEST11,
		SCHOOLFEST12,
		SCHOOLFEST13,
		SCHOOLFEST14,
		SCHOOLFEST15,
		SCHOOLFEST16,
		SCHOOLFEST17,
		SCHOOLFEST18,
		SCHOOLFEST19,
		SCHOOLFEST20,
		SCHOOLFEST21,
		SCHOOLFEST22,
		SCHOOLFEST23,
		TUTORIAL,
		GEM_REWARDS,
		UNEQUIP,
		COFFEE,
		STORY_1,
		/// <summary>
		/// Only a member's position selects its text. The lookup ignores member names, so these
		/// numbered names need not line up with any table numbering.
		/// </summary>
		EXTRA6,
		EXTRA7,
		EXTRA8,
		EXTRA9,
		EXTRA10,
		EXTRA11,
		EXTRA12,
		EXTRA13,
		EXTRA14,
		EXTRA15,
		EXTRA16,
		EXTRA17,
		EXTRA18,
		EXTRA19,
		EXTRA20,
		EXTRA21,
		EXTRA22,
		EXTRA23,
		EXTRA24,
		EXTRA25,
		EXTRA26,
		EXTRA27,
		EXTRA28,
		EXTRA29,
		EXTRA30,
		EXTRA31,
		EXTRA32,
		EXTRA33,
		EXTRA34,
		EXTRA35,
		EXTRA36,
		EXTRA37,
		EXTRA38,
		EXTRA39,
		EXTRA40,
		EXTRA41,
		EXTRA42,
		EXTRA43,
		EXTRA44,
		EXTRA45,
		EXTRA46,
		EXTRA47,
		EXTRA48,
		EXTRA49,
		EXTRA50,
		EXTRA51,
		EXTRA52,
		EXTRA53,
		EXTRA54,
		EXTRA55,
		EXTRA56,
		EXTRA57,
		EXTRA58,
		EXTRA59,
		EXTRA60,
		EXTRA61,
		EXTRA62,
		EXTRA63,
		EXTRA64,
		EXTRA65,
		EXTRA66,
		EXTRA67,
		EXTRA68,
		EXTRA69,
		EXTRA70,
		EXTRA71,
		EXTRA72,
		EXTRA73,
		EXTRA74,
		EXTRA75,
		EXTRA76,
		EXTRA77,
		EXTRA78,
		EXTRA79,
		EXTRA80,
		EXTRA81,
		EXTRA82,
		EXTRA83,
		EXTRA84,
		EXTRA85,
		EXTRA86,
		EXTRA87,
		EXTRA88,
		EXTRA89,
		EXTRA90,
		EXTRA91,
		EXTRA92,
		EXTRA93,
		EXTRA94,
		EXTRA95,
		EXTRA96,
		EXTRA97,
		EXTRA98,
		EXTRA99,
		EXTRA100,
		EXTRA101,
		EXTRA102,
		EXTRA103,
		EXTRA104,
		EXTRA105,
		EXTRA106,
		EXTRA107,
		EXTRA108,
		EXTRA109,
		EXTRA110,
		EXTRA111,
		EXTRA112,
		EXTRA113,
		EXTRA114,
		EXTRA115,
		EXTRA116,
		EXTRA117,
		EXTRA118,
		EXTRA119,
		EXTRA120,
		EXTRA121,
		EXTRA122,
		EXTRA123,
		EXTRA124,
		EXTRA125,
		EXTRA126,
		EXTRA127,
		EXTRA128,
		EXTRA129,
		EXTRA130,
		EXTRA131,
		EXTRA132,
		EXTRA133,
		EXTRA134,
		EXTRA135,
		EXTRA136,
		EXTRA137,
		EXTRA138,
		EXTRA139,
		EXTRA140,
		EXTRA141,
		EXTRA142,
		EXTRA143,
		EXTRA144,
		EXTRA145,
		EXTRA146,
		EXTRA147,
		EXTRA148,
		EXTRA149,
		EXTRA150,
		EXTRA151,
		EXTRA152,
		EXTRA153,
		EXTRA154,
		EXTRA155,
		EXTRA156,
		EXTRA157,
		EXTRA158,
		EXTRA159,
		EXTRA160,
		EXTRA161,
		EXTRA162,
		EXTRA163,
		EXTRA164,
		EXTRA165,
		EXTRA166,
		EXTRA167,
		EXTRA168,
		EXTRA169,
		EXTRA170,
		EXTRA171,
		EXTRA172,
		EXTRA173,
		EXTRA174,
		EXTRA175,
		EXTRA176,
		EXTRA177,
		EXTRA178,
		EXTRA179,
		EXTRA180,
		EXTRA181,
		EXTRA182,
		EXTRA183,
		EXTRA184,
		EXTRA185,
		EXTRA186,
		EXTRA187,
		EXTRA188,
		EXTRA189,
		EXTRA190,
		EXTRA191,
		EXTRA192,
		EXTRA193,
		EXTRA194,
		EXTRA195,
		EXTRA196,
		EXTRA197,
		EXTRA198,
		EXTRA199,
		EXTRA200,
		EXTRA201,
		EXTRA202,
		EXTRA203,
		EXTRA204,
		EXTRA205,
		EXTRA206,
		EXTRA207,
		EXTRA208,
		EXTRA209,
		EXTRA210,
		EXTRA211,
		EXTRA212,
		EXTRA213,
		EXTRA214,
		EXTRA215,
		EXTRA216,
		EXTRA217,
		EXTRA218,
		EXTRA219,
		EXTRA220,
		EXTRA221,
		EXTRA222,
		EXTRA223,
		EXTRA224,
		EXTRA225,
		EXTRA226,
		EXTRA227,
		EXTRA228,
		EXTRA229,
		EXTRA230,
		EXTRA231,
		EXTRA232,
		EXTRA233,
		EXTRA234,
		EXTRA235,
		EXTRA236,
		EXTRA237,
		EXTRA238,
		EXTRA239,
		EXTRA240,
		EXTRA241,
		EXTRA242,
		EXTRA243,
		EXTRA244,
		EXTRA245,
		EXTRA246,
		EXTRA247,
		EXTRA248,
		EXTRA249,
		EXTRA250,
		EXTRA251,
		EXTRA252,
		EXTRA253,
		EXTRA254,
		EXTRA255,
		EXTRA256,
		EXTRA257,
		EXTRA258,
		EXTRA259,
		EXTRA260,
		EXTRA261,
		EXTRA262,
		EXTRA263,
		EXTRA264,
		EXTRA265,
		EXTRA266,
		EXTRA267,
		EXTRA268,
		EXTRA269,
		EXTRA270,
		EXTRA271,
		EXTRA272,
		EXTRA273,
		EXTRA274,
		EXTRA275,
		EXTRA276,
		EXTRA277,
		EXTRA278,
		EXTRA279,
		EXTRA280,
		EXTRA281,
		EXTRA282,
		EXTRA283,
		EXTRA284,
		EXTRA285,
		EXTRA286,
		EXTRA287,
		EXTRA288,
		EXTRA289,
		EXTRA290,
		EXTRA291,
		EXTRA292,
		EXTRA293,
		EXTRA294,
		EXTRA295,
		EXTRA296,
		EXTRA297,
		EXTRA298,
		EXTRA299,
		EXTRA300,
		EXTRA301,
		EXTRA302,
		EXTRA303,
		EXTRA304,
		EXTRA305,
		EXTRA306,
		EXTRA307,
		EXTRA308,
		EXTRA309,
		EXTRA310,
		EXTRA311,
		EXTRA312,
		EXTRA313,
		EXTRA314,
		EXTRA315,
		EXTRA316,
		EXTRA317,
		EXTRA318,
		EXTRA319,
		EXTRA320,
		EXTRA321,
		EXTRA322,
		EXTRA323,
		EXTRA324,
		EXTRA325,
		EXTRA326,
		EXTRA327,
		EXTRA328,
		EXTRA329,
		EXTRA330,
		EXTRA331,
		EXTRA332,
		EXTRA333,
		EXTRA334,
		EXTRA335,
		EXTRA336,
		EXTRA337,
		EXTRA338,
		EXTRA339,
		EXTRA340,
		EXTRA341,
		EXTRA342,
		EXTRA343,
		EXTRA344,
		EXTRA345,
		EXTRA346,
		EXTRA347,
		EXTRA348,
		EXTRA349,
		EXTRA350,
		EXTRA351,
		EXTRA352,
		EXTRA353,
		EXTRA354,
		EXTRA355,
		EXTRA356,
		EXTRA357,
		EXTRA358,
		EXTRA359,
		EXTRA360,
		EXTRA361,
		EXTRA362,
		EXTRA363,
		EXTRA364,
		EXTRA365,
		EXTRA366,
		EXTRA367,
		EXTRA368,
		EXTRA369,
		EXTRA370,
		EXTRA371,
		EXTRA372,
		EXTRA373,
		EXTRA374,
		/// <summary>
		/// As the last member, this has the highest position Translate can request. The word table
		/// must hold at least one more entry than this position for every member to resolve.
		/// </summary>
		EXTRA375
	}
}
