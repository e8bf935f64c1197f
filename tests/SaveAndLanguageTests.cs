/*
 * Checks that level progress, scores and settings kept by SaveManager are read back by a new
 * manager on the same prefs file after a quit or a pause, that scores keep only the best run, and
 * that the language buttons change what Loc returns. Restart ties a fresh SaveManager to one file
 * path, so calling it twice on that path shows what the first run stored.
 */
using System.IO;
using System.Linq;
using Assets.Scripts.Managers;
using Assets.Scripts.Model;
using UnityEngine;
using Xunit;

public class SaveAndLanguageTests
{
    /// <summary>
    /// Fresh.Start runs first and the file path is set before Init, so the manager starts against
    /// the given file.
    /// </summary>
    private static SaveManager Restart(string prefsFile)
    {
        Fresh.Start();
        PlayerPrefs.FilePath = prefsFile;
        var save = new SaveManager();
        save.Init();
        return save;
    }

    [Fact]
    public void ProgressIsSavedOnQuitAndReadBackAfterARestart()
    {
        // GetTempFileName creates an empty file; deleting it keeps a unique path with no saved
        // data behind it.
        var file = Path.GetTempFileName();
        File.Delete(file);
        Restart(file);
        new GameObject("Managers").AddComponent<Managers>();
        var save = Managers.Get<SaveManager>();
        save.ResetSaveData();
        save.SetScore("labFase01", new[] { new CandyInfo { Id = 1, Score = 100 }, new CandyInfo { Id = 3, Score = 200 } });
        save.UnlockLevel("labFase02");
        save.Configs["volume"] = 0.5f;
        EngineHost.Quit();

        var restarted = Restart(file);
        Assert.True(restarted.IsOpen("labFase01"));
        Assert.True(restarted.IsOpen("labFase02"));
        // Ids 1 and 3 with scores 100 and 200 give a best of 300 and a mask of 2 + 8 = 10, one bit
        // per collected Id.
        Assert.Equal(300, restarted.GetScore("labFase01").BestScore);
        Assert.Equal(10, restarted.GetScore("labFase01").CollectibleMask);
        Assert.Equal(0.5f, restarted.Configs["volume"]);
    }

    [Fact]
    public void ProgressIsSavedWhenTheGameIsPaused()
    {
        // GetRandomFileName only makes a name, so this run also starts without a file.
        var file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Restart(file);
        new GameObject("Managers").AddComponent<Managers>();
        Managers.Get<SaveManager>().UnlockLevel("labFase02");
        EngineHost.Pause(true);
        Assert.True(Restart(file).IsOpen("labFase02"));
        File.Delete(file);
    }

    [Fact]
    public void ScoresKeepTheBestAndUnknownLevelsStoreNothing()
    {
        var save = Restart(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));
        Assert.Equal(0, save.SetScore("nowhere", new[] { new CandyInfo { Id = 1, Score = 100 } }).Score);
        Assert.Null(save.GetScore("nowhere"));
        Assert.False(save.IsOpen("nowhere"));

        // 200 is a best; 100 comes back as the run's score but not as a best; an equal 200 is not
        // a best either, so the mask stays 2 from Id 1.
        Assert.True(save.SetScore("labFase01", new[] { new CandyInfo { Id = 1, Score = 200 } }).Best);
        var lower = save.SetScore("labFase01", new[] { new CandyInfo { Id = 2, Score = 100 } });
        Assert.False(lower.Best);
        Assert.Equal(100, lower.Score);
        Assert.False(save.SetScore("labFase01", new[] { new CandyInfo { Id = 3, Score = 200 } }).Best);
        Assert.Equal(2, save.GetScore("labFase01").CollectibleMask);
    }

    [Fact]
    public void UnlockingKeepsLevelsSortedAndResetLeavesTheFirstLevel()
    {
        var save = Restart(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));
        save.UnlockLevel("labFase03");
        save.UnlockLevel("labFase02");
        // Unlocking 03 before 02 still leaves the names in order, with labFase01 open from the
        // start.
        Assert.Equal(new[] { "labFase01", "labFase02", "labFase03" }, save.LevelData.Select(l => l.Name));
        Assert.True(save.IsOpen("labFase02") && save.IsOpen("labFase03") && save.IsOpen("labFase01"));

        save.ResetSaveData();
        Assert.False(save.IsOpen("labFase02"));
        Assert.True(save.IsOpen("labFase01"));
    }

    [Fact]
    public void TheLanguageSwitcherSetsTheLanguageThatLocReads()
    {
        Fresh.Start();
        var switcher = new GameObject("Languages");
        foreach (var name in new[] { "Btn-en", "Btn-pt" })
        {
            var button = new GameObject(name);
            button.AddComponent<tk2dUIItem>();
            button.transform.parent = switcher.transform;
        }
        // Both buttons are already children when the switcher component is added.
        switcher.AddComponent<PanLanguageSwitcher>();

        switcher.transform.Find("Btn-pt").GetComponent<tk2dUIItem>().SimulateClick();
        Assert.Equal("Terminei uma fase!", Loc.Get("#facebook_share_title"));
        switcher.transform.Find("Btn-en").GetComponent<tk2dUIItem>().SimulateClick();
        Assert.Equal("I finished a level!", Loc.Get("#facebook_share_title"));
        // A key with no text comes back unchanged.
        Assert.Equal("#no_such_key", Loc.Get("#no_such_key"));
    }
}
