/// <summary>
/// Lazily created single instance whose two public fields start from GameConstant values and can be
/// changed by any caller.
/// </summary>
public class GlobalDataManager
{
	static private GlobalDataManager _instance;

	public int _winItemMinNumber = GameConstant.kWinItemMinNumber;
	public int _winItemMinMerge = GameConstant.kWinItemMinMerge;


	static public GlobalDataManager Instance()
	{
		if (_instance == null)
		{
			_instance = new GlobalDataManager ();
		}
		return _instance;
	}
}
