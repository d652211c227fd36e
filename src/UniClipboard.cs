using UnityEngine;

// The clipboard. Its board is the device's clipboard, which Unity offers as GUIUtility.systemCopyBuffer.
public static class UniClipboard
{
    private static IBoard board = new SystemBoard();

    public static void SetText(string str)
    {
        board.SetText(str);
    }

    public static string GetText()
    {
        return board.GetText();
    }
}

internal class SystemBoard : IBoard
{
    public void SetText(string str)
    {
        GUIUtility.systemCopyBuffer = str;
    }

    public string GetText()
    {
        return GUIUtility.systemCopyBuffer;
    }
}
