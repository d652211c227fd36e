/*
 * Holds the image, toggle and index of one avatar choice.
 */
using UnityEngine;
using UnityEngine.UI;
public class ChoiseAvatarCell : MonoBehaviour
{
    public Image avatarImg;
    public Toggle toggleBtn;
    public int index; 
}
