using UnityEngine;

/// <summary>
/// One page of a forced-click tutorial: the button the player must press and the light mask around it.
/// </summary>
public class PlayerGuildeScene : MonoBehaviour
{
    public GameObject needClickBtn;
    public GameObject lightMask;
}
