/*
 * Enums for Unity Analytics events and tracker triggers. Each member has an explicit integer, so
 * stored or sent numbers do not depend on declaration order.
 */
namespace UnityEngine.Analytics.Experimental
{
    public enum AcquisitionSource
    {
        None = 0,
        Store = 1,
        Earned = 2,
        Promotion = 3,
        Gift = 4,
        RewardedAd = 5,
        TimedReward = 6,
        SocialReward = 7,
    }

    public enum AcquisitionType
    {
        /// <summary>
        /// Same names and values as StoreType (Soft 0, Premium 1), so an int cast between them maps
        /// each member to its namesake.
        /// </summary>
        Soft = 0,
        Premium = 1,
    }

    /// <summary>
    /// Facebook is 2 here but 1 in SocialNetwork, so converting between these two by int gives the
    /// wrong member.
    /// </summary>
    public enum AuthorizationNetwork
    {
        None = 0,
        Internal = 1,
        Facebook = 2,
        Twitter = 3,
        Google = 4,
        GameCenter = 5,
    }

    public enum ShareType
    {
        None = 0,
        TextOnly = 1,
        Image = 2,
        Video = 3,
        Invite = 4,
        Achievement = 5,
    }

    public enum SocialNetwork
    {
        None = 0,
        Facebook = 1,
        Twitter = 2,
        Instagram = 3,
        GooglePlus = 4,
        Pinterest = 5,
        WeChat = 6,
        Weibo = 7,
        QQ = 8,
        Zhihu = 9,
        VK = 10,
        OK_ru = 11,
    }

    public enum StoreType
    {
        Soft = 0,
        Premium = 1,
    }
}

namespace UnityEngine.Analytics.Experimental.Tracker
{
    /// <summary>
    /// None is 2 here rather than 0, so a default TriggerBool is All.
    /// </summary>
    public enum TriggerBool
    {
        All = 0,
        Any = 1,
        None = 2,
    }

    public enum TriggerLifecycleEvent
    {
        None = 0,
        Awake = 1,
        Start = 2,
        OnEnable = 3,
        OnDisable = 4,
        OnApplicationPause = 5,
        OnApplicationUnpause = 6,
        OnDestroy = 7,
    }

    /// <summary>
    /// Numbering runs 0 to 7 in declaration order, and the two between operators are 6 and 7.
    /// </summary>
    public enum TriggerOperator
    {
        Equals = 0,
        DoesNotEqual = 1,
        IsGreaterThan = 2,
        IsGreaterThanOrEqualTo = 3,
        IsLessThan = 4,
        IsLessThanOrEqualTo = 5,
        IsBetween = 6,
        IsBetweenOrEqualTo = 7,
    }

    public enum TriggerType
    {
        Lifecycle = 0,
        External = 1,
        Timer = 2,
        ExposedMethod = 3,
    }
}
