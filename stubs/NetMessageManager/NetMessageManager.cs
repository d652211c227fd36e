// Stand-in for the game-server message client of another framework: each call is only logged.
using UnityEngine;

public class NetMessageManager
{
    private static NetMessageManager _instance;

    public static NetMessageManager Instance()
    {
        if (_instance == null)
        {
            _instance = new NetMessageManager();
        }
        return _instance;
    }

    public void CG_RelationRequestAndGifts() { Debug.Log("NetMessageManager.CG_RelationRequestAndGifts"); }
    public void CG_GetRequestToGive() { Debug.Log("NetMessageManager.CG_GetRequestToGive"); }
    public void CG_CollectFriendGifts() { Debug.Log("NetMessageManager.CG_CollectFriendGifts"); }
    public void CG_DelegateRequest() { Debug.Log("NetMessageManager.CG_DelegateRequest"); }
    public void CG_EndlessRecord() { Debug.Log("NetMessageManager.CG_EndlessRecord"); }
    public void CG_RecordUserCurLevel() { Debug.Log("NetMessageManager.CG_RecordUserCurLevel"); }
    public void CG_GM_Setting() { Debug.Log("NetMessageManager.CG_GM_Setting"); }
}
