/*
 * Checks that GameData's save round-trips. Boot resets the engine on a directory, loads a Start
 * scene holding only a tagged main camera and a GameData object, and steps once. Values set then
 * are written when the engine quits, and a second Boot on the same directory reads them back.
 */
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The assembly-wide setting above runs tests one at a time, because every test drives the same
/// static Engine and singletons.
/// </summary>
public class SaveTests
{
    static GameData Boot(string dir)
    {
        Engine.Reset(dir);
        GameData gd = null;
        Engine.RegisterScene("Start", () =>
        {
            var cam = new GameObject("Main Camera");
            cam.tag = "MainCamera";
            cam.AddComponent<Camera>();
            gd = new GameObject("GameData").AddComponent<GameData>();
        });
        Engine.LoadScene("Start");
        Engine.Step();
        return gd;
    }

    [Fact]
    public void GameDataSavesThroughCryptAndReadsBack()
    {
        string dir = Path.Combine(Path.GetTempPath(), "save-" + System.Guid.NewGuid().ToString("N"));
        var gd = Boot(dir);
        // A new save starts with five lives.
        Assert.Equal(5, gd.LifeNum);
        gd.SetCoinNum(123);
        gd.LifeNum = 3;
        gd.GameSaveData.SetStarData(1, 2);
        Engine.Quit();

        string saved = File.ReadAllText(Path.Combine(dir, "sav"));
        // The field name must not appear in the clear in the saved file, as it would in plain
        // serialized text.
        Assert.DoesNotContain("coinNum", saved);

        gd = Boot(dir);
        Assert.Equal(123, gd.GetCoinNum());
        Assert.Equal(3, gd.LifeNum);
        Assert.Equal(2, gd.GameSaveData.GetStarData(1));
    }
}
