using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

#if UNITY_EDITOR
using UnityEditor;
#endif
using System.Linq;
using System.IO;
using GameSparks.Core;
using System.Text.RegularExpressions;
using UnityEngine.SceneManagement;
using Ricimi;

[System.Serializable]
public class ArrayInt
{
    public int[] data;
}

[System.Serializable]
public class ArrayIntInt
{
    public ArrayInt[] dataUnit;
}

[System.Serializable]
public class ArrayText
{
    public Text[] data;
}

public class GameSaveData
{

    public int dataVersion = 1;
    public string playLocalName;
    public string playerFacebookName = string.Empty;
    public string uid;
    public string userID = string.Empty;
    public string localFid = string.Empty;
    public float appVersion;
    public int avatarID;
    public Dictionary<int, int> starData;
    public Dictionary<int, int> HighScoreData;
    public Dictionary<int, int> boostDic;
    public Dictionary<int, bool> boostCheckRecordDic;
    public Dictionary<int, bool> starRewardGetDic;
    public Dictionary<int, bool> showPlayerGuideRecordDic;
    public Dictionary<string, bool> friendLifeSendRecordDic;
    public Dictionary<string, bool> friendLifeReceiveRecordDic;

    public int coinNum;
    public int lifeNum;
    public double oldtime;
    public float liveCountDownTime;
    public uint localTime;

    public bool isSpinWheelEnable;
    public bool isMuteSXF = false;
    public bool isMuteBGM = false;

    public int localReviewTime;
    public bool isFirstPlay;
    public bool isClickAd;

    public bool isWechatLogin;
    public string wechatImgURL;
    public string wechatOpenId;
    public string wechatName;

    public int userIdNumber;

    public bool isCoinShopShareToWechat;
    public bool isSharePlayOnClose;

    public GameSaveData()
    {
        starData = new Dictionary<int, int>();
        HighScoreData = new Dictionary<int, int>();
        boostDic = new Dictionary<int, int>();
        boostCheckRecordDic = new Dictionary<int, bool>();
        starRewardGetDic = new Dictionary<int, bool>();
        showPlayerGuideRecordDic = new Dictionary<int, bool>();
        friendLifeSendRecordDic = new Dictionary<string, bool>();
        friendLifeReceiveRecordDic = new Dictionary<string, bool>();
    }
    public void SetStarData(int Lv, int star)
    {
        starData[Lv] = star;
    }

    /// <summary>
    /// LvNumber from 1 to N
    /// </summary>
    /// <returns>The star data.</returns>
    /// <param name="lv">Lv number from 1 to N.</param>
    public int GetStarData(int lv)
    {
        int ret = -1;

        if (starData.ContainsKey(lv))
        {
            ret = starData[lv];
        }
        return ret;
    }
    public void DeleteStarData(int lv)
    {

        if (starData.ContainsKey(lv))
        {
            starData.Remove(lv);
        }

    }
    public void SetHighScore(int lv, int highScore)
    {
        HighScoreData[lv] = highScore;
    }

    public int GetHighScore(int lv)
    {
        int ret = -1;

        if (HighScoreData.ContainsKey(lv))
        {
            ret = HighScoreData[lv];
        }
        return ret;
    }
}


public class GameData : MonoBehaviour
{
    public static BlockSize blockSize = new BlockSize() { width = 1.02f, height = 1.02f };
    public static BlockPos maxColumnAndRow = new BlockPos() { column = 12, row = 13 };
    public static int MAX_LIFE_NUM = 5;
    public static int LIFE_REFILL_TIME = 1800;
    private static GameData _instance;

    public static GameData Instance
    {
        get
        {
            return _instance;
        }
    }

    // Contants start
    public const string LEVEL_ASSET_PATH = "Assets/LevelData.asset";

    // Contants end

    // Public const
    public Sprite[] _blockSprites;
    public Sprite[] _blockEffectIconSprites;
    public Sprite[] _IceSprites;

    public LevelDataList _levelDataList;
    int _selectedLevelNum;
    public GamePlayState gamePlayState;
    public GameObject _blockPrefabs, _blockTilePrefabs, _blockEffectIconPrefabs;
    public GameObject[] _groupPrefabArr;
    public GameObject _groupKeepPanelBox, _groupNextPanelBox;

    public int _currentStarNum;


    public GameSparkManager gameSparkManager;

    public ShareSDKLoginManager shareSDKLoginManager;
    public Dictionary<string, Sprite> avatarSpCacheDic;
    public Sprite shareIconSp;

    // Save with local data

    GameSaveData gameSaveData;

    public GameSaveData GameSaveData
    {
        get
        {
            return gameSaveData;
        }
        set
        {
            gameSaveData = value;
            if (saveDataChangeAct != null)
            {
                saveDataChangeAct();
            }
        }
    }

    public Sprite[] avatarArr;


    public bool isTimeCountDown = false;
    public bool isLiveTimeCountDown = false;
    public System.Action lifeNumChangeAct, saveDataChangeAct, boosterNumChangeAct;


    public bool isMapCharacterWalk = false;
    public bool isNextBtnClick = false;

    public void AddMessageData(Dictionary<string, object> dataUnit)
    {
        var data = dataUnit["data"] as Dictionary<string, object>;
        string userId = Helper.CheckAndGetStr("userId", data);
        var summary = dataUnit["summary"].ToString();
        if (string.Equals(summary, "ReceiveLife"))
        {
            Debug.Log("1");
            if (!messageRec.ContainsKey(userId) && !Helper.SV().friendLifeReceiveRecordDic.ContainsKey(userId))
            {

                Debug.Log("2");
                messageRec[userId] = true;
                messageList.Add(dataUnit);

                if (messageDataChangeAct != null)
                {
                    messageDataChangeAct();
                }
            }
        }
        else
        {
            messageList.Add(dataUnit);
            if (messageDataChangeAct != null)
            {
                messageDataChangeAct();
            }
        }
    }

    public void DeleteMessageData(Dictionary<string, object> dataUnit)
    {
        messageList.Remove(dataUnit);
        if (messageDataChangeAct != null)
        {
            messageDataChangeAct();
        }
    }

    public bool isSpinWheelEnable
    {
        set
        {
            if (gameSaveData.isSpinWheelEnable != value)
            {
                gameSaveData.isSpinWheelEnable = value;
                if (spinWheelChangeAct != null)
                {
                    spinWheelChangeAct();
                }
            }
        }
        get
        {
            return gameSaveData.isSpinWheelEnable;
        }
    }

    public int LifeNum
    {
        set
        {
            gameSaveData.lifeNum = value;

            if (gameSaveData.lifeNum < 0)
            {
                gameSaveData.lifeNum = 0;
            }

            if (gameSaveData.lifeNum >= MAX_LIFE_NUM)
            {
                isLiveTimeCountDown = false;
                gameSaveData.liveCountDownTime = 0;
            }

            if (lifeNumChangeAct != null)
            {
                lifeNumChangeAct();
            }

            if (gameSaveData.lifeNum < MAX_LIFE_NUM)
            {
                StartLiveCountDown(1);
            }
        }
        get
        {
            return gameSaveData.lifeNum;
        }
    }

    public GameController _gameController;
    public GameController GameController
    {
        get
        {
            if (!_gameController)
            {
                _gameController = FindObjectOfType<GameController>();
            }
            return _gameController;
        }
        set
        {
            _gameController = value;
        }
    }

    public void StartCountDown(double time)
    {
        if (!isTimeCountDown)
        {
            LifeCountDownWork(time);
            gameSaveData.oldtime = time;
            isTimeCountDown = true;
        }
    }

    public void ReStartCountDown(double time)
    {
        isTimeCountDown = false;
        StartCountDown(time);
    }

    void LifeCountDownWork(double newTime)
    {
        double timeOffset = newTime - gameSaveData.oldtime;

        if (timeOffset > 0)
        {
            gameSaveData.liveCountDownTime += (float)timeOffset;
            StartLiveCountDown(gameSaveData.liveCountDownTime);
        }
    }


    public void StartLiveCountDown(float time)
    {
        if (!isLiveTimeCountDown && gameSaveData.lifeNum < MAX_LIFE_NUM)
        {
            isLiveTimeCountDown = true;
            gameSaveData.liveCountDownTime = time;
        }
    }

    public void UnlockBoosterWithLevel(int lvNum)
    {
        BoosterType boosterType = BoosterType.BoosterType_None;
        int boosterNum = -1;
        switch (lvNum)
        {
            case 7:
                boosterType = BoosterType.BoosterType_Hammer;
                boosterNum = 4;
                break;
            case 10:
                boosterType = BoosterType.BoosterType_KeepPanel;
                boosterNum = 4;
                break;
            case 12:
                boosterType = BoosterType.BoosterType_Switch;
                boosterNum = 4;
                break;
            case 2:
                boosterType = BoosterType.BoosterType_MagicCandy;
                boosterNum = 9;
                break;

            case 16:
                boosterType = BoosterType.BoosterType_MoreGroup;
                boosterNum = 4;
                break;
            case 18:
                boosterType = BoosterType.BoosterType_RandomBoom;
                boosterNum = 2;
                break;
            case 20:
                boosterType = BoosterType.BoosterType_BlueCandy;
                boosterNum = 2;
                break;
            case 22:
                boosterType = BoosterType.BoosterType_BlockFallSlow;
                boosterNum = 4;
                break;
        }
        if (boosterType != BoosterType.BoosterType_None)
        {
            UnlockBooster(boosterType, boosterNum);
        }
    }

    public void UnlockBooster(BoosterType bType, int bNum)
    {
        if (GetBoosterNumByType(bType) == -1)
        {
            SetBoosterNumByType(bType, bNum);
        }
    }

    void Update()
    {
        if (isTimeCountDown)
        {
            gameSaveData.oldtime += Time.deltaTime;
        }
        if (isLiveTimeCountDown)
        {
            gameSaveData.liveCountDownTime += Time.deltaTime;
            if (gameSaveData.liveCountDownTime >= LIFE_REFILL_TIME)
            {
                int refillNum = (int)gameSaveData.liveCountDownTime / LIFE_REFILL_TIME;
                LifeNum = Mathf.Min(gameSaveData.lifeNum + refillNum, MAX_LIFE_NUM);
                if (gameSaveData.lifeNum < MAX_LIFE_NUM)
                {
                    gameSaveData.liveCountDownTime = gameSaveData.liveCountDownTime % LIFE_REFILL_TIME;

                }
                else
                {
                    gameSaveData.lifeNum = MAX_LIFE_NUM;
                    gameSaveData.liveCountDownTime = 0;
                    isLiveTimeCountDown = false;
                }
            }
        }
    }

    public int SelectedLevelNum
    {
        set
        {
            _selectedLevelNum = value;
            if (_levelDataList == null)
            {
                Debug.Log("Level Data is null");
            }
            _seletedLvdata = _levelDataList.item[_selectedLevelNum - 1];
            int newMovesNum = RemoteSettings.GetInt("Level_" + _selectedLevelNum);
            if (newMovesNum > 0)
            {
                _seletedLvdata.levelMoveNum = newMovesNum;
            }

        }

        get
        {
            return _selectedLevelNum;
        }
    }

    LevelUnitData _seletedLvdata;
    public LevelUnitData selectedLvdata
    {
        get
        {
            return _seletedLvdata;
        }
    }

    public PlayerData playerData;

    public static LevelUnitData SD()
    {
        return Instance.selectedLvdata;
    }

    public Sprite[] boosterSpArr;
    public string[] boosterNameStrArr;
    public string[] boosterLockDesCriptStrArr;
    public string[] boosterDesCriptStrArr;
    public ArrayIntInt[] boosterShopDataArr;


    public UIController UiController;
    bool isInit = false;

    void Awake()
    {
        if (_instance && _instance != this || isInit)
        {
            Destroy(this.gameObject);
        }
        else
        {
            string ratio = Camera.main.aspect.ToString("F2");
            if (string.Equals(ratio, "0.56"))
            {
                deviceType = DeviceType.Iphone6;
            }
            else if (string.Equals(ratio, "0.75"))
            {
                deviceType = DeviceType.Ipad;
            }
            else if (string.Equals(ratio, "0.46"))
            {
                deviceType = DeviceType.IphoneX;
            }

            avatarSpCacheDic = new Dictionary<string, Sprite>();

            Application.targetFrameRate = 60;

            InitGameSaveData();
            playerData = new PlayerData();

            gameSparkManager = new GameSparkManager();
            shareSDKLoginManager = new ShareSDKLoginManager();

            StartCountDown(Helper.GetLocalTime());
            if (PlayerPrefs.HasKey("LevelTestNum"))
            {
                gameSparkManager.InitManager();
                SelectedLevelNum = PlayerPrefs.GetInt("LevelTestNum");
                SceneManager.LoadScene("Level");
                PlayerPrefs.DeleteKey("LevelTestNum");
                PlayerPrefs.Save();

            }
            else
            {
                _selectedLevelNum = Helper.DEFAULT_LEVEL_SELECTED_NUM;
            }
            if (string.Equals(I2.Loc.LocalizationManager.CurrentLanguage, "Chinese (Simplified)"))
            {
                isChinese = true;
            }
            else
            {
                isChinese = false;
            }
            _instance = this;

            DontDestroyOnLoad(this.gameObject);


        }
        Application.logMessageReceived += OnLogExcetion;
    }

    void OnDisable()
    {
        Application.logMessageReceived -= OnLogExcetion;
    }

    public static bool Crash()
    {
        return Crash();
    }

    static void OnLogExcetion(string _message, string _stackTrace, LogType _logType)
    {

        if (_logType == LogType.Exception && Application.isEditor)
        {
            Debug.Break();
        }
    }


    public void Start()
    {
        inAppPurchaser = new Purchaser();
        inAppPurchaser.Init();
    }

    void OnApplicationQuit()
    {
        SaveGameData();
        PlayerPrefs.Save();
    }

    bool isPause = false;
    System.DateTime lastPauseTime;

    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            if (!isPause)
            {
                isPause = true;
                lastPauseTime = System.DateTime.Now;
                isLiveTimeCountDown = false;
                isTimeCountDown = false;
            }
        }
        SaveGameData();
        ClearNotification();
        ScheduleLocalNotification();

    }

    void OnApplicationFocus(bool focus)
    {
        if (focus)
        {
            if (isPause)
            {
                isPause = false;
                System.TimeSpan offsetTime = System.DateTime.Now - lastPauseTime;
                double newTime = gameSaveData.oldtime + offsetTime.TotalSeconds;
                StartCountDown(newTime);
            }
        }
    }

    public void ScheduleLocalNotification()
    {

        I2.Loc.LocalizedString firstMsg;
        double scheduleTime = 0;
        if (gameSaveData.lifeNum < MAX_LIFE_NUM)
        {
            firstMsg = (I2.Loc.LocalizedString)"Your lives is full, let's play";
            scheduleTime = (MAX_LIFE_NUM - gameSaveData.lifeNum) * LIFE_REFILL_TIME;
        }
        else
        {
            firstMsg = (I2.Loc.LocalizedString)"Miss you so much, let's play";
            scheduleTime = 60 * 60 * 24;
        }

    }



    public void ClearNotification()
    {
    }

    public void SaveGameData()
    {
        gameSaveData.dataVersion++;
        string rawData = Newtonsoft.Json.JsonConvert.SerializeObject(gameSaveData);
        string encryptedData = Crypt.Encrypt(rawData);
        File.WriteAllText(Helper.GetSaveDataPath(), encryptedData);
        File.WriteAllText(Helper.GetBakSaveDataPath(), encryptedData);

        var readBackData = File.ReadAllText(Helper.GetSaveDataPath());
        var decryptedData = Crypt.Decrypt(readBackData);

    }



    public void InitGameSaveData()
    {
        if (File.Exists(Helper.GetSaveDataPath()))
        {
            ProcessData(Helper.GetSaveDataPath());
        }
        else if (File.Exists(Helper.GetBakSaveDataPath()))
        {
            ProcessData(Helper.GetBakSaveDataPath());
        }

        if (gameSaveData == null)
        {
            isFirstPlay = true;
            gameSaveData = new GameSaveData();
            isJumpToGamePlay = true;
            // Init game data.
            string uid = UnityEngine.Random.Range(0, 100000).ToString();
            gameSaveData.uid = uid;
            PlayerPrefs.SetString("uid5", Crypt.Encrypt(uid));
            int avartarIDNum = UnityEngine.Random.Range(0, 13);

            string playerName = "Player" + Helper.AvatarIDSeparator + avartarIDNum;


            gameSaveData.avatarID = avartarIDNum;
            gameSaveData.playLocalName = playerName;
            gameSaveData.lifeNum = MAX_LIFE_NUM;
        }
    }

    void ProcessData(string path, bool isBak = false)
    {

        var readBackData = File.ReadAllText(path);
        try
        {
            var decryptedData = Crypt.Decrypt(readBackData);
            var sd = Newtonsoft.Json.JsonConvert.DeserializeObject<GameSaveData>(decryptedData);
            if (PlayerPrefs.HasKey("uid5"))
            {
                string savedUid = Crypt.Decrypt(PlayerPrefs.GetString("uid5"));
                if (int.Parse(sd.uid) == int.Parse(savedUid))
                {
                    gameSaveData = sd;
                    Debug.Log("uid match");
                }
                else
                {
                    if (!isBak)
                    {
                        ProcessData(Helper.GetBakSaveDataPath(), true);

                        Debug.Log("uid not match");
                    }
                }
            }
        }
        catch
        {
            Debug.Log("error");
            if (!isBak)
            {
                Debug.Log("error go back");
                ProcessData(Helper.GetBakSaveDataPath(), true);
            }
        }
    }

    public Coroutine DoActionWithDelay(float delay, System.Action act)
    {
        if (this != null)
        {
            return StartCoroutine(ActionWithDelay(delay, act));
        }
        else
        {
            return null;
        }
    }

    public IEnumerator ActionWithDelay(float delay, System.Action act)
    {
        yield return new WaitForSeconds(delay);
        act();
    }

    public Coroutine DoActionAfterExist(System.Func<bool> exist, System.Action act)
    {
        return StartCoroutine(ActionAfterExist(exist, act));
    }

    public IEnumerator ActionAfterExist(System.Func<bool> exist, System.Action act)
    {
        yield return new WaitUntil(exist);
        act();
    }

    public Sprite GetAvatarSpByID(int id)
    {
        Sprite ret = null;

        if (avatarArr.Length > id)
        {
            ret = avatarArr[id];
        }
        return ret;
    }

    public string GetPlayerRealLocalName(string name)
    {

        string ret = "Player";
        if (name.Contains(Helper.AvatarIDSeparator))
        {
            string[] data = Regex.Split(name, Helper.AvatarIDSeparator, RegexOptions.None);
            if (data.Count() > 0)
            {

                ret = data[0];
            }
        }
        return ret;
    }

    public string GetPlayerRealLocalAvatarID(string name)
    {
        string ret = "1";

        if (name.Contains(Helper.AvatarIDSeparator))
        {
            string[] data = Regex.Split(name, Helper.AvatarIDSeparator, RegexOptions.None);
            if (data.Count() > 1)
            {

                ret = data[1];
            }
        }
        return ret;
    }

    public Sprite GetAvatarSprite(int avatarID)
    {
        Sprite ret = null;
        if (avatarID < avatarArr.Length)
        {
            ret = avatarArr[avatarID];
        }
        else
        {
            ret = avatarArr[0];
        }
        return ret;
    }

    public string GetPlayerLocalAvatarID(string name)
    {
        string ret = "1";
        if (name.Contains(Helper.AvatarIDSeparator))
        {
            string[] data = Regex.Split(name, Helper.AvatarIDSeparator, RegexOptions.None);
            if (data.Count() > 1)
            {

                ret = data[1];
            }
        }
        return ret;
    }

    public int GetBoosterNumByType(BoosterType bType)
    {
        int bIndex = (int)bType;
        int ret = -1;
        if (gameSaveData.boostDic.ContainsKey(bIndex))
        {
            ret = gameSaveData.boostDic[bIndex];
        }
        return ret;
    }

    public void SetBoosterNumByType(BoosterType bType, int bNum)
    {
        int bIndex = (int)bType;
        gameSaveData.boostDic[bIndex] = bNum;


        if (boosterNumChangeAct != null)
        {
            boosterNumChangeAct();
        }
    }

    public bool GetBoosterIsCheckByType(BoosterType bType)
    {
        int bIndex = (int)bType;
        bool ret = false;
        if (gameSaveData.boostCheckRecordDic.ContainsKey(bIndex))
        {
            ret = gameSaveData.boostCheckRecordDic[bIndex];
        }
        return ret;
    }

    public void SetBoosterIsCheckByType(BoosterType bType, bool isCheck)
    {
        int bIndex = (int)bType;
        gameSaveData.boostCheckRecordDic[bIndex] = isCheck;
        if (boosterNumChangeAct != null)
        {
            boosterNumChangeAct();
        }
    }


    public Sprite GetBoosterSpByType(BoosterType bType)
    {
        return boosterSpArr[(int)bType];
    }

    public string GetBoosterNameByType(BoosterType bType)
    {
        return boosterNameStrArr[(int)bType];
    }

    public string GetBoosterDescriptionByType(BoosterType bType)
    {
        return boosterDesCriptStrArr[(int)bType];
    }

    public string GetBoosterLockDescriptionByType(BoosterType bType)
    {
        return boosterLockDesCriptStrArr[(int)bType];
    }

    public ArrayIntInt GetBoosterShopDataByType(BoosterType bType)
    {
        return boosterShopDataArr[(int)bType];
    }

    public System.Action coinNumChangeAct;
    public void SetCoinNum(int num)
    {
        gameSaveData.coinNum = num;

        if (coinNumChangeAct != null)
        {
            coinNumChangeAct();
        }
    }

    public int GetCoinNum()
    {
        return gameSaveData.coinNum;
    }

    public int GetCurrentGetedStarNum()
    {
        int allStarGetedNum = 0;

        List<int> levelStarNumList = gameSaveData.starData.Values.ToList<int>();
        foreach (int levelStarNum in levelStarNumList)
        {
            allStarGetedNum += levelStarNum;
        }
        return allStarGetedNum;
    }

    public int GetTotalLevelStarNum()
    {
        return _levelDataList.item.Count * 3;
    }

    public void CheckClipBoardAddFriend()
    {
        string data = UniClipboard.GetText();
        if (data != null)
        {
            if (data.Length > 0)
            {
                if (data.Contains(Helper.MyIdNumberIsStrCn()) || data.Contains(Helper.MyIdNumberIsStrEn()))
                {
                    string id = Helper.GetNumbers(data);
                    if (id.Length > 0)
                    {
                        if (int.Parse(id) != Helper.SV().userIdNumber)
                        {
                            Helper.GD().isAddFriendFromClipBoard = true;
                            Helper.GD().AddFriendFromClipBoardUserNumber = int.Parse(id);
                            UniClipboard.SetText(string.Empty);
                            Transition.LoadLevel("Map", 0.5f, Color.black);

                        }
                    }
                }
            }
        }
    }
    #region BGM
    public AudioSource BGMOpen;
    public AudioSource BGMPlaying;
    public AudioSourcePlayer audioSourcePlayer;
    public Sprite muteIcon;
    #endregion

    public bool isHideApi = false;
    public bool isOpenAd = false;
    public bool isJumpToGamePlay = false;
    public bool isInGame = false;
    public void PlayBGMOpen()
    {
        if (!gameSaveData.isMuteBGM && !BGMOpen.isPlaying)
        {
            BGMPlaying.Stop();
            BGMOpen.Play();
        }
    }

    public void RestartBGM()
    {
        BGMOpen.Stop();
        BGMPlaying.Stop();

        if (string.Equals(SceneManager.GetActiveScene().name, "Start") || string.Equals(SceneManager.GetActiveScene().name, "Map"))
        {
            PlayBGMOpen();
        }
        else
        {
            PlayBGMPlaying();
        }
    }

    public void PlayBGMPlaying()
    {
        if (!gameSaveData.isMuteBGM && !BGMPlaying.isPlaying)
        {
            BGMOpen.Stop();
            BGMPlaying.Play();
        }
    }

    public bool SendLifeToFriend(string frinedIdsStr)
    {
        bool isAnyNewSend = false;
        string[] friendIds = frinedIdsStr.Split(new char[] { ',' });
        foreach (string friendId in friendIds)
        {
            if (!Helper.SV().friendLifeSendRecordDic.ContainsKey(friendId))
            {
                isAnyNewSend = true;
                Helper.SV().friendLifeSendRecordDic[friendId] = true;
            }
        }
        Helper.GS().SendLifeToFriend(frinedIdsStr);
        return isAnyNewSend;
    }


    public bool isInitAccount = false;
    public bool isChinese = false;
    public bool isAddFriendFromClipBoard = false;
    public int AddFriendFromClipBoardUserNumber = -1;

    public System.Action<bool> setLevelMapClickEnableAct;
    public GameObject loadingTxPrefab;
    public bool isFirstPlay = false;
    #region message panel
    public List<Dictionary<string, object>> messageList;
    public System.Action messageDataChangeAct;
    public Dictionary<string, bool> messageRec = new Dictionary<string, bool>();
    #endregion

    public Dictionary<int, PlayerGuideType> playGuildeSettingData = new Dictionary<int, PlayerGuideType>()
    {
        {1,PlayerGuideType.First},
        {3,PlayerGuideType.collect},
        {7,PlayerGuideType.hammerUnlocked},
        {12,PlayerGuideType.swithcUnlocked},
        {16,PlayerGuideType.moreMoveUnlocked},
        {18,PlayerGuideType.tigerUnlocked},
        {20,PlayerGuideType.blueCandyUnlocked},
        {10,PlayerGuideType.keepGuideUnlocked},
    };
    public Dictionary<int, PlayerGuideType> playGuildeLevelSelectSettingData = new Dictionary<int, PlayerGuideType>(){
        {10,PlayerGuideType.keepPanelUnlocked},
        {2,PlayerGuideType.magicCandyUnlocked},
        {22,PlayerGuideType.blockFallSlowUnlocked},
    };


    #region ShowRewardLabelEffect
    public float ShowRewardLabelTime = 0;
    public int showRewardLabelBlockCnt = 0;
    public int showRewardLabelIndex = 0;
    #endregion

    public System.Action spinWheelChangeAct;
    //00-------------------------------------------------------------
    //Global Varible
    /// <summary>
    /// The deviceType. Now we have iphonex, iphone6 and ipad.
    /// </summary>
    public DeviceType deviceType;

    public int LivesFullPrice = 25;
    public int continuePlayPrice = 25;
    public Purchaser inAppPurchaser;

    public System.Action showBuyCoinPanelCommand;
    public System.Action<BoosterType> showBuyBoosterPanelCommand;
    public System.Action<int> addCurrentMoveCommand;

    public System.Action spawnNextGroupCommand;

    public System.Action<PlayerGuideType> showPlayGuideCommand;
    public System.Action<Block, Vector2> currentUsingBoosterCommand;
    public System.Action<string> showMessageNoticePanelCommand;
    public System.Action currentUsingBoosterCompletedCommand;
    public DialogMessagePanel currentDialogMessagePanel = null;
}
