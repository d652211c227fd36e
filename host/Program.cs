// The start: plays Unity's part (scene builders, frames, typed input). Filled in by the host issue.
public static class Program
{
    public static int Main(string[] args)
    {
        return 0;
    }
}
