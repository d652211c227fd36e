using System.Collections;
using UnityEngine;

// A cell of the gifts panel (MessagePanel.Gifts): collects a gift or gives back what a friend asked for.
public class MessageCellMgr : MonoBehaviour
{
    public GameObject otherMessageNode;
    public MessageCellTpey type;
    public MessageData messageData;
    public MessagePanel panel;

    public IEnumerator ClickCellButton()
    {
        if (messageData == null)
        {
            yield break;
        }
        if (messageData.item == Item.RequestLives)
        {
            NetMessageManager.Instance().CG_DelegateRequest();
        }
        else
        {
            NetMessageManager.Instance().CG_CollectFriendGifts();
        }
        gameObject.SetActive(false);
        yield return null;
        Destroy(gameObject);
    }
}
