using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One level button on the map: its number, the stars won and whether it is locked. Its Button calls
/// LevelBtnClick.
/// </summary>
public class MapLevel : MonoBehaviour
{
    public int Number;
    public int StarsCount;
    public bool IsLocked;
    public Text numberTx;
    public GameObject[] starArr;
    public GameObject lockIcon;

    public void UpdateState(int number, int starsCount, bool isLocked)
    {
        Number = number;
        StarsCount = starsCount;
        IsLocked = isLocked;
        numberTx.text = number.ToString();
        for (int i = 0; i < starArr.Length; i++)
        {
            starArr[i].SetActive(!isLocked && i < starsCount);
        }
        lockIcon.SetActive(isLocked);
    }

    public void LevelBtnClick()
    {
        LevelsMap.OnLevelClick(this);
    }
}
