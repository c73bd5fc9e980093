using System;
using System.Collections.Generic;

/// <summary>
/// Placeholder text for the tables of FrenchTranslator that no file fills; what FrenchTranslator.cs
/// already fills is kept. Nothing outside the language classes reads them; each entry holds a plain
/// name for what it stands for.
/// </summary>
public partial class FrenchTranslator
{
	private const int CG_TEXT_COUNT = 49;

	private const int CHAR_INFO_RECORD = 7;

	private const int COSTUME_COUNT = 1271;

	static FrenchTranslator()
	{
		// Each word's text is its own name.
		int wordCount = Enum.GetValues(typeof(WordType)).Length;
		s_englishStrings = new string[wordCount];
		for (int i = 0; i < wordCount; ++i)
		{
			s_englishStrings[i] = ((WordType)i).ToString();
		}

		s_englishCoffeeItemStrings = _Numbered("Coffee ", GameConst.kItemTypeNum);
		s_englishItemStrings = _Numbered("Item ", GameConst.kItemMaxNum);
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
	}

	private static string[] _Numbered(string prefix, int count)
	{
		string[] texts = new string[count];
		for (int i = 0; i < count; ++i)
		{
			texts[i] = prefix + i;
		}
		return texts;
	}

	private static string[][] _Lines(string prefix, int count)
	{
		string[][] texts = new string[count][];
		for (int i = 0; i < count; ++i)
		{
			texts[i] = new string[] { prefix + i };
		}
		return texts;
	}

	/// <summary>
	/// Seven entries per character: title, description, four names, note.
	/// </summary>
	private static string[] _CharacterRecords()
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
