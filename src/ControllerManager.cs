/*
 * At Start, registers the master canvas's UIController on GameData and adds one controller
 * component chosen by level type: collect and target-score levels get their own controllers, and
 * any other type gets the base GameController.
 */
using UnityEngine;
public class ControllerManager : MonoBehaviour {
    public GameObject masterCanvas;
    void Awake(){
    }
	// Use this for initialization
	void Start () {
        GameData.Instance.UiController =  masterCanvas.GetComponent<UIController>();
		switch(GameData.SD().type){
		case  LevelType.CollectModel:
			GameData.Instance.GameController = gameObject.AddComponent<CollectGameController> ();
			break;
		case LevelType.TargetSore:
			GameData.Instance.GameController = gameObject.AddComponent<TargetScoreGameController> ();
			break;
		default:
			GameData.Instance.GameController = gameObject.AddComponent<GameController> ();
			break;
		}
	}
	
	public void TestButtonClick(){
		// Reads the _gameController field rather than the GameController property that Start
		// assigns.
		GameData.Instance._gameController.TestButtonClick();
	}

}
