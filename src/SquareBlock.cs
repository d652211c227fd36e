/*
 * Serializable grid cell holding its square data, block data and column/row position, with -1
 * meaning no position given.
 */
using UnityEngine;

[System.Serializable]
public class SquareBlock
{
    public bool isNoneTile;
    public SquareData squareData;
    public BlockData blockData;
    public BlockPos pos;
    public SquareBlock(int col = -1, int row = -1)
    {
        squareData = new SquareData();
        pos = new BlockPos(col, row);
        blockData = new BlockData();
    }

    void Start()
    {

    }

    void Update()
    {

    }
}
