using System.IO;
using Xunit;

public class StartSceneTests
{
    [Fact]
    public void MenuAppearsAfterTheDeviceLogin()
    {
        string dir = Path.Combine(Path.GetTempPath(), "start-" + System.Guid.NewGuid().ToString("N"));
        var host = new GameHost(dir, 1);
        Assert.DoesNotContain("englishPlayBtn", host.Show());
        host.Wait(2);
        string screen = host.Show();
        Assert.Contains("englishPlayBtn", screen);
        Assert.Contains("facebookBtn", screen);
        Assert.DoesNotContain("Loading...", screen);
        // The id the server stand-in gave this device's account.
        Assert.False(string.IsNullOrEmpty(Helper.SV().userID));
        Assert.Contains(Helper.SV().userID, File.ReadAllText(Path.Combine(dir, "GameSparksUsers.json")));
        Assert.NotEqual(0, Helper.SV().userIdNumber);
        host.Quit();
    }
}
