/*
 * Serializable holder for one square's SqaureType, which starts at none and is read or changed
 * through Type.
 */
using UnityEngine;

[System.Serializable]
public class SquareData
{
    SqaureType type = SqaureType.none;
    public SquareData()
    {

    }

    public SqaureType Type
    {
        get
        {
            return type;
        }

        set
        {
            type = value;
        }
    }

    void Start()
    {

    }

    void Update()
    {

    }
}
