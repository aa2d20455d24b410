/*
 * Opens the webcam and, once it gives frames, starts the tracking once: CameraPose gets the
 * camera's intrinsics and the first frame. Frames are handed to the tracker at Scaling.
 */
using UnityEngine;

public class WebcamManager : MonoBehaviour
{
    public static WebcamManager Instance = null;

    public float Scaling = 0.5f;

    private WebCamTexture Webcam;
    private bool Tracking;

    void Start()
    {
        Instance = this;

        Webcam = new WebCamTexture();
        Webcam.Play();
        Tracking = false;
    }

    void Update()
    {
        // The webcam reports a 16x16 size until its first frame arrives.
        if (!Tracking && Webcam.width > 16)
        {
            CameraPose.Instance.InitTracking();
            CameraPose.Instance.FirstFrame();
            Tracking = true;
        }
    }

    public WebCamTexture GetTexture()
    {
        return Webcam;
    }

    public int GetWidth()
    {
        return Webcam.width;
    }

    public int GetHeight()
    {
        return Webcam.height;
    }

    public float GetScaling()
    {
        return Scaling;
    }

    public float GetWidthAdjusted()
    {
        return Webcam.width * Scaling;
    }

    public float GetHeightAdjusted()
    {
        return Webcam.height * Scaling;
    }
}
