using System;
using System.Collections.Generic;

/// <summary>
/// Placeholder text for the tables of FrenchTranslator that no file fills; what FrenchTranslator.cs
/// already fills is kept. Nothing outside the language classes reads them; each entry holds a plain
/// name for what it stands for.
/// </summary>
public partial class FrenchTranslator
{
	static FrenchTranslator()
	{
		// Each word's text is its own name, then the blanks its callers fill.
		int wordCount = Enum.GetValues(typeof(WordType)).Length;
		s_englishStrings = new string[wordCount];
		for (int i = 0; i < wordCount; ++i)
		{
			s_englishStrings[i] = Translator._WordText(((WordType)i).ToString());
		}

		s_englishCoffeeItemStrings = Translator._Numbered("Coffee ", GameConst.kItemTypeNum);
		s_englishItemStrings = Translator._Numbered("Item ", GameConst.kItemMaxNum);
		s_charInfoTexts = Translator._CharacterRecords();
		s_cgTexts = Translator._Lines("CG ", Translator.CG_TEXT_COUNT);
		s_cgSecondText = Translator._Lines("Second CG ", DataManager.MAN_NUMBER);
		s_cgThirdText = Translator._Lines("Third CG ", DataManager.MAN_NUMBER);
		s_cgBirthdayText = Translator._Lines("Birthday CG ", DataManager.MAN_NUMBER);
		s_costumeNameIndexConversion = new int[Translator.COSTUME_COUNT];
		for (int i = 0; i < Translator.COSTUME_COUNT; ++i)
		{
			s_costumeNameIndexConversion[i] = i;
		}
		s_costumeNameTexts = Translator._Numbered("Costume ", Translator.COSTUME_COUNT);

		// One caption per picture, named after its type.
		s_cgTextDict = new Dictionary<PanningCGScene.BIGCGTYPE, string[]>();
		for (int i = 0; i < (int)PanningCGScene.BIGCGTYPE.Size; ++i)
		{
			PanningCGScene.BIGCGTYPE type = (PanningCGScene.BIGCGTYPE)i;
			s_cgTextDict[type] = new string[] { type.ToString() };
		}
	}
}
