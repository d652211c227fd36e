/*
 * Holds an avatar Image reference set in the Inspector.
 */
using UnityEngine;
using UnityEngine.UI;

public class FriendAvatar : MonoBehaviour {
    public Image avatarImg;
}
