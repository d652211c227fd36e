using UnityEngine;

public static class Utilities
{
    // Destroys at once the children of parent from index startIndex on.
    public static void FastDestroyChildren(Transform parent, int startIndex)
    {
        for (int i = parent.childCount - 1; i >= startIndex; i--)
        {
            Object.DestroyImmediate(parent.GetChild(i).gameObject);
        }
    }
}
