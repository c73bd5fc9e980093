/*
 * Gives static access to saved Christmas-event state held by DataManager, DatabaseManager,
 * CharacterManager and SceneManager: ugly sweater unlocks, a big CG, cookie and SLM visit gates,
 * boyfriend gems, confession hearts and timestamps, plus localized popup text. Most methods check
 * the singleton they use for null and fall back to false, 0, -1 or an empty string, or do nothing.
 * Visit gates compare a stored last-visit number with the character's current VisitCount. The
 * matching Set method copies VisitCount into storage, so the gate stays false until the
 * character's VisitCount rises.
 */
using System;
using UnityEngine;

public class WinterChristmasData
{
	public static bool IsUglySweaterUnlocked(int senpaiIndex)
	{
		// Any outfit state above 0 in slot 7 counts as unlocked, so this check and the unlock
		// method must keep using the same slot.
		return !(DataManager.Instance == null) && DataManager.Instance.GetSpecialOutfitState(senpaiIndex, 7) > 0;
	}

	public static int UglySweaterUnlockedCount()
	{
		// -1 means no DataManager, so callers can tell that apart from zero unlocked sweaters;
		// otherwise indices 0 through 31 are checked.
		int result = -1;
		if (DataManager.Instance != null)
		{
			result = 0;
			for (int i = 0; i < 32; i++)
			{
				if (WinterChristmasData.IsUglySweaterUnlocked(i))
				{
					result++;
				}
			}
		}
		return result;
	}

	public static PrefabID GetUglySweaterPrefabID(int senpaiIndex)
	{
		// Builds a costume from the sweater's database index only to read its body prefab.
		return new CharacterCostume(WinterChristmasData._GetUglySweaterDBIndex(senpaiIndex)).CostumeData.BodyPrefabID;
	}

	public static void UnlockUglySweater(int senpaiIndex)
	{
		if (DataManager.Instance == null)
		{
			return;
		}
		// Two writes make up an unlock: the special outfit state for the senpai and a costume
		// count of 1 at the sweater's database index.
		DataManager.Instance.SetSpecialOutfitState(senpaiIndex, 2, 7);
		DataManager.Instance.SetCostumeCount(WinterChristmasData._GetUglySweaterDBIndex(senpaiIndex), 1);
	}

	public static void UnlockChristmasCG()
	{
		if (DataManager.Instance == null)
		{
			return;
		}
		// Big CG id 5 must match the one read in IsChristmasCGUnlocked.
		DataManager.Instance.UnlockBigCG(5);
	}

	public static bool IsChristmasCGUnlocked()
	{
		return !(DataManager.Instance == null) && DataManager.Instance.HasUnlockedBigCG(5);
	}

	public static void LaunchChristmasCG()
	{
		if (SceneManager.Instance != null)
		{
			// Switches the current scene child to PanningCGScene, passing the CG type as its only
			// argument.
			SceneManager.Instance.SetCurrentSceneChild<PanningCGScene>(new object[]
			{
				PanningCGScene.BIGCGTYPE.ChristmasCG
			});
		}
	}

	public static void OnGoToClosetUglySweater(int senpaiIndex)
	{
		if (SceneManager.Instance != null)
		{
			SceneManager.Instance.SetCurrentSceneChild<SenpaiScene>(new object[]
			{
				senpaiIndex
			});
			// Called straight after the scene switch, so SenpaiScene.Instance must already be set
			// when SetCurrentSceneChild returns.
			SenpaiScene.Instance.ShowSenpaiCloset(senpaiIndex);
		}
	}

	private static int _GetUglySweaterDBIndex(int senpaiIndex)
	{
		// Indices map from 927 in order, except that 26 and 27 swap: 0 gives 927, 25 gives 952, 26
		// gives 954 and 27 gives 953.
		int dbIndex = 927 + senpaiIndex;
		if (senpaiIndex == 26)
		{
			dbIndex++;
		}
		else if (senpaiIndex == 27)
		{
			dbIndex--;
		}
		return dbIndex;
	}

	private static void _SaveInt(DatabaseManager.IntBoolID boolID, int newVal)
	{
		if (DatabaseManager.Instance == null)
		{
			return;
		}
		DatabaseManager.Instance.SetIntegerValue(boolID, newVal);
	}

	/// <summary>
	/// Returns 0 when there is no DatabaseManager, the same value as a counter that was never set.
	/// </summary>
	private static int _GetInt(DatabaseManager.IntBoolID boolID)
	{
		int result = 0;
		if (DatabaseManager.Instance != null)
		{
			result = DatabaseManager.Instance.GetIntegerValue(boolID);
		}
		return result;
	}

	public static int GetPrizeGuaranteeCounter()
	{
		return WinterChristmasData._GetInt(DatabaseManager.IntBoolID.XMAS_SLOT_1);
	}

	public static void SetPrizeGuaranteeCounter(int counter)
	{
		WinterChristmasData._SaveInt(DatabaseManager.IntBoolID.XMAS_SLOT_1, counter);
	}

	public static int GetCookiesGiven()
	{
		return WinterChristmasData._GetInt(DatabaseManager.IntBoolID.XMAS_SLOT_2);
	}

	public static void SetCookiesGiven(int count)
	{
		WinterChristmasData._SaveInt(DatabaseManager.IntBoolID.XMAS_SLOT_2, count);
	}

	public static bool isXmasCookieNewVisit(int senpaiIndex)
	{
		// Out-of-range indices and missing managers give false before the cheat-build shortcut is
		// reached.
		if (senpaiIndex < 0 || senpaiIndex >= DataManager.MAN_NUMBER || DataManager.Instance == null || CharacterManager.Instance == null)
		{
			return false;
		}
		if (GameParam.IsCheatBuild)
		{
			return true;
		}
		Character character = CharacterManager.Instance.CharacterList[senpaiIndex];
		// Reuses the Halloween last-visit numbers; with a stored 3 and a VisitCount of 4 this is
		// true, and after SetXmasCookiePlayed stores 4 it is false.
		return character != null && DataManager.Instance.GetHalloweenSenpaiLastVisitNum(senpaiIndex) < character.VisitCount;
	}

	public static void SetXmasCookiePlayed(int senpaiIndex)
	{
		if (senpaiIndex < 0 || senpaiIndex >= DataManager.MAN_NUMBER || DataManager.Instance == null || CharacterManager.Instance == null)
		{
			return;
		}
		Character character = CharacterManager.Instance.CharacterList[senpaiIndex];
		if (character != null)
		{
			DataManager.Instance.SetHalloweenSenpaiLastVisitNum(senpaiIndex, character.VisitCount);
		}
	}

	public static string GetConfessionInfoPopUpText(int index)
	{
		// Index 0 gives one text, index 1 joins two texts with a blank line, and any other index
		// gives an empty string.
		if (index == 0)
		{
			return Translator.Translate(Translator.WordType.EXTRA312);
		}
		if (index != 1)
		{
			return string.Empty;
		}
		return Translator.Translate(Translator.WordType.EXTRA313) + "\n\n" + Translator.Translate(Translator.WordType.EXTRA314);
	}

	public static string GetGameScenePopUpText(int index)
	{
		if (index == 0)
		{
			return Translator.Translate(Translator.WordType.EXTRA301);
		}
		if (index != 1)
		{
			return string.Empty;
		}
		return Translator.Translate(Translator.WordType.EXTRA315) + "\n\n" + Translator.Translate(Translator.WordType.EXTRA316);
	}

	public static int GetBoyfriendIndex()
	{
		// Cheat builds always report character 0 whatever is saved; a missing database gives -1,
		// which range checks treat as no boyfriend.
		if (GameParam.IsCheatBuild)
		{
			return 0;
		}
		if (DatabaseManager.Instance == null)
		{
			return -1;
		}
		return DatabaseManager.Instance.GetIntegerValue(DatabaseManager.IntBoolID.BF_INDEX);
	}

	public static void SetBoyfriendIndex(int charIndex)
	{
		if (DatabaseManager.Instance == null)
		{
			return;
		}
		DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntBoolID.BF_INDEX, charIndex);
		// Changing the boyfriend also resets the saved last-visit count to 0.
		DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntBoolID.BF_LASTVISITCOUNT, 0);
	}

	public static int GetNewSLMHearts(int charIndex)
	{
		if (DataManager.Instance == null)
		{
			return 0;
		}
		return DataManager.Instance.GetNewSLMSenpaiHearts(charIndex);
	}

	public static void SetNewSLMHearts(int charIndex, int newHearts)
	{
		if (DataManager.Instance == null)
		{
			return;
		}
		DataManager.Instance.SetNewSLMSenpaiHearts(charIndex, newHearts);
	}

	public static void SetNewSLMPlayed(int senpaiIndex)
	{
		if (senpaiIndex < 0 || senpaiIndex >= DataManager.MAN_NUMBER || DataManager.Instance == null || CharacterManager.Instance == null)
		{
			return;
		}
		Character character = CharacterManager.Instance.CharacterList[senpaiIndex];
		if (character != null)
		{
			DataManager.Instance.SetNewSLMSenpaiLastVisitNum(senpaiIndex, character.VisitCount);
		}
	}

	public static bool NewSLMisNewDay(int senpaiIndex)
	{
		if (senpaiIndex < 0 || senpaiIndex >= DataManager.MAN_NUMBER || DataManager.Instance == null || CharacterManager.Instance == null)
		{
			return false;
		}
		Character character = CharacterManager.Instance.CharacterList[senpaiIndex];
		if (character != null)
		{
			DateTime confessionCharTimeStamp = WinterChristmasData.GetConfessionCharTimeStamp(senpaiIndex);
			bool isNewDay = false;
			// Within the same month and year, only the day number is compared, so 23:00 on the 3rd
			// and 01:00 on the 4th is a new day.
			if (confessionCharTimeStamp.Month == DateTime.Now.Month && confessionCharTimeStamp.Year == DateTime.Now.Year)
			{
				if (confessionCharTimeStamp.Day < DateTime.Now.Day)
				{
					isNewDay = true;
				}
			}
			else
			{
				// Across months only whole elapsed days count: 23:00 on Jan 31 to 01:00 on Feb 1
				// truncates to 0 and is not a new day.
				isNewDay = ((int)DateTime.Now.Subtract(confessionCharTimeStamp).TotalDays > 0);
			}
			// Both a new visit and a new day are required.
			return DataManager.Instance.GetNewSLMSenpaiLastVisitNum(senpaiIndex) < character.VisitCount && isNewDay;
		}
		return false;
	}

	public static bool NewSLMisNewVisit(int senpaiIndex)
	{
		if (senpaiIndex < 0 || senpaiIndex >= DataManager.MAN_NUMBER || DataManager.Instance == null || CharacterManager.Instance == null)
		{
			return false;
		}
		Character character = CharacterManager.Instance.CharacterList[senpaiIndex];
		return character != null && DataManager.Instance.GetNewSLMSenpaiLastVisitNum(senpaiIndex) < character.VisitCount;
	}

	public static int GetConfessionHearts(int senpaiIndex)
	{
		if (DataManager.Instance == null)
		{
			return 0;
		}
		return DataManager.Instance.GetConfessionHearts(senpaiIndex);
	}

	public static void SetConfessionHearts(int charIndex, int newHearts)
	{
		if (DataManager.Instance == null)
		{
			return;
		}
		DataManager.Instance.SetConfessionHearts(charIndex, newHearts);
	}

	public static string GetSLMText(int senpaiIndex, int randomIndex)
	{
		if (senpaiIndex < 0 || senpaiIndex >= DataManager.MAN_NUMBER)
		{
			return string.Empty;
		}
		// Out-of-range choices are clamped to the nearest text, so -1 picks the first and 5 picks
		// the third.
		randomIndex = Mathf.Clamp(randomIndex, 0, 2);
		if (randomIndex == 0)
		{
			return Translator.m_christmasText1[senpaiIndex];
		}
		if (randomIndex == 1)
		{
			return Translator.m_christmasText2[senpaiIndex];
		}
		if (randomIndex == 2)
		{
			return Translator.m_christmasText3[senpaiIndex];
		}
		return string.Empty;
	}

	public static bool CanGetGemsFromBF()
	{
		int boyfriendIndex = WinterChristmasData.GetBoyfriendIndex();
		if (boyfriendIndex < 0 || boyfriendIndex >= DataManager.MAN_NUMBER)
		{
			return false;
		}
		// This path has no null checks on CharacterManager, the character or DataManager, so all
		// three must exist once the index is valid.
		Character character = CharacterManager.Instance.CharacterList[boyfriendIndex];
		return DataManager.Instance.BFVisit < character.VisitCount;
	}

	public static void SetHasReceivedGemsFromBF()
	{
		int boyfriendIndex = WinterChristmasData.GetBoyfriendIndex();
		if (boyfriendIndex < 0 || boyfriendIndex >= DataManager.MAN_NUMBER)
		{
			return;
		}
		Character character = CharacterManager.Instance.CharacterList[boyfriendIndex];
		// Writes the in-memory BFVisit and the saved BF_LASTVISITCOUNT together so the two copies
		// agree.
		DataManager.Instance.BFVisit = character.VisitCount;
		DatabaseManager.Instance.SetIntegerValue(DatabaseManager.IntBoolID.BF_LASTVISITCOUNT, character.VisitCount);
	}

	public static string GetConfessionText(int senpaiIndex)
	{
		if (senpaiIndex < 0 || senpaiIndex >= DataManager.MAN_NUMBER)
		{
			return string.Empty;
		}
		// Each underscore becomes a space followed by the player name, so "Hi_!" becomes "Hi
		// Name!"; DataManager must exist here.
		return Translator.m_confessionText[senpaiIndex].Replace("_", " " + DataManager.Instance.Get(DataManager.DataID.PlayerName, new object[0]).ToString());
	}

	public static bool IsSenpaiConsecutiveInteractionPlayer48HR(int charIndex)
	{
		if (charIndex < 0 || charIndex >= DataManager.MAN_NUMBER)
		{
			return false;
		}
		DateTime confessionCharTimeStamp = WinterChristmasData.GetConfessionCharTimeStamp(charIndex);
		// Hours are truncated, so 47.9 hours gives 47 and counts as within 48; a timestamp in the
		// future gives a negative value and also counts.
		int hoursSince = (int)DateTime.Now.Subtract(confessionCharTimeStamp).TotalHours;
		return hoursSince < 48;
	}

	public static void SetConfessionTimestamp(int charIndex, DateTime stringVal)
	{
		if (DatabaseManager.Instance != null)
		{
			DatabaseManager.Instance.SetConfessionCharTimeStamp(charIndex, stringVal);
		}
	}

	public static DateTime GetConfessionCharTimeStamp(int charIndex)
	{
		// No null check, so DatabaseManager must exist before this or its callers run.
		return DatabaseManager.Instance.GetConfessionCharTimeStamp(charIndex);
	}

	public static void SetHasDoneConfession(int charIndex, bool hasDoneConfession)
	{
		if (DataManager.Instance != null)
		{
			DataManager.Instance.SetHasDoneConfession(charIndex, hasDoneConfession);
		}
	}

	public static bool GetHasDoneConfession(int charIndex)
	{
		if (DataManager.Instance != null)
		{
			return DataManager.Instance.HasDoneConfession(charIndex);
		}
		return false;
	}
}
