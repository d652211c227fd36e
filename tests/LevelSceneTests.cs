using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelSceneTests
{
    [Fact]
    public void FirstStartPlaysLevelOneAndDroppedGroupsLand()
    {
        var host = new GameHost(Path.Combine(Path.GetTempPath(), "level-" + System.Guid.NewGuid().ToString("N")), 1);
        host.Wait(2);
        Assert.Null(host.Click("englishPlayBtn"));
        host.Wait(2);
        Assert.Contains("HowToPage1", host.Show());
        for (int i = 0; i < 3; i++) host.Tap(0, 0);   // the how-to pages; the last tap starts its close tween
        host.Wait(1);
        for (int i = 0; i < 5; i++) host.Tap(0, 0);   // the helper's five guide pages
        host.Wait(0.5f);
        Assert.Equal(GamePlayState.GamePlayNormal, GameData.Instance.gamePlayState);

        var gc = GameData.Instance.GameController;
        int moves = gc.CurrentPlayerMoveNum;
        for (int i = 0; i < 3; i++)
        {
            host.Drag(0, 3, 0, -3);   // a fast downward swipe drops the group
            host.Wait(1);
        }
        Assert.Equal(moves - 3, gc.CurrentPlayerMoveNum);
        string board = host.Show();
        Assert.Contains("moves " + (moves - 3), board);
        Assert.Contains(board.Split('\n'), l => l.StartsWith(" 1 |") && l.Any(c => c >= 'A' && c <= 'G'));
        Engine.Quit();
    }
}
