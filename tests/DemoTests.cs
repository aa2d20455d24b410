/*
 * Steps through the demo's numbered explosions with X (next) and Z (back), replays one with C, and
 * follows its light: full for 0.4 s, then fading to zero.
 */
using UnityEngine;
using Xunit;

public class DemoTests : Game
{
    [Fact]
    public void KeysStepWrapAndReplayTheEffectsAndTheLightFades()
    {
        Scenes.Load("demo");
        Assert.Equal("1:Explosion1", Find<GUIText>("Text1").text);
        Assert.NotNull(GameObject.Find("Explosion1(Clone)"));

        Play("key X", "wait 0.1");
        Assert.Equal("2:Explosion2", Find<GUIText>("Text1").text);
        Assert.Null(GameObject.Find("Explosion1(Clone)"));
        Assert.NotNull(GameObject.Find("Explosion2(Clone)"));

        // From 2, two steps back go to 1 and then wrap to 10.
        Play("key Z", "wait 0.1", "key Z", "wait 0.1");
        Assert.Equal("10:Explosion10", Find<GUIText>("Text1").text);
        Play("key C", "wait 0.1");
        Assert.Single(Host.Objects, o => o.name == "Explosion10(Clone)");

        Light light = GameObject.Find("Explosion10(Clone)").GetComponentsInChildren<Light>()[0];
        Play("wait 0.4");
        Assert.Equal(1f, light.intensity);
        Play("wait 0.5");
        Assert.InRange(light.intensity, 0.01f, 0.99f);
        Play("wait 2");
        Assert.Equal(0f, light.intensity);
    }
}
