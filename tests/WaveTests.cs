/*
 * Checks wave timing and combat behaviour: the wave clock and CallWave, FreeWay clearing a path,
 * player rocket shots and their energy cost, and how the cannon, missile turret, air fighter and
 * assault mech aim and fire. Count and Enemies count live objects by name in Host.Objects. Enemies
 * matches any name starting with Enemy and ending in (Clone), so it counts every spawned enemy
 * kind.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class WaveTests : Game
{
    static int Count(string name) => Host.Objects.Count(o => o.name == name);
    static int Enemies => Host.Objects.Count(o => o.name.StartsWith("Enemy") && o.name.EndsWith("(Clone)"));

    [Fact]
    public void TheWaveClockRunsOnceStartedAndCallWaveSpawnsWhenHalfRun()
    {
        Level();
        Play("wait 1");
        // A second passes before anything is built and the clock stays full at 1, so it starts
        // only once building begins.
        Assert.Equal(1f, Find<Image>("Circular").fillAmount);
        Build("CommandCenter", 0, 0);
        Build("LightCannon", 4, 0);
        Assert.NotNull(GameObject.Find("WaveTutorial"));
        Play("wait 60", "call Camera CallWave");
        Assert.Equal(0, Enemies);
        // After 60 seconds the fill is about 0.44 and CallWave spawns no enemies; ten seconds more
        // and it spawns six and empties the clock.
        Assert.InRange(Find<Image>("Circular").fillAmount, 0.43f, 0.45f);

        Play("wait 10", "call Camera CallWave");
        Assert.Equal(6, Enemies);
        Assert.Null(GameObject.Find("WaveTutorial"));
        Assert.NotNull(GameObject.Find("ShootTutorial"));
        Assert.InRange(Find<Image>("Circular").fillAmount, 0f, 0.01f);
    }

    [Fact]
    public void FreeWayMovesTeammatesOutOfAUnitsWay()
    {
        Level();
        GameObject a = Add("Vanguard", 0, 0), inWay = Add("Vanguard", 0.5f, 2), behind = Add("Vanguard", 0.5f, -2), onLine = Add("Vanguard", 0, 3);
        Play("wait 0.1", "call Camera FreeWay Vanguard(Clone)", "wait 1.2");
        // One step forward, then one to a random side.
        Assert.Equal(1f, Vector3.Distance(inWay.transform.position, new Vector3(0.5f, 0, 3)), 2);
        // Only the teammate in the way moves; the one behind and the one straight ahead on the
        // line stay exactly where they were.
        Assert.Equal("(0.50, 0.00, -2.00)", behind.transform.position.ToString());
        Assert.Equal("(0.00, 0.00, 3.00)", onLine.transform.position.ToString());
    }

    [Fact]
    public void ShootFiresFiveRocketsForTwentyEnergy()
    {
        Level();
        GameObject enemy = Add("EnemyVanguard", 0, -3);
        Play("click 0 0 2");
        Assert.Equal(0, Count("Rocket(Clone)"));
        Play("call Camera Shoot true", "click 0 0 -3", "wait 1");
        Assert.Equal(480, GameManager.Instance.Energy, 0);
        // A second after the shot, energy reads 480 and three rockets are still in flight; three
        // seconds later the enemy is dead and none remain.
        Assert.Equal(3, Count("Rocket(Clone)"));
        Play("wait 3");
        Assert.Equal("Dead", Host.State(enemy.GetComponent<Animator>()));
        Assert.Equal(0, Count("Rocket(Clone)"));
        Play("click 0 0 -3", "wait 1");
        Assert.Equal(505, GameManager.Instance.Energy, 0);
    }

    [Fact]
    public void CannonTurnsAndShootsAndTurretFiresFromItsRacks()
    {
        Level();
        Play("call Camera WatchMovie");
        Build("CommandCenter", -6, -3);
        GameObject cannon = Build("LightCannon", -2, 3);
        GameObject turret = Build("MissileTurretSmall", 5, 3);
        GameObject enemy = Add("EnemyVanguard", -2, -1), mech = Add("EnemyAssaultMech", 5, -2);
        Play("wait 0.5");
        Assert.Equal("Idle", Host.State(cannon.GetComponent<Animator>()));
        // Half a second in, the cannon is still idle while two rockets are already out.
        Assert.Equal(2, Count("Rocket(Clone)"));
        Play("wait 1");
        Vector3 aim = -cannon.GetComponent<Cannon>().Tower.transform.right;
        // The cannon aims along its tower's negative right axis, and that axis must be within a
        // dot of 0.95 of the direction to the enemy.
        Assert.True(Vector3.Dot(aim, (enemy.transform.position - cannon.transform.position).normalized) > 0.95f);
        Assert.Equal("Shoot", Host.State(cannon.GetComponent<Animator>()));
        // The shot sound is placed at the cannon's position raised to a height of 1.
        Assert.Contains("sound Shot at (-2.00, 1.00, 3.00)", Output.ToString());
        Assert.True(enemy.GetComponent<Health>().GetPercent() < 1);
        Play("wait 3");
        Assert.True(mech.GetComponent<Health>().GetPercent() < 1);
    }

    [Fact]
    public void AirFighterFliesItsPassesAndFires()
    {
        Level();
        GameObject center = Build("CommandCenter", 0, 0);
        GameObject fighter = Add("EnemyAirFighter", -6, 4);
        Play("wait 0.1");
        Assert.Equal(3f, fighter.transform.position.y);
        Play("wait 4");
        Assert.InRange(Vector3.Distance(fighter.transform.position, new Vector3(0, 3, 0)), 0, 4);
        // The fighter holds height 3, passes within 4 of the point above the center and heads
        // along (6,0,-4), the way from its start toward the center.
        Assert.True(Vector3.Dot(fighter.transform.forward, new Vector3(6, 0, -4).normalized) > 0.5f);
        Assert.True(Count("Rocket(Clone)") > 0);
        Play("wait 3");
        Assert.True(center.GetComponent<Health>().GetPercent() < 1);
    }

    [Fact]
    public void AssaultMechFlashesHurtsSoundsAndFiresRocketsSomeAtTheCamera()
    {
        Level();
        GameObject unit = Add("Vanguard", 0, 0), mech = Add("EnemyAssaultMech", 0, 3.5f);
        Play("wait 0.1");
        Assert.True(Utils.GetChild(mech.transform, "MuzzleFlashLeft", true).gameObject.activeSelf);
        // A tenth of a second in, the left muzzle flash is on and the unit is down to 90 percent
        // health.
        Assert.Equal(0.9f, unit.GetComponent<Health>().GetPercent(), 3);
        Assert.Contains("sound Shot at (0.00, 0.00, 3.50)", Output.ToString());
        Play("wait 1");
        Assert.True(Count("Rocket(Clone)") > 0);
        Play("wait 9");
        Assert.NotNull(GameObject.Find("CameraTutorial"));
        // Ten seconds on, the unit is dead, the camera tutorial shows, and the mech has gone idle
        // with its flash off.
        Assert.True(unit == null);
        Assert.Equal("Idle", Host.State(mech.GetComponent<Animator>()));
        Assert.False(Utils.GetChild(mech.transform, "MuzzleFlashLeft", true).gameObject.activeSelf);
    }
}
