/*
 * Plays levels to their ends: energy growth and its HUD text, level completion and the unlock it
 * saves, restart and return to the menu, game over, and ads after waves. ReadyForWave and
 * KillEnemies are the shared steps. The first builds a defence once per level and advances the
 * clock so that CallWave can start a wave. The second finishes every spawned enemy so the wave
 * counts as cleared.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class OutcomeTests : Game
{
    // Starts the game with a defence and runs the wave clock past its half, in one-second frames.
    void ReadyForWave()
    {
        // The check keeps repeated calls within one level from building a second defence.
        if (GameObject.Find("LightCannon(Clone)") == null)
        {
            Build("CommandCenter", 0, -3);
            Build("LightCannon", 0, 3);
        }
        for (int i = 0; i < 75; i++)
            Host.Frame(1f);
    }

    static void KillEnemies()
    {
        // The matches are copied to an array first, so damage that changes the object list can't
        // disturb the loop.
        foreach (GameObject enemy in Host.Objects.Where(o => o.name.StartsWith("Enemy") && o.name.EndsWith("(Clone)")).ToArray())
            enemy.GetComponent<Health>().ReceiveDamage(1000);
    }

    static int Ads(string output) => Regex.Matches(output, "ad shown").Count;

    [Fact]
    public void EnergyBlocksGrowEnergyAndTheHudShowsIt()
    {
        Level();
        Build("CommandCenter", 0, 0);
        Build("EnergyBlock", 4, 0);
        float before = Manager.Energy;
        Play("wait 10", "click 0 2 0");
        Assert.InRange(Manager.Energy - before, 34.3f, 35.2f);
        Assert.Contains("\"Max Energy " + (int)Manager.Energy + "\"", Shown("Canvas/InfoPanel/EnergyText"));
    }

    [Fact]
    public void ClearingTheLastWaveCompletesTheLevelThenRestartAndMainMenu()
    {
        Level();
        ReadyForWave();
        Play("call Camera CallWave");
        Assert.Null(GameObject.Find("LevelComplete"));
        KillEnemies();
        Play("wait 0.1");
        Assert.NotNull(GameObject.Find("LevelComplete"));
        // PlayerPrefs is read with a default of 1, so a 2 here means clearing level 1 raised the
        // unlock.
        Assert.Equal(2, PlayerPrefs.GetInt("LevelUnlocked", 1));

        Play("call Camera RestartGame");
        Assert.Equal(1, Application.loadedLevel);
        Assert.Null(GameObject.Find("CommandCenter(Clone)"));
        Play("call Camera LoadMainMenu");
        Assert.Equal(0, Application.loadedLevel);
        // The first level load, the restart and the return to the menu print scene 1, scene 1 and
        // scene 0 in that order.
        Assert.EndsWith("scene 1\nscene 1\nscene 0\n", Output.ToString());
    }

    [Fact]
    public void GameOverNeedsNoBaseNoEnergyAndNoUnitsAndLevelSevenUnlocksNothing()
    {
        Level(7);
        GameObject unit = Add("Vanguard", 0, 0);
        Manager.Energy = 150;
        Play("wait 0.1");
        Assert.Null(GameObject.Find("GameOver"));
        unit.GetComponent<Health>().ReceiveDamage(100);
        Play("wait 0.1");
        // No base was ever built, and GameOver appears once the only unit dies, though energy is
        // 150.
        Assert.NotNull(GameObject.Find("GameOver"));

        Level(7);
        for (int wave = 1; wave <= 7; wave++)
        {
            Assert.Null(GameObject.Find("LevelComplete"));
            ReadyForWave();
            Play("call Camera CallWave");
            KillEnemies();
            Play("wait 0.1");
        }
        Assert.NotNull(GameObject.Find("LevelComplete"));
        // Clearing all seven waves of level 7 leaves the unlock at its default of 1.
        Assert.Equal(1, PlayerPrefs.GetInt("LevelUnlocked", 1));
    }

    [Fact]
    public void AnAdFollowsAWaveUnlessPremiumAndWatchMovieGivesEnergy()
    {
        Level();
        Play("call Camera WatchMovie");
        Assert.Equal(1000, Manager.Energy);
        Assert.Equal(1, Ads(Output.ToString()));

        ReadyForWave();
        Play("call Camera CallWave");
        KillEnemies();
        // The ad after a wave comes between 55 and 60 seconds after the enemies are killed; with
        // Premium set, none has come even after 61.
        Play("wait 55");
        Assert.Equal(1, Ads(Output.ToString()));
        Play("wait 5");
        Assert.Equal(2, Ads(Output.ToString()));

        Manager.Premium = true;
        ReadyForWave();
        Play("call Camera CallWave");
        KillEnemies();
        Play("wait 61");
        Assert.Equal(2, Ads(Output.ToString()));
    }
}
