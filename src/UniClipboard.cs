// The clipboard. Its board keeps the text in memory; the host plays the system clipboard.
public static class UniClipboard
{
    private static IBoard board = new MemoryBoard();

    public static void SetText(string str)
    {
        board.SetText(str);
    }

    public static string GetText()
    {
        return board.GetText();
    }
}

internal class MemoryBoard : IBoard
{
    private string text = string.Empty;

    public void SetText(string str)
    {
        text = str;
    }

    public string GetText()
    {
        return text;
    }
}
