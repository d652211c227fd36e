using UnityEngine;

public enum PanelNames
{
    WinPanel,
    GiftPanel,
}

// Opens prefabs under a parent and hides panels, found as the active objects named after the panel.
public class UIManager
{
    private static UIManager _instance;

    public static UIManager Instance()
    {
        if (_instance == null)
        {
            _instance = new UIManager();
        }
        return _instance;
    }

    public void PopUpPanel(PanelNames panel)
    {
        foreach (Transform t in Object.FindObjectsOfType<Transform>())
        {
            if (t.name == panel.ToString())
            {
                t.gameObject.SetActive(false);
            }
        }
    }

    public GameObject PushOrCreateGO(GameObject prefab, Transform parent)
    {
        return Object.Instantiate(prefab, parent);
    }
}
