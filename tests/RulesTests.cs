/*
 * Checks the game rules one case at a time: the order of the barracks spawn checks, the energy
 * limits for upgrades and build selection, how units and buildings die and what that pays, the
 * FindOppositeTeam filter, and how attackers pick, keep or drop targets. Each test starts a fresh
 * level and drives it through Play scripts, Build and Add. It then reads state from the manager,
 * from animators and from objects found by name.
 */
using UnityEngine;
using Xunit;

public class RulesTests : Game
{
    /// <summary>
    /// Reports whether the named hint child of the barracks panel is active; the spawn test uses it
    /// to see which shortage the panel points out.
    /// </summary>
    static bool Shows(string hint) => Utils.GetChild(Manager.GetBaracksPanel().transform, hint).gameObject.activeSelf;

    [Fact]
    public void SpawnChecksSupplyBeforeEnergyAndQueuesOneUnitOnlyOnceBuilt()
    {
        Level();
        Play("call Camera WatchMovie");
        Build("CommandCenter", 0, 0);
        GameObject barracks = Build("Barracks", 4, 0, 0.5f);
        barracks.GetComponent<Building>().Spawn(0);
        Play("wait 5", "click 4 2 0");
        // Spawn was called on a barracks that the test name treats as not yet built, and five
        // seconds later no unit exists.
        Assert.Null(GameObject.Find("Vanguard(Clone)"));

        Manager.Warehouse = 1;
        Manager.Energy = 10;
        Play("call BarracksPanel Spawn 0");
        // With supply 1 and energy 10 both are short, yet only the supply hint shows, so supply is
        // checked before energy.
        Assert.True(Shows("IncreaseSupply"));
        Assert.False(Shows("IncreaseEnergy"));
        Manager.Warehouse = 10;
        Play("call BarracksPanel Spawn 0");
        Assert.True(Shows("IncreaseEnergy"));

        Manager.Energy = 1000;
        Play("call BarracksPanel Spawn 0", "call BarracksPanel Spawn 1", "wait 3.5");
        Assert.NotNull(GameObject.Find("Vanguard(Clone)"));
        Assert.Null(GameObject.Find("AssaultMech(Clone)"));
        // From 1000 only 50 is taken and only the Vanguard appears, so the second Spawn call
        // queues nothing.
        Assert.Equal(950, Manager.Energy, 0);
    }

    [Fact]
    public void UpgradeNeedsStrictlyMoreEnergyThanTheDifference()
    {
        Level();
        Build("CommandCenter", 0, 0);
        Build("MissileTurretSmall", 4, 0);
        Manager.Energy = 40;
        Play("click 4 2 0", "call MissileTurretSmallPanel Upgrade", "wait 0.1");
        Assert.NotNull(GameObject.Find("MissileTurretSmall(Clone)"));
        Assert.Null(GameObject.Find("MissileTurretMedium(Clone)"));
        // The refused upgrade leaves the small turret in place and takes no energy.
        Assert.Equal(40, Manager.Energy);
    }

    [Fact]
    public void AUnitDiesLateAndPaysOnceWhileABuildingGoesAtOnceUnpaid()
    {
        Level();
        GameObject enemy = Add("EnemyVanguard", -6, -4);
        Play("wait 0.1");
        enemy.GetComponent<Health>().ReceiveDamage(100);
        enemy.GetComponent<Health>().ReceiveDamage(100);
        // Two hits land, but the reward is paid once: energy reads 525 after both.
        Assert.Equal(525, Manager.Energy);
        Assert.Equal("Dead", Host.State(enemy.GetComponent<Animator>()));
        // The dead enemy stays for between 2 and 2.6 seconds before it is removed, while the score
        // already shows 5.
        Play("wait 2");
        Assert.True(enemy != null);
        Play("wait 0.6");
        Assert.True(enemy == null);
        Assert.Contains("\"Score 5\"", Shown("Canvas/Score/Text"));

        GameObject center = Build("CommandCenter", 0, 0);
        center.GetComponent<Health>().ReceiveDamage(100);
        Play("wait 0.1");
        Assert.True(center == null);
        Assert.Null(GameObject.Find("HealthBar(Clone)"));
        Assert.False(Manager.IsBuilt(BuildingType.CommandCenter));
        // Energy falls from 525 to 225 over building and losing the center, so the loss pays
        // nothing back.
        Assert.Equal(225, Manager.Energy, 0);

        // Without a health bar, both kinds die all the same.
        GameObject walker = Add("EnemyVanguard", 6, 6), flyer = Add("EnemyAirFighter", -6, 6);
        walker.GetComponent<Health>().HealthBar = flyer.GetComponent<Health>().HealthBar = null;
        Play("wait 0.1");
        walker.GetComponent<Health>().ReceiveDamage(100);
        flyer.GetComponent<Health>().ReceiveDamage(100);
        Play("wait 2.6");
        Assert.True(walker == null && flyer == null);
    }

    [Fact]
    public void FindOppositeTeamKeepsWhatTheAttackerCanHitWithinRange()
    {
        Level();
        GameObject center = Build("CommandCenter", 0, 0);
        GameObject land = Add("EnemyVanguard", 3, 0), air = Add("EnemyAirFighter", -3, 0);
        Assert.Equal(new[] { land }, Manager.FindOppositeTeam(Vector3.zero, 0, 5, CharacterType.Land));
        Assert.Equal(new[] { air }, Manager.FindOppositeTeam(Vector3.zero, 0, 5, CharacterType.Air));
        Assert.Equal(new[] { land, air }, Manager.FindOppositeTeam(Vector3.zero, 0, 5, CharacterType.LandAndAir));
        // From (4,0,0) with range 2, the land enemy at distance 1 is kept and the air enemy at
        // distance 7 is not.
        Assert.Equal(new[] { land }, Manager.FindOppositeTeam(new Vector3(4, 0, 0), 0, 2, CharacterType.LandAndAir));
        // Team 1 instead finds the player's center, on the other side.
        Assert.Equal(new[] { center }, Manager.FindOppositeTeam(Vector3.zero, 1, 5, CharacterType.LandAndAir));
    }

    [Fact]
    public void AutoAttackSeeksEnemiesAnywhereOthersOnlyWithinRange()
    {
        Level();
        GameObject unit = Add("Vanguard", 0, -4), enemy = Add("EnemyVanguard", 0, 4);
        Play("wait 0.1");
        // The player's unit sees no enemy 8 away, while the enemy unit already targets it and
        // walks toward it.
        Assert.Null(unit.GetComponent<Character>().GetEnemy());
        Assert.Same(unit, enemy.GetComponent<Character>().GetEnemy());
        Assert.Equal("Walk", Host.State(enemy.GetComponent<Animator>()));

        Play("wait 2.5");
        Assert.Same(enemy, unit.GetComponent<Character>().GetEnemy());
        Assert.Equal("Shoot", Host.State(enemy.GetComponent<Animator>()));
        // After 2.5 seconds the enemy has stopped about 3 away and shoots, and the player's unit
        // now targets it back.
        Assert.InRange(Vector3.Distance(unit.transform.position, enemy.transform.position), 2.9f, 3.1f);
    }

    [Fact]
    public void ATargetThatLeavesRangeIsDroppedOrFollowedButNeverShotFromAfar()
    {
        Level();
        Build("CommandCenter", -8, -8);
        GameObject cannon = Build("LightCannon", 8, -8);
        GameObject first = Add("EnemyVanguard", 8, -5), second = Add("EnemyVanguard", 12, -8);
        Play("wait 0.1");
        Assert.Same(first, cannon.GetComponent<Character>().GetEnemy());
        first.transform.position = new Vector3(8, 0, 6);
        Play("wait 0.1");
        // Moved 14 away from the cannon, the first target is dropped for the second, which is 4
        // away.
        Assert.Same(second, cannon.GetComponent<Character>().GetEnemy());
        second.transform.position = new Vector3(12, 0, 6);
        Play("wait 0.1");
        Assert.Null(cannon.GetComponent<Character>().GetEnemy());

        GameObject unit = Add("Vanguard", 0, 0), near = Add("EnemyVanguard", 0, 2.5f), other = Add("EnemyVanguard", 2.8f, 0);
        Play("wait 0.1");
        Assert.Same(near, unit.GetComponent<Character>().GetEnemy());
        near.transform.position = new Vector3(0, 0, 8);
        Play("wait 0.1");
        // With near moved away, the unit switches to other, 2.8 away.
        Assert.Same(other, unit.GetComponent<Character>().GetEnemy());

        // An attacker keeps its target and walks after it, though another one is within reach.
        Add("Vanguard", 4, 0);
        unit.transform.position = new Vector3(0, 0, -8);
        Play("wait 0.1");
        // The new Vanguard at (4,0,0) is 1.2 from other, but other keeps the moved unit as its
        // target and walks.
        Assert.Same(unit, other.GetComponent<Character>().GetEnemy());
        Assert.Equal("Walk", Host.State(other.GetComponent<Animator>()));
    }

    [Fact]
    public void SelectNeedsTheDependenciesBuiltAndTheEnergy()
    {
        Level();
        Play("call BuildPanel SetActive true", "call BuildPanel Select Barracks");
        BuildPanel panel = Find<BuildPanel>("BuildPanel");
        Assert.Null(panel.SelectedObject);
        Build("CommandCenter", 0, 0);
        Play("call BuildPanel SetActive true", "call BuildPanel Select Barracks");
        Assert.Same(Scenes.Prefabs["Barracks"], panel.SelectedObject);
        Manager.Energy = 149;
        Play("call BuildPanel Select Barracks");
        // Barracks selection needs the command center built, fails at energy 149 and succeeds at
        // 150.
        Assert.Null(panel.SelectedObject);
        Manager.Energy = 150;
        Play("call BuildPanel Select Barracks");
        Assert.NotNull(panel.SelectedObject);
    }
}
