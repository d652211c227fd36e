/// <summary>
/// Game-wide constants. The values are the project's own choice: the fewest blocks that clear, the fewest
/// that merge into a special block, and the jump powers of the three result labels' tweens.
/// </summary>
public static class GameConstant
{
    public const int kWinItemMinNumber = 3;
    public const int kWinItemMinMerge = 4;
    public static readonly float[] easeJumpPower = { 500f, 600f, 700f };
}
