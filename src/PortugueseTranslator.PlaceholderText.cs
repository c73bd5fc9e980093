/*
 * Fills the PortugueseTranslator text tables with placeholder entries in a static constructor,
 * which runs once before the class is first used. Most tables are built by Translator helpers from
 * a name prefix and a count. The per-character tables take DataManager.MAN_NUMBER entries, and the
 * others take their counts from GameConst or Translator.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Placeholder text for the tables of PortugueseTranslator that no file fills. Nothing outside
/// the language classes reads them; each entry holds a plain name for what it stands for.
/// </summary>
public partial class PortugueseTranslator
{
	static PortugueseTranslator()
	{
		// Each word's text is its own name, then the blanks its callers fill.
		int wordCount = Enum.GetValues(typeof(WordType)).Length;
		// Sized to the number of WordType values, with each slot i filled from (WordType)i. The
		// slots therefore match the words only while the enum's values run from 0 without gaps.
		s_englishStrings = new string[wordCount];
		for (int i = 0; i < wordCount; ++i)
		{
			s_englishStrings[i] = Translator._WordText(((WordType)i).ToString());
		}

		s_englishCoffeeItemStrings = Translator._Numbered("Coffee ", GameConst.kItemTypeNum);
		s_englishItemStrings = Translator._Numbered("Item ", GameConst.kItemMaxNum);
		CAFE_THEME_NAMES = Translator._Numbered("Theme ", GameConst.kThemeMaxNum);
		s_charInfoTexts = Translator._CharacterRecords();
		s_cgTexts = Translator._Lines("CG ", Translator.CG_TEXT_COUNT);
		s_cgSecondText = Translator._Lines("Second CG ", DataManager.MAN_NUMBER);
		s_cgThirdText = Translator._Lines("Third CG ", DataManager.MAN_NUMBER);
		s_cgBirthdayText = Translator._Lines("Birthday CG ", DataManager.MAN_NUMBER);
		// An identity mapping: costume index 3 points at name slot 3, and likewise for every
		// costume.
		s_costumeNameIndexConversion = new int[Translator.COSTUME_COUNT];
		for (int i = 0; i < Translator.COSTUME_COUNT; ++i)
		{
			s_costumeNameIndexConversion[i] = i;
		}
		s_costumeNameTexts = Translator._Numbered("Costume ", Translator.COSTUME_COUNT);

		// One caption per picture, named after its type.
		s_cgTextDict = new Dictionary<PanningCGScene.BIGCGTYPE, string[]>();
		// BIGCGTYPE.Size bounds the loop, so every type below it gets a one-entry caption array
		// holding its own name, and Size itself gets none.
		for (int i = 0; i < (int)PanningCGScene.BIGCGTYPE.Size; ++i)
		{
			PanningCGScene.BIGCGTYPE type = (PanningCGScene.BIGCGTYPE)i;
			s_cgTextDict[type] = new string[] { type.ToString() };
		}

		m_smallText1 = Translator._Numbered("Small Text 1 ", DataManager.MAN_NUMBER);
		m_smallText2 = Translator._Numbered("Small Text 2 ", DataManager.MAN_NUMBER);
		m_smallText3 = Translator._Numbered("Small Text 3 ", DataManager.MAN_NUMBER);
		m_bigText1 = Translator._Numbered("Big Text 1 ", DataManager.MAN_NUMBER);
		m_bigText2 = Translator._Numbered("Big Text 2 ", DataManager.MAN_NUMBER);
		m_bigText3 = Translator._Numbered("Big Text 3 ", DataManager.MAN_NUMBER);
		m_tanabataText1 = Translator._Numbered("Tanabata Text 1 ", DataManager.MAN_NUMBER);
		m_tanabataText2 = Translator._Numbered("Tanabata Text 2 ", DataManager.MAN_NUMBER);
		m_tanabataText3 = Translator._Numbered("Tanabata Text 3 ", DataManager.MAN_NUMBER);
		m_senpaiWishText = Translator._Numbered("Wish Text ", DataManager.MAN_NUMBER);
		// Like the tables above, each of these seasonal and event tables is sized by
		// DataManager.MAN_NUMBER.
		m_christmasText1 = Translator._Numbered("Christmas Text 1 ", DataManager.MAN_NUMBER);
		m_christmasText2 = Translator._Numbered("Christmas Text 2 ", DataManager.MAN_NUMBER);
		m_christmasText3 = Translator._Numbered("Christmas Text 3 ", DataManager.MAN_NUMBER);
		m_confessionText = Translator._Numbered("Confession Text _ ", DataManager.MAN_NUMBER);
		m_valentines_text = Translator._Numbered("Valentines Text ", DataManager.MAN_NUMBER);
		m_whitedayText = Translator._Numbered("White Day Text ", DataManager.MAN_NUMBER);
		// One notification title and one text, so both arrays hold only index 0.
		NOTIF_TITLES = new string[] { "Coffee ready" };
		NOTIF_TEXTS = new string[] { "Coffee is ready to add" };
	}
}
