/*
 * Checks how webcam frames steer the main camera: a spot moves and tilts it, and FirstFrame or
 * SetInitialPosition put it back at height 10 with the background quad beneath it. Two more checks
 * cover scenery merged into one mesh and the quad a drawn line becomes.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ArTests : Game
{
    [Fact]
    public void AShiftedWebcamSpotMovesTheCameraAndFirstFrameRelocalises()
    {
        Level();
        Transform cam = Camera.main.transform;
        Play("wait 1");
        Assert.Equal("(0.00, 10.00, 0.00)", cam.position.ToString());

        Play("spot 392 232", "wait 1");
        Assert.InRange(cam.position.x, -2f, -1.8f);
        Assert.Equal(10f, cam.position.y, 3);
        Assert.Equal(0f, cam.position.z, 1);
        Assert.Equal(90f, cam.rotation.eulerAngles.x, 1);

        Play("call Camera FirstFrame", "wait 1");
        Assert.Equal("(0.00, 10.00, 0.00)", cam.position.ToString());
        Play("call Camera SetInitialPosition 2,0,3", "wait 1");
        Assert.Equal("(2.00, 10.00, 3.00)", cam.position.ToString());

        Transform quad = GameObject.Find("Background").transform;
        // The quad sits 900 below the camera (10 - 900 = -890), and its width is its height times
        // 4/3, the 640 by 480 shape of a playing webcam.
        Assert.Equal("(2.00, -890.00, 3.00)", quad.position.ToString());
        Assert.Equal(1039.23f * 4 / 3, quad.localScale.x, 0);
        Assert.Equal(1039.23f, quad.localScale.y, 0);
    }

    [Fact]
    public void APoseWithoutTranslationIsSkipped()
    {
        Host.Load(1);
        Transform cam = GameObject.Find("Camera").transform;
        cam.position = new Vector3(1, 0, 1);
        Play("wait 0.2", "spot 392 232", "wait 1");
        Assert.Equal("(1.00, 0.00, 1.00)", cam.position.ToString());
    }

    [Fact]
    public void SceneryIsMergedIntoOneMesh()
    {
        Level();
        GameObject scenery = GameObject.Find("Scenery");
        Mesh mesh = scenery.GetComponent<MeshFilter>().mesh;
        Assert.Equal(8, mesh.vertexCount);
        // Two quads of four vertices: the second quad's indices repeat the first's plus 4 (0,2,1
        // becomes 4,6,5).
        Assert.Equal(new[] { 0, 2, 1, 0, 3, 2, 4, 6, 5, 4, 7, 6 }, mesh.triangles);
        Assert.Equal("(5.00, 0.00, -3.00)", mesh.vertices[6].ToString());
        Assert.All(scenery.GetComponentsInChildren<Renderer>().Where(r => r.gameObject != scenery), r => Assert.False(r.enabled));
        Assert.Same(GameObject.Find("Rock1").GetComponent<Renderer>().sharedMaterial, scenery.GetComponent<Renderer>().sharedMaterial);
    }

    [Fact]
    public void DrawLineStretchesAndTurnsAQuadFromAToB()
    {
        Level();
        // For A (0,0) and B (10,10) the corners run A, B, then B and A moved by (-0.71, 0.71), a
        // step of length 1 across the line, so the quad is one unit wide.
        Assert.Equal("(0.00, 0.00) (10.00, 10.00) (9.29, 10.71) (-0.71, 0.71)", Play("line 0 0 10 10"));
        Assert.Equal("(0.00, 10.00) (10.00, -0.00) (10.71, 0.71) (0.71, 10.71)", Play("line 0 10 10 0"));
        Assert.Equal(Matrix4x4.identity, GUI.matrix);
    }
}
