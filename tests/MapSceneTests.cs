using System.IO;
using Xunit;

public class MapSceneTests
{
    [Fact]
    public void TappingALevelOnTheMapOpensItsPopupWithTheGoal()
    {
        string dir = Path.Combine(Path.GetTempPath(), "map-" + System.Guid.NewGuid().ToString("N"));
        new GameHost(dir, 1).Quit(); // the first start saves; Play on a later start opens the Map
        var host = new GameHost(dir, 1);
        host.Wait(2);
        host.Run("click englishPlayBtn");
        host.Wait(2);
        host.Run("click Level1");
        string shown = host.Show();
        Assert.Contains("scene: Map", shown);
        Assert.Contains("panels: LevelSelectedPopup, GameStartGoalPanel", shown);
        Assert.Contains("levelNumTx: 1", shown);
        Assert.Contains("targetScoreTx: 1000", shown);
        host.Quit();
    }
}
