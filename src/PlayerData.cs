/*
 * Empty class whose constructor does nothing and which holds no data.
 */
using UnityEngine;

public class PlayerData
{
    public PlayerData()
    {
    }
}
