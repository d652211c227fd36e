// The music and sound switches, kept in the save (GameSaveData.isMuteBGM / isMuteSXF).
public class PlayerSetting
{
    private static PlayerSetting _instance;
    /// <summary>
    /// Held only in this object, not in the save, so it starts false on each run.
    /// </summary>
    public bool constantIsEndless;

    public static PlayerSetting Instance()
    {
        if (_instance == null)
        {
            _instance = new PlayerSetting();
        }
        return _instance;
    }

    /// <summary>
    /// The inverse of the BGM mute flag, so setting true unmutes; reads and writes go straight to
    /// the save.
    /// </summary>
    public bool constantMusic
    {
        get { return !BGMController.Instance().isMute; }
        set { BGMController.Instance().isMute = !value; }
    }

    public bool constantSFX
    {
        get { return !SFXController.Instance().isMute; }
        set { SFXController.Instance().isMute = !value; }
    }
}

public class BGMController
{
    private static BGMController _instance;

    public static BGMController Instance()
    {
        if (_instance == null)
        {
            _instance = new BGMController();
        }
        return _instance;
    }

    public bool isMute
    {
        get { return Helper.SV().isMuteBGM; }
        set
        {
            // Only a change is written, and only then is the music restarted, so setting the same
            // value twice does not restart it.
            if (Helper.SV().isMuteBGM != value)
            {
                Helper.SV().isMuteBGM = value;
                Helper.GD().RestartBGM();
            }
        }
    }
}

public class SFXController
{
    private static SFXController _instance;

    public static SFXController Instance()
    {
        if (_instance == null)
        {
            _instance = new SFXController();
        }
        return _instance;
    }

    public bool isMute
    {
        // Unlike music, a change here is written without restarting anything.
        get { return Helper.SV().isMuteSXF; }
        set { Helper.SV().isMuteSXF = value; }
    }
}
