/*
 * Holds two ghost block references, and in Awake looks up the scene's GameController, replacing
 * any value set in the inspector.
 */
using UnityEngine;

public class GhostGroup : MonoBehaviour
{
    public GameObject ghostGroupBlock1;
    public GameObject ghostGroupBlock2;

    public GameController _gameController;

    private void Awake()
    {
        _gameController = FindObjectOfType<GameController>();
    }
}
