/*
 * Shows the listed objects while this renderer is visible to a camera and hides them otherwise.
 * Start hides them until the first visibility callback.
 */
using UnityEngine;

public class AutoHideScript : MonoBehaviour
{
	public GameObject[] hideObjArr;
	// Use this for initialization
	void Start()
	{
		OnBecameInvisible();
	}

	void OnBecameVisible()
	{
		foreach (var item in hideObjArr)
		{
			item.SetActive(true);
		}
	}

	void OnBecameInvisible()
	{
		foreach (var item in hideObjArr)
		{
			item.SetActive(false);
		}
	}

	// Update is called once per frame
	void Update()
	{

	}
}
