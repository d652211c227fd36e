/*
 * Static shortcuts and small utilities used across the game. The one- and two-letter methods each
 * return a member of the GameData singleton, such as controllers, selected level data, save data
 * or managers, or they forward to its delayed-action helpers. Every shortcut reads
 * GameData.Instance at call time, so it works only once that instance and the field it needs
 * exist. The other methods build file paths under Application.persistentDataPath, sort block types
 * into kinds, derive star totals and level progress from save data, and fill avatar images.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class Helper
{
    public const string MESSAGE_GIVE_ID = "*&^";
    public const string MESSAGE_ASK_ID = "#@!";
    public static string AvatarIDSeparator = "Ω®@";

    public const string UID_KEY = "uid5";

    public const string TEST_RUN_LEVEL_KEY = "LevelTestNum";

    public const int DEFAULT_LEVEL_SELECTED_NUM = -1;

    public static GameData GD()
    {
        return GameData.Instance;
    }

    public static GameController GC()
    {
        return GameData.Instance.GameController;
    }

    public static UIController UC()
    {
        return GameData.Instance.UiController;
    }

    public static Coroutine DW(float delay, Action act)
    {
        return Helper.GD().DoActionWithDelay(delay, act);
    }

    public static Coroutine DE(Func<bool> exist, Action act)
    {
        return Helper.GD().DoActionAfterExist(exist, act);
    }

    public static LevelUnitData SD()
    {
        return GameData.Instance.selectedLvdata;
    }

    public static GameSaveData SV()
    {
        return GameData.Instance.GameSaveData;
    }

    public static GameSparkManager GS()
    {
        return GameData.Instance.gameSparkManager;
    }

    public static String GetSaveDataPath()
    {
        return Application.persistentDataPath + "/sav";
    }

    public static String GetShareIconPath()
    {
        return Application.persistentDataPath + "/Icon.png";
    }

    public static String GetBakSaveDataPath()
    {
        return Application.persistentDataPath + "/Data.dll";
    }

    public static ShareSDKLoginManager SM()
    {
        return Helper.GD().shareSDKLoginManager;
    }

    public static double GetLocalTime()
    {
        // Unix time in seconds, with the fractional part kept.
        var timeSpan = (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0));
        return timeSpan.TotalSeconds;
    }

    public static bool IsObstacleType(BlockType bType)
    {
        // The obstacle types are the five cookies, stone, blueIce, iceLeafs and mysteryItem; every
        // other type, the collect types included, returns false.
        return bType == BlockType.cookie1 || bType == BlockType.cookie2 ||
               bType == BlockType.cookie3 || bType == BlockType.cookie4 ||
               bType == BlockType.cookie5 || bType == BlockType.stone ||
               bType == BlockType.blueIce || bType == BlockType.iceLeafs ||
               bType == BlockType.mysteryItem;
    }

    public static bool IscollectType(BlockType bType)
    {
        return bType == BlockType.collect2 ||
               bType == BlockType.collect3;
    }

    public static int GetPlayerTotalStarsNumber()
    {
        int result = 0;
        // Stars are summed over consecutive levels from 1 and the loop stops at the first level
        // whose star data is -1; stars 3, 2, -1, 3 give 5.
        for (int i = 1; i <= GD()._levelDataList.item.Count; i++)
        {
            var star = SV().GetStarData(i);
            if (star != -1)
            {
                result += star;
            }
            else
            {
                break;
            }
        }
        return result;
    }

    public static int GetPlayerLevelProgress()
    {
        int result = 0;
        // Returns the last level of the unbroken run from level 1 whose star data is not -1; stars
        // 3, 0, -1 give 2, and -1 on level 1 gives 0.
        for (int i = 1; i <= GD()._levelDataList.item.Count; i++)
        {
            var star = SV().GetStarData(i);
            if (star != -1)
            {
                result = i;
            }
            else
            {
                break;
            }
        }
        return result;
    }

    public static string ConverCountryStr(string country)
    {
        var result = country;
        // RegionInfo takes a region name or code, so "US" gives "United States"; any input it
        // rejects with an exception is returned unchanged.
        try
        {
            var region = new System.Globalization.RegionInfo(result);
            result = region.EnglishName;
        }
        catch
        {
            //pass
        }
        return result;
    }

    public static string CheckAndGetStr(string key, Dictionary<string, object> data)
    {
        var result = string.Empty;
        // A missing key gives an empty string instead of an exception.
        if (data.ContainsKey(key))
        {
            result = data[key].ToString();
        }
        return result;
    }

    public static void AvatarProcess(Image avatarImg, Dictionary<string, object> data, int avatarId)
    {
        // The default avatar is set at once. Then a "wechatImg" link, or else an "fb" id, is used
        // to request a picture, which replaces the default only when the callback delivers a
        // non-null sprite to an image that still exists.
        avatarImg.sprite = GD().GetAvatarSprite(avatarId);

        if (data.ContainsKey("wechatImg"))
        {
            var iconLink = data["wechatImg"].ToString();
            SM().GetWechatAvatarSP(sp =>
            {
                if (avatarImg != null && sp != null)
                {
                    avatarImg.sprite = sp;
                }
            }, iconLink);
        }
        else if (data.ContainsKey("fb"))
        {
            var fid = data["fb"].ToString();
            GS().GetFacebookAvatarSPByFID(sp =>
            {
                if (avatarImg != null && sp != null)
                {
                    avatarImg.sprite = sp;
                }
            }, fid, false);
        }
    }

    public static String GetAppName()
    {
        I2.Loc.LocalizedString appName = "Ball Match Quest";
        return appName;
    }

    public static String MyIdNumberIsStrEn()
    {
        return "My ID number is ";
    }

    public static String MyIdNumberIsStrCn()
    {
        return "我的ID号是：";
    }

    public static string GetNumbers(string input)
    {
        // Keeps, in order, only the characters char.IsDigit accepts, so "a1b23" gives "123";
        // non-ASCII decimal digits also pass.
        return new string(input.Where(char.IsDigit).ToArray());
    }
}
