using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The result labels a goal counter animates at the end of a level, and the line they fly to.
/// </summary>
public class GoalBlockResultPanel : MonoBehaviour
{
    public Text _localCountLbl;
    public Text _countLbl;
    public Text _endCountLbl;
    public Transform _topLineTran;
}
