using System;
using System.Collections.Generic;

/// <summary>
/// Placeholder text for every table of Translator. The game's real text is not part of this
/// project, so each entry holds a plain name for what it stands for; every index the code reaches
/// has an entry.
/// </summary>
public partial class Translator
{
	/// <summary>
	/// Positions in NOTIF_TITLES and NOTIF_TEXTS.
	/// </summary>
	public enum NOTIF_INDEX
	{
		READY_TO_ADD = 0
	}

	/// <summary>
	/// CGScene.m_textIndexArray has 49 positions, one s_cgTexts entry each.
	/// </summary>
	internal const int CG_TEXT_COUNT = 49;

	/// <summary>
	/// Each character's record in s_charInfoTexts: title, description, four names, note.
	/// </summary>
	private const int CHAR_INFO_RECORD = 7;

	/// <summary>
	/// Costumes in GameDatabase.CostumeMasterList; s_costumeNameIndexConversion maps each onto its
	/// own name.
	/// </summary>
	internal const int COSTUME_COUNT = 1271;

	/// <summary>
	/// The words whose text the code fills (Replace("(number)", ...) and the like): each is its
	/// name, then the blanks its callers fill.
	/// </summary>
	private static readonly string[] WORDS_WITH_BLANKS =
	{
		"EXTRA19 (name)", "EXTRA21 (number) (name)", "EXTRA23 (name)", "EXTRA24 (name)", "EXTRA41 (number)", "EXTRA43 (number)",
		"EXTRA57 (hours) (minutes)", "EXTRA58 (number1) (number2)", "EXTRA61 (number1) (number2) (number3)", "EXTRA67 (costume name)",
		"EXTRA110 (number)", "EXTRA114 (name)", "EXTRA121 (pid)", "EXTRA143 (Date)", "EXTRA170 (number)", "EXTRA185 (CG NAME) (XX)",
		"EXTRA204 (prizename)", "EXTRA220 (number1) (number2)", "EXTRA222 (number1)", "EXTRA230 (number)", "EXTRA233 (name)",
		"EXTRA237 (name)", "EXTRA238 (number) (action)", "EXTRA239 (name)", "EXTRA240 (number) (action)", "EXTRA241 (action)",
		"EXTRA242 (action)", "EXTRA259 (action)", "EXTRA260 (action)", "EXTRA261 (action)", "EXTRA262 (action)", "EXTRA264 (action)",
		"EXTRA265 (action)", "EXTRA269 (number)", "EXTRA270 (number)", "EXTRA282 (number)", "EXTRA283 (name)", "EXTRA287 (number1) (number2)",
		"EXTRA290 (number)", "EXTRA291 (number)", "EXTRA293 (number)", "EXTRA308 (number)", "EXTRA310 (number)", "EXTRA311 (name)",
		"EXTRA324 (name)", "EXTRA325 (name)", "EXTRA326 (name)", "EXTRA328 (name)", "EXTRA330 (name)", "EXTRA332 (number)",
		"EXTRA338 (name)", "EXTRA340 (number1) (number2)", "EXTRA342 (number1)", "EXTRA347 (number)", "EXTRA348 (name)",
		"EXTRA349 (name)", "EXTRA351 (number)", "EXTRA356 (name)", "EXTRA361 (name)", "EXTRA370 (name)", "EXTRA371 (name)",
		"EXTRA372 (name)", "EXTRA375 (name)"
	};

	static Translator()
	{
		// Each word's text is its own name, then the blanks its callers fill.
		int wordCount = Enum.GetValues(typeof(WordType)).Length;
		s_englishStrings = new string[wordCount];
		for (int i = 0; i < wordCount; ++i)
		{
			s_englishStrings[i] = _WordText(((WordType)i).ToString());
		}

		s_englishCoffeeItemStrings = _Numbered("Coffee ", GameConst.kItemTypeNum);
		s_englishItemStrings = _Numbered("Item ", GameConst.kItemMaxNum);
		CAFE_THEME_NAMES = _Numbered("Theme ", GameConst.kThemeMaxNum);

		s_charInfoTexts = _CharacterRecords();

		s_cgTexts = _Lines("CG ", CG_TEXT_COUNT);
		s_cgSecondText = _Lines("Second CG ", DataManager.MAN_NUMBER);
		s_cgThirdText = _Lines("Third CG ", DataManager.MAN_NUMBER);
		s_cgBirthdayText = _Lines("Birthday CG ", DataManager.MAN_NUMBER);

		s_costumeNameIndexConversion = new int[COSTUME_COUNT];
		for (int i = 0; i < COSTUME_COUNT; ++i)
		{
			s_costumeNameIndexConversion[i] = i;
		}
		s_costumeNameTexts = _Numbered("Costume ", COSTUME_COUNT);

		// One caption per picture, named after its type.
		s_cgTextDict = new Dictionary<PanningCGScene.BIGCGTYPE, string[]>();
		for (int i = 0; i < (int)PanningCGScene.BIGCGTYPE.Size; ++i)
		{
			PanningCGScene.BIGCGTYPE type = (PanningCGScene.BIGCGTYPE)i;
			s_cgTextDict[type] = new string[] { type.ToString() };
		}

		m_smallText1 = _Numbered("Small Text 1 ", DataManager.MAN_NUMBER);
		m_smallText2 = _Numbered("Small Text 2 ", DataManager.MAN_NUMBER);
		m_smallText3 = _Numbered("Small Text 3 ", DataManager.MAN_NUMBER);
		m_bigText1 = _Numbered("Big Text 1 ", DataManager.MAN_NUMBER);
		m_bigText2 = _Numbered("Big Text 2 ", DataManager.MAN_NUMBER);
		m_bigText3 = _Numbered("Big Text 3 ", DataManager.MAN_NUMBER);
		m_tanabataText1 = _Numbered("Tanabata Text 1 ", DataManager.MAN_NUMBER);
		m_tanabataText2 = _Numbered("Tanabata Text 2 ", DataManager.MAN_NUMBER);
		m_tanabataText3 = _Numbered("Tanabata Text 3 ", DataManager.MAN_NUMBER);
		m_senpaiWishText = _Numbered("Wish Text ", DataManager.MAN_NUMBER);
		m_christmasText1 = _Numbered("Christmas Text 1 ", DataManager.MAN_NUMBER);
		m_christmasText2 = _Numbered("Christmas Text 2 ", DataManager.MAN_NUMBER);
		m_christmasText3 = _Numbered("Christmas Text 3 ", DataManager.MAN_NUMBER);
		// "_" stands for the player's name in a confession; ConfessionScene pages it on blank
		// lines and turns three pages.
		m_confessionText = _Numbered("Confession Text _ ", DataManager.MAN_NUMBER);
		for (int i = 0; i < m_confessionText.Length; ++i)
		{
			m_confessionText[i] += "\n\nConfession Page 2\n\nConfession Page 3";
		}
		m_valentines_text = _Numbered("Valentines Text ", DataManager.MAN_NUMBER);
		m_whitedayText = _Numbered("White Day Text ", DataManager.MAN_NUMBER);

		NOTIF_TITLES = new string[] { "Coffee ready" };
		NOTIF_TEXTS = new string[] { "Coffee is ready to add" };
	}

	/// <summary>
	/// Returns a word's text: its name, followed by its blanks when it has any.
	/// </summary>
	internal static string _WordText(string name)
	{
		foreach (string text in WORDS_WITH_BLANKS)
		{
			if (text.StartsWith(name + " ")) return text;
		}
		return name;
	}

	/// <summary>
	/// Returns count entries: prefix followed by the index.
	/// </summary>
	internal static string[] _Numbered(string prefix, int count)
	{
		string[] texts = new string[count];
		for (int i = 0; i < count; ++i)
		{
			texts[i] = prefix + i;
		}
		return texts;
	}

	/// <summary>
	/// Returns count one-line dialogues: prefix followed by the index.
	/// </summary>
	internal static string[][] _Lines(string prefix, int count)
	{
		string[][] texts = new string[count][];
		for (int i = 0; i < count; ++i)
		{
			texts[i] = new string[] { prefix + i };
		}
		return texts;
	}

	/// <summary>
	/// Returns CHAR_INFO_RECORD entries per character: title, description, four names, note.
	/// </summary>
	internal static string[] _CharacterRecords()
	{
		string[] texts = new string[DataManager.MAN_NUMBER * CHAR_INFO_RECORD];
		for (int c = 0; c < DataManager.MAN_NUMBER; ++c)
		{
			int record = c * CHAR_INFO_RECORD;
			texts[record] = "Title " + c;
			texts[record + 1] = "Description " + c;
			texts[record + 2] = "Character " + c;
			texts[record + 3] = "Character " + c + " Name 1";
			texts[record + 4] = "Character " + c + " Name 2";
			texts[record + 5] = "Character " + c + " Name 3";
			texts[record + 6] = "Note " + c;
		}
		return texts;
	}
}
