/// <summary>
/// Shared enums, small interfaces and constant classes. Most enums use implicit ordinals from 0, so
/// inserting or reordering members shifts the integers other code stores or uses, such as the
/// BlockType keys in DotArray's name table.
/// </summary>
public enum BlockType
{
    type1,
    type2,
    type3,
    type4,
    type5,
    type6,
    type7,
    cookie1,
    cookie2,
    cookie3,
    stone,
    collect2,
    collect3,
    /// <summary>
    /// Ordinal 13. DotArray.SKDotString uses this and the cookie ordinals (7, 8, 9, 18, 19) as
    /// lookup keys, so moving members changes those keys.
    /// </summary>
    random,
    empty,
    none,
    blueIce,
    iceLeafs,
    cookie4,
    cookie5,
    mysteryItem,
}

public enum BoosterType
{
    BoosterType_Hammer,
    BoosterType_Switch,
    BoosterType_MoreGroup,
    BoosterType_RandomBoom,
    BoosterType_BlueCandy,
    BoosterType_KeepPanel,
    BoosterType_MagicCandy,
    BoosterType_BlockFallSlow,
    BoosterType_None,
    /// <summary>
    /// Alias with value 0, so Hammer and Aidman compare equal and cannot both be case labels in one
    /// switch.
    /// </summary>
    BoosterType_Aidman = BoosterType_Hammer,
}

public enum ConectFacebookState
{
    Connecting,
    Success,
    Failed,
}

public enum DeviceType
{
    Iphone6,
    IphoneX,
    Ipad,
}

public enum GamePlayState
{
    GamePlayNormal,
    LevelComplete,
    InHappyTime,
    LevelFailed,
    PendingLevelFailed,
    Pause,
    OutRange,
    usingBooster,
    PlayingBoosterEffect,
    prepare,
}

public enum GroupState
{
    stay,
    preview,
    start,
}

public enum GroupType
{
    groupType1,
    groupType2,
    groupType3,
}

internal interface IBoard
{
    void SetText(string str);
    string GetText();
}

public interface IMapProgressManager
{
    int LoadLevelStarsCount(int level);
    void SaveLevelStarsCount(int level, int starsCount);
    void ClearLevelProgress(int level);
}

/// <summary>
/// Shares ice through ice6 (0 to 3) with SqaureType, but none is 6 here and 4 there. An int cast
/// between the two is right only for the first four members.
/// </summary>
public enum IceType
{
    ice,
    ice4,
    ice5,
    ice6,
    coverBubble,
    coverChoco,
    none,
    coverDoubleBubble,
}

public static class InAppPurchaseID
{
    /// <summary>
    /// Store product identifiers. As consts they are copied into calling code at compile time, so
    /// changing one needs callers rebuilt.
    /// </summary>
    public const string Coin1 = "com.talrezo.coin1";
    public const string Coin2 = "com.talrezo.coin2";
    public const string Coin3 = "com.talrezo.coin3";
    public const string Coin4 = "com.talrezo.coin4";
    public const string Coin5 = "com.talrezo.coin5";
    public const string Coin6 = "com.talrezo.coin6";
}

public static class InAppPurchaseNumber
{
    /// <summary>
    /// Pairs with InAppPurchaseID only through the matching member names Coin1 to Coin6.
    /// </summary>
    public const int Coin1 = 60;
    public const int Coin2 = 135;
    public const int Coin3 = 275;
    public const int Coin4 = 575;
    public const int Coin5 = 1475;
    public const int Coin6 = 3125;
}

public enum LevelType
{
    TargetSore,
    IceBreak,
    CollectModel,
}

public enum MessageCellTpey
{
    give,
    ask,
}

public enum PlayerGuideType
{
    First,
    keepPanelUnlocked,
    keepGuideUnlocked,
    magicCandyUnlocked,
    blockFallSlowUnlocked,
    hammerUnlocked,
    swithcUnlocked,
    moreMoveUnlocked,
    tigerUnlocked,
    blueCandyUnlocked,
    boomGuideUnlocked,
    starGuideUnlocked,
    crossGuideUnloced,
    collect,
    /// <summary>
    /// Shares value 0 with First, so the two cannot be told apart at runtime.
    /// </summary>
    helpBtnTeach = 0,
}

public enum SqaureType
{
    ice,
    ice4,
    ice5,
    ice6,
    none,
}

public enum StarsType
{
    Separated,
    Solid,
}

public enum TranslationType
{
    Teleportation,
    Walk,
}
