using UnityEngine;
using UnityEngine.UI;

public class MessageCell : MonoBehaviour
{
    //share by every message cell
    public Text senderTx;
    public Toggle toggleBtn;
    public Image avatarImg;
    public MessageCellTpey type;


    public string senderFID;//发送者facebook id
    public string requsetID;//消息id 若长度为0 则为服务器推送的消息
}
