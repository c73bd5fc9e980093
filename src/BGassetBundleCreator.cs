using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BGassetBundleCreator
{
    private const string BASE_BUNDLE_NAME = "bgAssetBundle";
    private const string BASE_PATH = "Source/BG/";
    
    #region AssetList
    private static int[] s_spriteNumPerBG = new int[]
    {
        5, 4, 5,
        5, 4, 4,
        4, 5, 5,
        5, 4, 7,
        5, 5, 4,
        6, 5, 6,
        5, 5, 4,
        6, 5, 6,
        5, 5, 6,
        6, 5 
    };
    
    private static Dictionary<string, string> SPRITE_PATHS = new Dictionary<string, string>()
    {
        //BG1
        {"bg_1_1",                  "NEW BG/BG1/bg_1_1"},
        {"bg_1_2",                  "NEW BG/BG1/bg_1_2"},
        {"bg_1_3",                  "NEW BG/BG1/bg_1_3"},
        {"bg_1_counter",            "BG1/bg_1_counter"},
        {"bg_1_counter_right",      "BG1/bg_1_counter_right"},
        //BG2
        {"bg_2_1",                  "NEW BG/BG2/bg_2_1"},
        {"bg_2_2",                  "NEW BG/BG2/bg_2_2"},
        {"bg_2_3",                  "NEW BG/BG2/bg_2_3"},
        {"bg_2_counter",            "BG2/bg_2_counter"},
        //BG3
        {"bg3_1",                   "NEW BG/BG3/bg3_1"},
        {"bg3_2",                   "NEW BG/BG3/bg3_2"},
        {"bg3_3",                   "NEW BG/BG3/bg3_3"},
        {"bg_3_counter",            "BG3/bg_3_counter"},
        {"bg_3_rightcounter",       "BG3/bg_3_rightcounter"},
        //BG4
        {"bg4_1",                   "NEW BG/BG4/bg4_1"},
        {"bg4_2",                   "NEW BG/BG4/bg4_2"},
        {"bg4_3",                   "NEW BG/BG4/bg4_3"},
        {"bg_4_counter",            "BG4/bg_4_counter"},
        {"bg_4_rightcounter",       "BG4/bg_4_rightcounter"},
        //BG5
        {"BG5_1",                   "NEW BG/BG5/BG5_1"},
        {"BG5_2",                   "NEW BG/BG5/BG5_2"},
        {"BG5_3",                   "NEW BG/BG5/BG5_3"},
        {"bg_5_counter",            "BG5/bg_5_counter"},
        //BG6
        {"BG6_Valentines_1",        "NEW BG/BG6_Valentines/BG6_Valentines_1"},
        {"BG6_Valentines_2",        "NEW BG/BG6_Valentines/BG6_Valentines_2"},
        {"BG6_Valentines_3",        "NEW BG/BG6_Valentines/BG6_Valentines_3"},
        {"bg_6_counter",            "BG6/bg_6_counter"},
        //BG7
        {"bg_whiteday_1",           "NEW BG/BG7_WhiteDay/bg_whiteday_1"},
        {"bg_whiteday_2",           "NEW BG/BG7_WhiteDay/bg_whiteday_2"},
        {"bg_whiteday_3",           "NEW BG/BG7_WhiteDay/bg_whiteday_3"},
        {"bg_7_counter",            "BG7/bg_7_counter"},
        //BG8
        {"bg_banana_1",             "NEW BG/BG8_Banana/bg_banana_1"},
        {"bg_banana_2",             "NEW BG/BG8_Banana/bg_banana_2"},
        {"bg_banana_3",             "NEW BG/BG8_Banana/bg_banana_3"},
        {"bg_8_counter",            "BG8/bg_8_counter"},
        {"bg_8_rightcounter",       "BG8/bg_8_rightcounter"},
        //BG9
        {"bg_easter_1",             "NEW BG/BG9_easter/bg_easter_1"},
        {"bg_easter_2",             "NEW BG/BG9_easter/bg_easter_2"},
        {"bg_easter_3",             "NEW BG/BG9_easter/bg_easter_3"},
        {"bg_9_counter",            "BG9/bg_9_counter"},
        {"bg_9_rightcounter",       "BG9/bg_9_rightcounter"},
        //BG10
        {"BG10_Sakura_Day_1",       "NEW BG/BG10_sakura/Day/BG10_Sakura_Day_1"},
        {"BG10_Sakura_Day_2",       "NEW BG/BG10_sakura/Day/BG10_Sakura_Day_2"},
        {"BG10_Sakura_Day_3",       "NEW BG/BG10_sakura/Day/BG10_Sakura_Day_3"},
        {"bg_10_counter_day",       "BG10/bg_10_counter_day"},
        {"bg_10_rightcounter",      "BG10/bg_10_rightcounter"},
        //BG11
        {"bg_sakuranight_1",        "NEW BG/BG10_sakura/Night/bg_sakuranight_1"},
        {"bg_sakuranight_2",        "NEW BG/BG10_sakura/Night/bg_sakuranight_2"},
        {"bg_sakuranight_3",        "NEW BG/BG10_sakura/Night/bg_sakuranight_3"},
        {"bg_11_counter_night",     "BG11/bg_11_counter_night"},
        //BG12
        {"bg_beachday_front_1",     "NEW BG/BG12_DayBeach/bg_beachday_front_1"},
        {"bg_beachday_front_2",     "NEW BG/BG12_DayBeach/bg_beachday_front_2"},
        {"bg_beachday_front_3",     "NEW BG/BG12_DayBeach/bg_beachday_front_3"},
        {"bg_beachday_back_1",      "NEW BG/BG12_DayBeach/bg_beachday_back_1"},
        {"bg_beachday_back_2",      "NEW BG/BG12_DayBeach/bg_beachday_back_2"},
        {"bg_beachday_back_3",      "NEW BG/BG12_DayBeach/bg_beachday_back_3"},
        {"bg_12_counter",           "BG12/bg_12_counter"},
        //BG13
        {"bg_beachnight_1",         "NEW BG/BG13_NightBeach/bg_beachnight_1"},
        {"bg_beachnight_2",         "NEW BG/BG13_NightBeach/bg_beachnight_2"},
        {"bg_beachnight_3",         "NEW BG/BG13_NightBeach/bg_beachnight_3"},
        {"bg_13_counter",           "BG13/bg_13_counter"},
        {"bg_13_counter_right",     "BG13/bg_13_counter_right"},
        //BG14
        {"bg_tanabata_1",           "NEW BG/BG14_Tanabata/bg_tanabata_1"},
        {"bg_tanabata_2",           "NEW BG/BG14_Tanabata/bg_tanabata_2"},
        {"bg_tanabata_3",           "NEW BG/BG14_Tanabata/bg_tanabata_3"},
        {"bg_14_counter",           "BG14/bg_14_counter"},
        {"bg_14_rightcounter",      "BG14/bg_14_rightcounter"},
        //BG15
        {"bg_birthday_1",           "NEW BG/BG15_Birthday/bg_birthday_1"},
        {"bg_birthday_2",           "NEW BG/BG15_Birthday/bg_birthday_2"},
        {"bg_birthday_3",           "NEW BG/BG15_Birthday/bg_birthday_3"},
        {"bg_15_counter",           "BG15/bg_15_counter"},
        //BG16
        {"BG16_MaidCafe_1",         "NEW BG/BG16_MaidCafe/BG16_MaidCafe_1"},
        {"BG16_MaidCafe_2",         "NEW BG/BG16_MaidCafe/BG16_MaidCafe_2"},
        {"BG16_MaidCafe_3",         "NEW BG/BG16_MaidCafe/BG16_MaidCafe_3"},
        {"bg_16_counter",           "BG16/bg_16_counter"},
        {"bg_16_counter_right",     "BG16/bg_16_counter_right"},
        {"bg_16_table",             "BG16/bg_16_table"},
        //BG17
        {"bg_dramaplay_1",          "NEW BG/BG17_DramaPlay/bg_dramaplay_1"},
        {"bg_dramaplay_2",          "NEW BG/BG17_DramaPlay/bg_dramaplay_2"},
        {"bg_dramaplay_3",          "NEW BG/BG17_DramaPlay/bg_dramaplay_3"},
        {"bg_17_counter",           "BG17/bg_17_counter"},
        {"bg_17_leftcounter",       "BG17/bg_17_leftcounter"},
        //BG18
        {"BG18_TrackField_1",       "NEW BG/BG18_TrackField/BG18_TrackField_1"},
        {"BG18_TrackField_2",       "NEW BG/BG18_TrackField/BG18_TrackField_2"},
        {"BG18_TrackField_3",       "NEW BG/BG18_TrackField/BG18_TrackField_3"},
        {"bg_18_counter_left",      "BG18_TrackField/bg_18_counter_left"},
        {"bg_18_counter_right",     "BG18_TrackField/bg_18_counter_right"},
        {"bg_18_table18",           "BG18_TrackField/bg_18_table18"},
        //BG19
        {"bg_indoorgym_1",          "NEW BG/BG19_IndoorCourt/bg_indoorgym_1"},
        {"bg_indoorgym_2",          "NEW BG/BG19_IndoorCourt/bg_indoorgym_2"},
        {"bg_indoorgym_3",          "NEW BG/BG19_IndoorCourt/bg_indoorgym_3"},
        {"bg_19_counter",           "BG19_IndoorCourt/bg_19_counter"},
        {"bg_19_table19",           "BG19_IndoorCourt/bg_19_table19"},
        //BG20
        {"bg20_graveyard_1",        "NEW BG/BG20_Graveyard/bg20_graveyard_1"},
        {"bg20_graveyard_2",        "NEW BG/BG20_Graveyard/bg20_graveyard_2"},
        {"bg20_graveyard_3",        "NEW BG/BG20_Graveyard/bg20_graveyard_3"},
        {"bg_20_counter_left",      "NEW BG/BG20_Graveyard/bg_20_counter_left"},
        {"bg_20_counter_right",     "NEW BG/BG20_Graveyard/bg_20_counter_right"},
        //BG21
        {"bg21_HH_1",               "NEW BG/BG21_HauntedHouse/bg21_HH_1"},
        {"bg21_HH_2",               "NEW BG/BG21_HauntedHouse/bg21_HH_2"},
        {"bg21_HH_3",               "NEW BG/BG21_HauntedHouse/bg21_HH_3"},
        {"bg_21_counter",           "NEW BG/BG21_HauntedHouse/bg_21_counter"},
        //BG22
        {"bg22_1",                  "NEW BG/BG22_ChangingShowerRoom/bg22_1"},
        {"bg22_2",                  "NEW BG/BG22_ChangingShowerRoom/bg22_2"},
        {"bg22_3",                  "NEW BG/BG22_ChangingShowerRoom/bg22_3"},
        {"bg_22_counter_left",      "NEW BG/BG22_ChangingShowerRoom/bg_22_counter_left"},
        {"bg_22_counter_right",     "NEW BG/BG22_ChangingShowerRoom/bg_22_counter_right"},
        {"bg_22_table_bg22",        "NEW BG/BG22_ChangingShowerRoom/bg_22_table_bg22"},
        //BG23 Onsen
        {"bg23_1",                  "NEW BG/BG23_Onsen/bg23_1"},
        {"bg23_2",                  "NEW BG/BG23_Onsen/bg23_2"},
        {"bg23_3",                  "NEW BG/BG23_Onsen/bg23_3"},
        {"bg_23_counter",           "NEW BG/BG23_Onsen/bg_23_counter"},
        {"bg_23_table_onsen",       "NEW BG/BG23_Onsen/bg_23_table_onsen"},
        //BG24
        {"bg24_1",                  "NEW BG/BG24_SnowingBG/bg24_1"},
        {"bg24_2",                  "NEW BG/BG24_SnowingBG/bg24_2"},
        {"bg24_3",                  "NEW BG/BG24_SnowingBG/bg24_3"},
        {"bg_24_counter_left",      "NEW BG/BG24_SnowingBG/bg_24_counter_left"},
        {"bg_24_counter_right",     "NEW BG/BG24_SnowingBG/bg_24_counter_right"},
        {"bg_24_table24",           "NEW BG/BG24_SnowingBG/bg_24_table24"},
        //BG25
        {"bg25_1",                  "NEW BG/BG25_IndoorChristmas/bg25_1"},
        {"bg25_2",                  "NEW BG/BG25_IndoorChristmas/bg25_2"},
        {"bg25_3",                  "NEW BG/BG25_IndoorChristmas/bg25_3"},
        {"bg_25_counter",           "NEW BG/BG25_IndoorChristmas/bg_25_counter"},
        {"bg_25_table25",           "NEW BG/BG25_IndoorChristmas/bg_25_table25"},
        //BG26
        {"bg26_1",                  "NEW BG/BG26_CuteBedroom/bg26_1"},
        {"bg26_2",                  "NEW BG/BG26_CuteBedroom/bg26_2"},
        {"bg26_3",                  "NEW BG/BG26_CuteBedroom/bg26_3"},
        {"bg_26_counter",           "NEW BG/BG26_CuteBedroom/bg_26_counter"},
        {"bg_26_table26",           "NEW BG/BG26_CuteBedroom/bg_26_table26"},
        //BG27
        {"bg27_1",                  "NEW BG/BG27_ModernBedroom/bg27_1"},
        {"bg27_2",                  "NEW BG/BG27_ModernBedroom/bg27_2"},
        {"bg27_3",                  "NEW BG/BG27_ModernBedroom/bg27_3"},
        {"bg_27_counter_left",      "NEW BG/BG27_ModernBedroom/bg_27_counter_left"},
        {"bg_27_counter_right",     "NEW BG/BG27_ModernBedroom/bg_27_counter_right"},
        {"bg_27_table27",           "NEW BG/BG27_ModernBedroom/bg_27_table27"},
        //BG28
        {"bg28_1",                  "NEW BG/BG28_Venice/bg28_1"},
        {"bg28_2",                  "NEW BG/BG28_Venice/bg28_2"},
        {"bg28_3",                  "NEW BG/BG28_Venice/bg28_3"},
        {"bg_28_counter_left",      "NEW BG/BG28_Venice/bg_28_counter_left"},
        {"bg_28_counter_right",     "NEW BG/BG28_Venice/bg_28_counter_right"},
        {"bg_28_table28",           "NEW BG/BG28_Venice/bg_28_table28"},
        //BG29
        {"bg29_1",                  "NEW BG/BG29_RoseGarden/bg29_1"},
        {"bg29_2",                  "NEW BG/BG29_RoseGarden/bg29_2"},
        {"bg29_3",                  "NEW BG/BG29_RoseGarden/bg29_3"},
        {"bg_29_counter",           "NEW BG/BG29_RoseGarden/bg_29_counter"},
        {"bg_29_table29",           "NEW BG/BG29_RoseGarden/bg_29_table29"}
    };
    #endregion
    
    #region Sprite Control
    
    private static WWW s_cgBundle = null;

    public static bool IsBundleLoaded
    {
        get
        {
            if (s_cgBundle != null && s_cgBundle.isDone)
            {
                return true;
            }
            return false;
        }
    }
    
    private static IEnumerator _LoadBundle(string bundleName, GameObject bgObj, int bgIndex)
    {
        string bundlePath = "file://" + Application.dataPath + "/StreamingAssets/" + bundleName;
        #if UNITY_ANDROID && !UNITY_EDITOR
        bundlePath = "jar:file://" + Application.dataPath + "!/assets/" + bundleName;
	    #endif
        var bundle = new WWW(bundlePath);
        s_cgBundle = bundle;
        
        yield return bundle;
        if (s_cgBundle != bundle)
        {
            yield break;
        }
        
        if (!s_cgBundle.isDone)
        {
            yield return new WaitForSeconds(3.0f);
            if (s_cgBundle != bundle)
            {
                yield break;
            }
            
            if (!s_cgBundle.isDone)
            {
                ApplySprites(bgObj, bgIndex);
                yield break;
            }
        }
        
        _ApplySprites(bgObj, bgIndex);
    }
    
    #endregion
    
    #region Apply BG
    
    public static void ApplySprites(GameObject bgObj, int bgIndex)
    {
        _UnloadBundle();
        
        try
        {
            Main.Instance.StartCoroutine(_LoadBundle(BASE_BUNDLE_NAME + bgIndex, bgObj, bgIndex));
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }
    }
    
    private static void _ApplySprites(GameObject bgObj, int bgIndex)
    {
        if (bgObj == null || !IsBundleLoaded)
        {
            return;
        }
        switch (bgIndex)
        {
        //BG1
        case 0:
            _ApplyToBG(bgObj,
                "bg_1_1",
                "bg_1_2",
                "bg_1_3",
                string.Empty,
                "bg_1_counter",
                string.Empty,
                "bg_1_counter_right");
            break;
        
        //BG2
        case 1:
            _ApplyToBG(bgObj,
                "bg_2_1",
                "bg_2_2",
                "bg_2_3",
                string.Empty,
                "bg_2_counter",
                string.Empty,
                string.Empty);
            break;
            
        //BG3
        case 2:
            _ApplyToBG(bgObj,
                "bg3_1",
                "bg3_2",
                "bg3_3",
                string.Empty,
                "bg_3_counter",
                string.Empty,
                "bg_3_rightcounter");
            break;
            
        //BG4
        case 3:
             _ApplyToBG(bgObj,
                "bg4_1",
                "bg4_2",
                "bg4_3",
                string.Empty,
                "bg_4_counter",
                string.Empty,
                "bg_4_rightcounter");
            break;
            
        //BG5
        case 4:
             _ApplyToBG(bgObj,
                "BG5_1",
                "BG5_2",
                "BG5_3",
                string.Empty,
                "bg_5_counter",
                string.Empty,
                string.Empty);
            break;
            
        //BG6
        case 5:
             _ApplyToBG(bgObj,
                "BG6_Valentines_1",
                "BG6_Valentines_2",
                "BG6_Valentines_3",
                string.Empty,
                "bg_6_counter",
                string.Empty,
                string.Empty);
            break;
            
        //BG7
        case 6:
             _ApplyToBG(bgObj,
                "bg_whiteday_1",
                "bg_whiteday_2",
                "bg_whiteday_3",
                string.Empty,
                "bg_7_counter",
                string.Empty,
                string.Empty);
            break;
            
        //BG8
        case 7:
             _ApplyToBG(bgObj,
                "bg_banana_1",
                "bg_banana_2",
                "bg_banana_3",
                string.Empty,
                "bg_8_counter",
                string.Empty,
                "bg_8_rightcounter");
            break;
            
        //BG9
        case 8:
             _ApplyToBG(bgObj,
                "bg_easter_1",
                "bg_easter_2",
                "bg_easter_3",
                string.Empty,
                "bg_9_counter",
                string.Empty,
                "bg_9_rightcounter");
            break;
            
        //BG10
        case 9:
             _ApplyToBG(bgObj,
                "BG10_Sakura_Day_1",
                "BG10_Sakura_Day_2",
                "BG10_Sakura_Day_3",
                string.Empty,
                "bg_10_counter_day",
                string.Empty,
                "bg_10_rightcounter");
            break;
            
        //BG11
        case 10:
             _ApplyToBG(bgObj,
                "bg_sakuranight_1",
                "bg_sakuranight_2",
                "bg_sakuranight_3",
                string.Empty,
                "bg_11_counter_night",
                string.Empty,
                string.Empty);
            break;
            
        //BG12
        case 11:
        {
             _ApplyToBG(bgObj,
                "bg_beachday_front_1",
                "bg_beachday_front_2",
                "bg_beachday_front_3",
                string.Empty,
                "bg_12_counter",
                string.Empty,
                string.Empty);
                
            var newBG = bgObj.transform.FindChild("newBG");
            if (newBG != null)
            {
                Main.Instance.StartCoroutine(_SetSprite(newBG.FindChild("f1"), "bg_beachday_back_1"));
                Main.Instance.StartCoroutine(_SetSprite(newBG.FindChild("f2"), "bg_beachday_back_2"));
                Main.Instance.StartCoroutine(_SetSprite(newBG.FindChild("f3"), "bg_beachday_back_3"));
            }
            break;
        }
            
        //BG13
        case 12:     
            _ApplyToBG(bgObj,
                "bg_beachnight_1",
                "bg_beachnight_2",
                "bg_beachnight_3",
                string.Empty,
                "bg_13_counter",
                string.Empty,
                "bg_13_counter_right");
            break;
            
        //BG14
        case 13:
            _ApplyToBG(bgObj,
                "bg_tanabata_1",
                "bg_tanabata_2",
                "bg_tanabata_3",
                string.Empty,
                "bg_14_counter",
                string.Empty,
                "bg_14_rightcounter");
            break;
            
        //BG15
        case 14:
            _ApplyToBG(bgObj,
                "bg_birthday_1",
                "bg_birthday_2",
                "bg_birthday_3",
                string.Empty,
                "bg_15_counter",
                string.Empty,
                string.Empty);
            break;
            
        //BG16
        case 15:
            _ApplyToBG(bgObj,
            
                "BG16_MaidCafe_1",
                "BG16_MaidCafe_2",
                "BG16_MaidCafe_3",
                "bg_16_table",
                "bg_16_counter",
                string.Empty,
                "bg_16_counter_right");
            break;
            
        //BG17
        case 16:
            _ApplyToBG(bgObj,
            
                "bg_dramaplay_1",
                "bg_dramaplay_2",
                "bg_dramaplay_3",
                string.Empty,
                "bg_17_leftcounter",
                string.Empty,
                "bg_17_counter");
            break;
            
        //BG18
        case 17:
            _ApplyToBG(bgObj,
                "BG18_TrackField_1",
                "BG18_TrackField_2",
                "BG18_TrackField_3",
                "bg_18_table18",
                "bg_18_counter_left",
                string.Empty,
                "bg_18_counter_right");
            break;
            
        //BG19
        case 18:
            _ApplyToBG(bgObj,
                "bg_indoorgym_1",
                "bg_indoorgym_2",
                "bg_indoorgym_3",
                "bg_19_table19",
                "bg_19_counter",
                string.Empty,
                string.Empty);
            break;
            
        //BG20
        case 19:
            _ApplyToBG(bgObj,
                "bg20_graveyard_1",
                "bg20_graveyard_2",
                "bg20_graveyard_3",
                string.Empty,
                "bg_20_counter_left",
                string.Empty,
                "bg_20_counter_right");
            break;
            
        //BG21
        case 20:
            _ApplyToBG(bgObj,
                "bg21_HH_1",
                "bg21_HH_2",
                "bg21_HH_3",
                string.Empty,
                "bg_21_counter",
                string.Empty,
                string.Empty);
            break;
            
        //BG22
        case 21:
            _ApplyToBG(bgObj,
                "bg22_1",
                "bg22_2",
                "bg22_3",
                "bg_22_table_bg22",
                "bg_22_counter_left",
                string.Empty,
                "bg_22_counter_right");
            break;
            
        //BG23
        case 22:
             _ApplyToBG(bgObj,
                "bg23_1",
                "bg23_2",
                "bg23_3",
                "bg_23_table_onsen",
                "bg_23_counter",
                string.Empty,
                string.Empty);
            break;
            
        //BG24
        case 23:
             _ApplyToBG(bgObj,
                "bg24_1",
                "bg24_2",
                "bg24_3",
                "bg_24_table24",
                "bg_24_counter_left",
                string.Empty,
                "bg_24_counter_right");
            break;
            
        //BG25
        case 24:
             _ApplyToBG(bgObj,
                "bg25_1",
                "bg25_2",
                "bg25_3",
                "bg_25_table25",
                "bg_25_counter",
                string.Empty,
                string.Empty);
            break;
            
        //BG26
        case 25:
             _ApplyToBG(bgObj,
                "bg26_1",
                "bg26_2",
                "bg26_3",
                "bg_26_table26",
                "bg_26_counter",
                string.Empty,
                string.Empty);
            break;
            
        //BG27
        case 26:
             _ApplyToBG(bgObj,
                "bg27_1",
                "bg27_2",
                "bg27_3",
                "bg_27_table27",
                "bg_27_counter_left",
                string.Empty,
                "bg_27_counter_right"
            );
            break;
            
        //BG28
        case 27:
             _ApplyToBG(bgObj,
                "bg28_1",
                "bg28_2",
                "bg28_3",
                "bg_28_table28",
                "bg_28_counter_left",
                string.Empty,
                "bg_28_counter_right");
            break;
            
        //BG29
        case 28:
             _ApplyToBG(bgObj,
                "bg29_1",
                "bg29_2",
                "bg29_3",
                "bg_29_table29",
                "bg_29_counter",
                string.Empty,
                string.Empty);
            break;
            
        default:
            break;
        }
    }
    
    private static void _ApplyToBG
    (
        GameObject bgObj, 
        string bg1, 
        string bg2, 
        string bg3, 
        string table, 
        string coffee1, 
        string coffee2, 
        string coffee3
    )
    {
        var newBG = bgObj.transform.FindChild("newBG");
        if (newBG != null)
        {
            Main.Instance.StartCoroutine(_SetSprite(newBG.FindChild("1"), bg1));
            Main.Instance.StartCoroutine(_SetSprite(newBG.FindChild("2"), bg2));
            Main.Instance.StartCoroutine(_SetSprite(newBG.FindChild("3"), bg3));
        }
        
        if (!string.IsNullOrEmpty(table))
        {
            Main.Instance.StartCoroutine(_SetSprites(bgObj.transform, table));
        }
        
        if (!string.IsNullOrEmpty(coffee1))
        {
            Main.Instance.StartCoroutine(_SetSprite(bgObj.transform.FindChild("coffee1/coffeeSet"), coffee1));
        }
        if (!string.IsNullOrEmpty(coffee2))
        {
            Main.Instance.StartCoroutine(_SetSprite(bgObj.transform.FindChild("coffee2/coffeeSet"), coffee2));
        }
        if (!string.IsNullOrEmpty(coffee3))
        {
            Main.Instance.StartCoroutine(_SetSprite(bgObj.transform.FindChild("coffee3/coffeeSet"), coffee3));
        }
    }
    
    private static IEnumerator _SetSprite(Transform t, string assetName)
    {
        if (s_cgBundle == null || t == null || string.IsNullOrEmpty(assetName) || !string.IsNullOrEmpty(s_cgBundle.error))
        {
            yield break;
        }
        
        var abr = s_cgBundle.assetBundle.LoadAsync(assetName, typeof(Sprite));
        yield return abr;
        
        UtilityLib.ChangeSprite(t, abr.asset as Sprite);
    }
    
    private static IEnumerator _SetSprites(Transform t, string assetName)
    {
        if (s_cgBundle == null || t == null || string.IsNullOrEmpty(assetName) || !string.IsNullOrEmpty(s_cgBundle.error))
        {
            yield break;
        }
        
        var request = s_cgBundle.assetBundle.LoadAsync(assetName, typeof(Sprite));
        yield return request;
        
        var s = request.asset as Sprite;
        
        for (int i = 1; i < 16; i++)
        {
            var target = t.FindChild("small" + i);
            if (target != null)
            {
                UtilityLib.ChangeSprite(target.FindChild("table"), s);
            }
        }
    }
    
    
    private static Sprite _TryGetSprite(string assetName)
    {
        if (!IsBundleLoaded)
        {
            return null;
        }
        
        try
        {
            return s_cgBundle.assetBundle.Load(assetName, typeof(Sprite)) as Sprite;
        }
        catch (Exception e)
        {
            Debug.LogWarning(e);
        }
        
        return null;
    }
    
    private static void _UnloadBundle()
    {
        if (s_cgBundle != null)
        {
            if (s_cgBundle.assetBundle != null)
            {
                s_cgBundle.assetBundle.Unload(true);
            }
            s_cgBundle.Dispose();
            s_cgBundle = null;
        }
    }
    
    #endregion
}
