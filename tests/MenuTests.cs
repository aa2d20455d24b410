/*
 * Checks the menu against the saved unlock level, then loads level 2 through LevelManager and
 * follows the scene change, the progress bar and the GameManager that appears.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests : Game
{
    [Fact]
    public void LockedLevelsAndLoadingALevel()
    {
        PlayerPrefs.SetInt("LevelUnlocked", 3);
        Scenes.Load("menu");
        // With LevelUnlocked at 3, the Level3 button is enabled and the Level4 button is not.
        Assert.True(Find<Button>("Level3").interactable);
        Assert.False(Find<Button>("Level4").interactable);
        Assert.Null(GameObject.Find("ProgressBar"));

        LevelManager manager = Find<LevelManager>("LevelManager");
        manager.LoadLevel(2);
        Assert.Null(GameObject.Find("MainMenu"));
        Assert.NotNull(GameObject.Find("ProgressBar"));

        Play("wait 0.1");
        Assert.Equal(2, Application.loadedLevel);
        Assert.Contains("scene 2", Output.ToString());
        Assert.NotNull(GameManager.Instance);
        Assert.Equal(2, GameManager.Instance.EnemyWaves);
    }
}
