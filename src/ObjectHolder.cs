/*
 * Invokes OnDisableAct, if assigned, whenever this component is disabled.
 */
using UnityEngine;

public class ObjectHolder : MonoBehaviour
{
    public System.Action OnDisableAct;

    void OnDisable()
    {
        if (OnDisableAct != null)
        {
            OnDisableAct();
        }
    }
    void OnDestroy()
    {
    }
}
