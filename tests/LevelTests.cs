/*
 * Plays levels through building: the start state of panels, HUD, tutorials and ads, then paying
 * for and placing buildings, opening their menus, training at the barracks and upgrading or
 * selling a turret. A panel that is inactive counts as absent, because GameObject.Find skips
 * inactive objects.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;

public class LevelTests : Game
{
    [Fact]
    public void StartHidesThePanelsFillsTheHudAndInitialisesAds()
    {
        Level(3);
        foreach (string panel in new[] { "BuildPanel", "BarracksPanel", "LightCannonPanel", "MissileTurretSmallPanel", "InfoPanel", "GameOver", "CannotBuild", "LevelComplete" })
            Assert.Null(GameObject.Find(panel));
        Assert.Contains("\"Score 0\"", Shown("Canvas/Score/Text"));
        Assert.True(Advertisement.IsReady());
        Assert.NotNull(GameObject.Find("BuildTutorial"));
        Assert.Null(GameObject.Find("MenuTutorial"));

        // With the info panel shown, it reports 500 maximum energy and 0 of 10 supply at the
        // start.
        Play("call Camera SetButtonsActive true", "call InfoPanel SetActive true");
        Assert.Contains("\"Max Energy 500\"", Shown("Canvas/InfoPanel/EnergyText"));
        Assert.Contains("\"Max Supply 0/10\"", Shown("Canvas/InfoPanel/WarehouseText"));
    }

    [Fact]
    public void BuildingIsPaidRisesAndCounts()
    {
        Level();
        // After 0.5 s the center stands at y 1, is paid for (energy 200) and is 20 to 40 percent
        // built, but does not count as built yet.
        GameObject center = Build("CommandCenter", 0, 0, 0.5f);
        Assert.Equal("(0.00, 1.00, 0.00)", center.transform.position.ToString());
        Assert.Equal(200, Manager.Energy);
        Building building = center.GetComponent<Building>();
        Assert.True(building.IsBuilding);
        Assert.InRange(building.PercentBuilt(), 0.2f, 0.4f);
        Assert.False(Manager.IsBuilt(BuildingType.CommandCenter));

        Play("wait 2");
        Assert.False(building.IsBuilding);
        Assert.True(Manager.IsBuilt(BuildingType.CommandCenter));
        // A finished command center swaps the tutorials: MenuTutorial shows and BuildTutorial
        // goes.
        Assert.NotNull(GameObject.Find("MenuTutorial"));
        Assert.Null(GameObject.Find("BuildTutorial"));

        Play("call Camera WatchMovie");
        Build("Warehouse", 4, 0);
        Assert.Equal(30, Manager.Warehouse);

        Build("EnergyBlock", 2, 0);
        // The energy block placed between the center at (0,0) and the warehouse at (4,0) is
        // refused: CannotBuild shows, no clone is made and energy stays 600.
        Assert.NotNull(GameObject.Find("CannotBuild"));
        Assert.Null(GameObject.Find("EnergyBlock(Clone)"));
        Assert.Equal(600, Manager.Energy, 0);
    }

    [Fact]
    public void ClickOnABuiltBuildingOpensItsMenuAndClosesTheOneBefore()
    {
        Level();
        Play("call Camera WatchMovie");
        Build("CommandCenter", 0, 0);
        Build("Barracks", 4, 0);
        // A click at y 2 on a built building opens its menu; the center's is InfoPanel, and the
        // build panel and button are hidden meanwhile.
        Play("click 0 2 0");
        Assert.Same(GameObject.Find("InfoPanel"), Manager.GetActiveMenu());
        Assert.Null(GameObject.Find("BuildPanel"));
        Assert.Null(GameObject.Find("BuildButton"));

        // The barracks menu replaces InfoPanel and shows TargetPoint, which goes again when
        // another building's menu opens.
        Play("click 4 2 0");
        Assert.Null(GameObject.Find("InfoPanel"));
        Assert.Same(GameObject.Find("BarracksPanel"), Manager.GetActiveMenu());
        Assert.NotNull(GameObject.Find("TargetPoint"));

        Play("click 0 2 0");
        Assert.Null(GameObject.Find("TargetPoint"));
    }

    [Fact]
    public void BarracksTrainsAUnitThatWalksToTheRallyPoint()
    {
        Level();
        Play("call Camera WatchMovie");
        Build("CommandCenter", 0, 0);
        Build("Barracks", 4, 0);
        // One second after Spawn 0 the spawn bar shows and supply use is still 0.
        Play("click 4 2 0", "call BarracksPanel Spawn 0", "wait 1");
        Assert.NotNull(GameObject.Find("SpawnBar(Clone)"));
        Assert.Equal(550, Manager.Energy, 0);
        Assert.Equal(0, Manager.WarehouseUsed);

        // By 3.1 s the unit exists, the bar is gone and the unit takes 2 supply.
        Play("wait 2.1");
        GameObject unit = GameObject.Find("Vanguard(Clone)");
        Assert.Null(GameObject.Find("SpawnBar(Clone)"));
        Assert.Equal(500, Manager.Energy, 0);
        Assert.Equal(2, Manager.WarehouseUsed);
        Play("wait 2");
        // The unit ends at (4,0,4), four units along z from the barracks at (4,0,0).
        Assert.Equal("(4.00, 0.00, 4.00)", unit.transform.position.ToString());

        // SetTargetPoint makes the next ground click the rally point, so the second unit ends at
        // about (-2, -3).
        Play("call BarracksPanel SetTargetPoint", "click -2 0 -3", "call BarracksPanel Spawn 0", "wait 8");
        Vector3 second = Host.Objects.Last(o => o.name == "Vanguard(Clone)").transform.position;
        Assert.Equal(-2, second.x, 2);
        Assert.Equal(-3, second.z, 2);

        // An upgrade takes the spawn bar and the rally point away with the old building.
        GameObject.Find("Barracks(Clone)").GetComponent<Building>().NextUpgrade = Scenes.Prefabs["Barracks"];
        // With the Barracks prefab itself as NextUpgrade, the upgrade puts a new barracks in place
        // of the old one.
        Play("click 4 2 0", "call BarracksPanel Upgrade", "wait 0.1");
        Assert.Single(Host.Objects, o => o.name == "TargetPoint");
        Assert.Single(Host.Objects, o => o.name == "SpawnBar(Clone)");
    }

    [Fact]
    public void UpgradeReplacesTheTurretAndSellingRefundsByHealth()
    {
        Level();
        Build("CommandCenter", 0, 0);
        Build("MissileTurretSmall", 4, 0);
        Assert.Equal(140, Manager.Energy, 0);
        // The upgrade swaps the small turret for a MissileTurretMedium clone on the same spot for
        // 40 energy (140 to 100).
        Play("click 4 2 0", "call MissileTurretSmallPanel Upgrade", "wait 0.1");
        Assert.Null(GameObject.Find("MissileTurretSmall(Clone)"));
        GameObject medium = GameObject.Find("MissileTurretMedium(Clone)");
        Assert.Equal("(4.00, 1.00, 0.00)", medium.transform.position.ToString());
        Assert.Equal(100, Manager.Energy, 0);

        Play("wait 2.5", "click 4 2 0");
        // After 20 damage, selling refunds 40 to 41 energy (100 to about 140), and the medium
        // turret no longer counts as built.
        medium.GetComponent<Health>().ReceiveDamage(20);
        Play("call MissileTurretMediumPanel Destroy");
        Assert.Null(GameObject.Find("MissileTurretMedium(Clone)"));
        Assert.InRange(Manager.Energy, 140, 141);
        Assert.False(Manager.IsBuilt(BuildingType.MissileTurretMedium));
    }
}
