/*
 * A friend-list row whose content can be dragged left to reveal action buttons. Update ignores
 * input on the player's own row. A press on this row's collider starts tracking, and a horizontal
 * drag shifts cellContainer within the range -maxOffset to 0. A committed drag also disables the
 * parent ScrollRect. On release the row snaps open or closed with a DOTween move.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using DG.Tweening;

public class FriendCell : MonoBehaviour {
	public GameObject[] badgeArr;
    public Text nameTx;
	public Text countryTx;
	public Text starTx;
	public Text levelTx;
    public GameObject lifeSendBtn;
	public GameObject cellContainer;
    public Image avatarImg;
    public GameObject selfBackground;
    public GameObject selfImage;
	public GameObject background;
	public ScrollRect scrollRect;
	bool isTouching;
	Vector3 touchDownPos;
	float maxOffset = 196.8f;
	float containerStartPosX;
    [HideInInspector]
    public string isFacebook;
    [HideInInspector]
    public Action removeFriendAct;
    [HideInInspector]
    public Action sendLifeAct;
	public Text sentTx;
    public GameObject sendLifeBtn;
    [HideInInspector]
    public bool isSelf;
    float offset;
    bool isEnterMove;
    public BoxCollider2D boxCollider;
	Tweener animTweener;
    /// <summary>
    /// Hides every badge, then shows one of the first three for ranks 1 to 3 and the fourth for any
    /// other rank, and writes the number into that badge's rankTx child; badgeArr needs at least
    /// four entries.
    /// </summary>
    public void SetRank(int rank)
    {
        foreach (var a in badgeArr)
            a.SetActive(false);
        var rankBadge = badgeArr[3];
        switch (rank)
        {
            case 1:
                rankBadge = badgeArr[0];
                break;
            case 2:
                rankBadge = badgeArr[1];
                break;
            case 3:
                rankBadge = badgeArr[2];
                break;
        }
        rankBadge.SetActive(true);
        rankBadge.transform.Find("rankTx").GetComponent<Text>().text = rank.ToString();

    }

    void Update()
    {
        if (isSelf)
            return;        
        if (Input.GetMouseButtonDown(0))
        {
			var ray = Camera.main.ScreenPointToRay (Input.mousePosition);
			RaycastHit2D hit = Physics2D.Raycast (ray.origin, ray.direction);
			if (hit.collider != null && hit.collider.gameObject == gameObject) {
				isTouching = true;
				touchDownPos = Input.mousePosition;
				containerStartPosX = cellContainer.transform.localPosition.x;
                isEnterMove = false;
			}
			// A press that misses this row snaps it closed, so tapping anywhere else resets an
			// open row.
			if (!isTouching) {
				offset = 0;
				animTweener = cellContainer.transform.DOLocalMoveX (0, 0.15f);
			}
        }
        if (Input.GetMouseButtonUp(0))
        {
            isTouching = false;
            // Release snaps fully open once the drag passes half the travel (offset over 98.4 with
            // maxOffset at 196.8); otherwise the row snaps closed.
            if (offset > maxOffset / 2f)
            {
				animTweener = cellContainer.transform.DOLocalMoveX (-maxOffset, 0.2f);
			}
			else {
				animTweener = cellContainer.transform.DOLocalMoveX (0, 0.2f);
			}
			scrollRect.enabled = true;
        }
        if (isTouching)
        {
            var offsetY = touchDownPos.y - Input.mousePosition.y;
			var offsetX = touchDownPos.x - Input.mousePosition.x;
			// Horizontal movement counts only while vertical travel stays under 20 pixels, unless
			// the drag has already committed, so vertical list scrolling keeps priority.
			if (Mathf.Abs (offsetY) < 20 || isEnterMove) {
				if (Mathf.Abs (offsetX) > 10) {
					offset = touchDownPos.x - Input.mousePosition.x;
					// Adds the drag to the position at press time, so dragging an already-open row
					// continues from there: a start of -196.8 and an offset of -50 give -146.8.
					cellContainer.transform.localPosition = new Vector3 (-offset + containerStartPosX, cellContainer.transform.localPosition.y);
					if (cellContainer.transform.localPosition.x < -maxOffset) {
						cellContainer.transform.localPosition = new Vector3 (-maxOffset, cellContainer.transform.localPosition.y);
					}
					if (cellContainer.transform.localPosition.x > 0) {
						cellContainer.transform.localPosition = new Vector3 (0, cellContainer.transform.localPosition.y);
					}
					// Past 20 pixels the drag commits: a running snap tween is paused so it does
					// not fight the finger, and the ScrollRect stays disabled until release.
					if (Mathf.Abs (offset) > 20) {
						if (animTweener != null) {
							animTweener.Pause ();
						}
						scrollRect.enabled = false;
                        isEnterMove = true;
					}
				}
			}
            
        }
    }

    /// <summary>
    /// Off-screen rows hide their content and turn off their collider, so the press raycast cannot
    /// hit them.
    /// </summary>
    void OnBecameInvisible(){
		cellContainer.SetActive (false);
        boxCollider.enabled = false;
    }

    void OnBecameVisible(){
		cellContainer.SetActive (true);
        boxCollider.enabled = true;
    }

	public void RemoveFrinedBtnClick(){
        offset = 0;
        animTweener= cellContainer.transform.DOLocalMoveX (0, 0.15f); 
		if(removeFriendAct!=null){
			removeFriendAct ();
		}
	}

    public void SendLifeBtnClick()
    {
       if(sendLifeAct!=null)
        {
            sendLifeAct();
        }
    }

}
