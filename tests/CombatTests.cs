/*
 * Drives units with clicks and waits: selecting, sending, grabbing and targeting, then automatic
 * fire at the nearest enemy with pay and score for a kill, and a building's fire that goes out
 * once healing lifts its health.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class CombatTests : Game
{
    static float Health(GameObject go) => go.GetComponent<Health>().GetPercent();

    [Fact]
    public void ClicksSelectGrabAndDeselectUnitsAndSendThem()
    {
        Level();
        GameObject a = Add("Vanguard", 0, 0), b = Add("Vanguard", 2, 0);
        // The clicks at y 1 select both units and the ground click sends them, so they end 0.5 to
        // 1.1 from (0,0,-4) and at most 2 apart.
        Play("wait 0.1", "click 0 1 0", "click 2 1 0", "click 0 0 -4", "wait 3");
        foreach (GameObject unit in new[] { a, b })
            Assert.InRange(Vector3.Distance(unit.transform.position, new Vector3(0, 0, -4)), 0.5f, 1.1f);
        Assert.InRange(Vector3.Distance(a.transform.position, b.transform.position), 0.5f, 2f);

        // This ground click must not send a towards x 4.
        Play("click 4 0 -4", "wait 2");
        Assert.InRange(a.transform.position.x, -1, 1);

        // Two clicks on a grab it, and a grabbed unit follows ground clicks; one more click on it
        // lets go, so the next ground click leaves it in place.
        Play(ClickOn(a), ClickOn(a));
        Assert.True(a.GetComponent<Movable>().IsGrabbed());
        Play("click 4 0 3", "wait 3", "click -4 0 3", "wait 5");
        Vector3 grabbed = a.transform.position;
        Assert.InRange(Vector3.Distance(grabbed, new Vector3(-4, 0, 3)), 0.4f, 0.6f);
        Play(ClickOn(a), "click 4 0 3", "wait 1");
        Assert.Equal(grabbed, a.transform.position);

        GameObject enemy = Add("EnemyVanguard", -4, -5);
        Play(ClickOn(a), ClickOn(enemy), "wait 1");
        Assert.True(a.transform.position.z < 2);
    }

    [Fact]
    public void UnitsShootTheNearestEnemyAndAKillPays()
    {
        Level();
        // enemy at (0,2.5) is nearer both units than far at (6,-5), so it is the one they shoot.
        GameObject a = Add("Vanguard", -1, 0), b = Add("Vanguard", 1, 0), enemy = Add("EnemyVanguard", 0, 2.5f), far = Add("EnemyVanguard", 6, -5);
        Play("wait 0.1");
        Assert.Same(enemy, a.GetComponent<Character>().GetEnemy());
        Assert.Equal("Shoot", Host.State(a.GetComponent<Animator>()));
        Assert.Equal(0.6f, Health(enemy), 3);
        Assert.NotNull(Host.Objects.FirstOrDefault(o => o.name == "Impact" && o.transform.parent == enemy.transform && o.activeSelf));

        Play("wait 2");
        Assert.Equal("Dead", Host.State(enemy.GetComponent<Animator>()));
        Assert.Equal(525, GameManager.Instance.Energy, 0);
        Assert.Contains("\"Score 5\"", Shown("Canvas/Score/Text"));
        Assert.False(a.transform.FindChild("MuzzleFlash").gameObject.activeSelf);
        Play("wait 2.5");
        // The fake-null == counts a destroyed object as null, so this means the body was destroyed
        // after 2.5 s more.
        Assert.True(enemy == null);
    }

    [Fact]
    public void ABuildingBurnsBelowThreeQuartersAndHeals()
    {
        Level();
        GameObject center = Build("CommandCenter", 0, 0);
        // Thirty damage lights the Fire child within 0.1 s; after 1.5 s of healing, health is back
        // at 0.75 to 0.8 and the fire is out.
        center.GetComponent<Health>().ReceiveDamage(30);
        Play("wait 0.1");
        Assert.True(center.transform.FindChild("Fire").gameObject.activeSelf);
        Play("wait 1.5");
        Assert.False(center.transform.FindChild("Fire").gameObject.activeSelf);
        Assert.InRange(Health(center), 0.75f, 0.8f);
    }
}
