/// <summary>
/// World size of one board cell.
/// </summary>
[System.Serializable]
public struct BlockSize
{
    public float width;
    public float height;
}
