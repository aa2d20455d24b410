/*
 * Feeds webcam frames to a native tracker on a background thread and moves the main camera to
 * match the pose it returns. The main thread grabs the frame pixels into ImagePixels and signals
 * an AutoResetEvent. The worker thread pins that array, passes it to the native FirstFrame or
 * ComputePose, and writes the result into Pose. Update reads Pose on later frames. Calling the
 * public FirstFrame() starts the cycle: once the worker has handled that frame, Update requests a
 * new frame every time it runs.
 */
using UnityEngine;
using System.Runtime.InteropServices;
using System;
using System.Threading;

/// <summary>
/// Its fields are laid out in declaration order, row by row, and that order must match the struct
/// the native ComputePose returns by value.
/// </summary>
struct Matrix3x4
{
    float m00;
    float m01;
    float m02;
    float m03;
    float m10;
    float m11;
    float m12;
    float m13;
    float m20;
    float m21;
    float m22;
    float m23;

    /// <summary>
    /// Copies the 3x4 rows into the upper rows of a 4x4 matrix and sets the bottom row to 0,0,0,1,
    /// so the fourth column holds the translation.
    /// </summary>
    public void copyTo(ref Matrix4x4 mat)
    {
        mat.m00 = m00;
        mat.m10 = m10;
        mat.m20 = m20;
        mat.m30 = 0f;

        mat.m01 = m01;
        mat.m11 = m11;
        mat.m21 = m21;
        mat.m31 = 0f;

        mat.m02 = m02;
        mat.m12 = m12;
        mat.m22 = m22;
        mat.m32 = 0f;

        mat.m03 = m03;
        mat.m13 = m13;
        mat.m23 = m23;
        mat.m33 = 1f;
    }
}

public class CameraPose : MonoBehaviour {
    [DllImport("CameraPose", EntryPoint = "Init")]
    static extern void Init(float fovH, float fovV, float distance);

    [DllImport("CameraPose", EntryPoint = "SetIntrinsics")]
    static extern void SetIntrinsics(float fx, float fy, float px, float py);

    [DllImport("CameraPose", EntryPoint = "FirstFrame")]
    static extern void FirstFrame(int width, int height, float scale, IntPtr pixels);


    [DllImport("CameraPose", EntryPoint = "ComputePose", CallingConvention = CallingConvention.Cdecl)]
    static extern Matrix3x4 ComputePose(int width, int height, float scale, IntPtr pixels);

    /// <summary>
    /// Pins ImagePixels during each native call so the garbage collector cannot move the array
    /// while native code reads it.
    /// </summary>
    private GCHandle HandlePixels;

    /// <summary>
    /// Written by the worker thread and read by Update. Update neither applies poses nor requests
    /// frames until it is true.
    /// </summary>
    private bool InitedFirstFrame;
    private bool Destroyed;

    private Quaternion InitialCamRotation;
    private Vector3 InitialCamPos;

    private Matrix4x4 Pose;
    // Guards Pose: the worker writes it and Update copies it, each whole, under this lock.
    private readonly object PoseLock = new object();
    // Counts calls of the public FirstFrame, so the worker can tell that one came during its own
    // native FirstFrame call.
    private int FirstFrameRequests;

    private Color32[] ImagePixels;

    // Singleton
    public static CameraPose Instance = null;


    //Auto reset event
    private AutoResetEvent autoEvent;

    // Use this for initialization
    void Start () {
        InitedFirstFrame = false;
        Destroyed = false;

        // Singleton
        Instance = this;

        InitialCamPos = Camera.main.transform.position;
        InitialCamRotation = Camera.main.transform.rotation;

        Pose = new Matrix4x4();

        autoEvent = new AutoResetEvent(false);
        Thread computePoseThread = new Thread(new ThreadStart(ThreadComputePose));
        computePoseThread.Start();
    }

    //Public method to set the Frame initial Position
    public void SetInitialPosition (Vector3 position)
    {
        InitialCamPos = position;
        Camera.main.transform.position = new Vector3(position.x, 
            Camera.main.transform.position.y, position.z);
    }


    /// <summary>
    /// Does one native call per signal. Signals that arrive while a call is running collapse into a
    /// single wake-up, so frames in between are skipped.
    /// </summary>
    void ThreadComputePose ()
    {
        while (true)
        {
            WaitWork();
            if (Destroyed)
            {
                break;
            }
            if (!InitedFirstFrame)
            {
                int requests = FirstFrameRequests;
                FirstFrame(WebcamManager.Instance.GetWidth(),
                    WebcamManager.Instance.GetHeight(),
                    WebcamManager.Instance.GetScaling(),
                    GetImagePtr());
                // A request that came meanwhile keeps it false, so its frame relocalises again.
                InitedFirstFrame = requests == FirstFrameRequests;
            }
            else
            {
                Matrix3x4 pose = ComputePose(WebcamManager.Instance.GetWidth(),
                    WebcamManager.Instance.GetHeight(),
                    WebcamManager.Instance.GetScaling(),
                    GetImagePtr());
                lock (PoseLock)
                {
                    pose.copyTo(ref Pose);
                }
            }
            // Releases the pin taken in GetImagePtr once the native call has returned.
            HandlePixels.Free();
        }
    }

    void WaitWork()
    {
        autoEvent.WaitOne();
    }

    void NotifyWork()
    {
        autoEvent.Set();
    }

    // Init intrinsic params of the camera
    public void InitTracking ()
    {
        float frameWidth = WebcamManager.Instance.GetWidthAdjusted();
        float frameHeight = WebcamManager.Instance.GetHeightAdjusted();

        float fovV = Camera.main.fieldOfView * Mathf.Deg2Rad;
        // Camera.fieldOfView is Unity's vertical angle, so it is widened by the frame aspect. For
        // a 640x480 frame and 60°: tan(30°)=0.577, times 1.333 gives 0.770, so fovH =
        // 2·atan(0.770) ≈ 1.313 rad.
        float fovH = 2.0f * Mathf.Atan(Mathf.Tan(fovV / 2) * frameWidth / frameHeight);
        // The focal lengths in pixels: fx = 320/0.770 ≈ 415.7; fy comes out the same,
        // 240/0.577 ≈ 415.7, for square pixels.
        float fx = frameWidth / 2.0f / Mathf.Tan(fovH / 2.0f);
        float fy = frameHeight / 2f / Mathf.Tan(fovV/ 2);

        float cx = frameWidth / 2.0f;
        float cy = frameHeight / 2.0f;

        // The camera's current height is passed as the third argument, distance.
        Init(fovH, fovV, Camera.main.transform.position.y);
        SetIntrinsics(fx, fy, cx, cy);
    }

    // New first frame ! So, indicates we should relocalize next !
    public void FirstFrame()
    {
        // Sending the worker back to the native FirstFrame relocalises the tracker, and clearing
        // InitialCamPos makes later poses absolute rather than offset.
        InitedFirstFrame = false;
        InitialCamPos = new Vector3();

        ImagePixels = WebcamManager.Instance.GetTexture().GetPixels32();
        FirstFrameRequests++;
        NotifyWork();
    }

    void NewFrame()
    {
        ImagePixels = WebcamManager.Instance.GetTexture().GetPixels32();
        NotifyWork();
    }

    // Update is called once per frame
    void Update () {
        if (InitedFirstFrame)
        {
            Matrix4x4 pose;
            lock (PoseLock)
            {
                pose = Pose;
            }
            // Skips NaN results and the initial all-zero Pose, which has no translation.
            if (!isNan(ref pose) && !isIdentity (ref pose))
            {
                float sign = 1.0f;
                if (Application.isMobilePlatform)
                {
                    // On mobile the sign of the x and z axes is flipped, both for the rotation and
                    // for the translation.
                    sign = -1.0f;
                }

                Vector3 scale = ExtractScaleFromMatrix(ref pose);
                Quaternion orient = ExtractRotationFromMatrix(ref pose);

                Vector3 eulerAngles = orient.eulerAngles;
                Quaternion rot = Quaternion.Euler(new Vector3(eulerAngles.x * sign, -eulerAngles.z, -eulerAngles.y * sign));
                Vector3 tra = new Vector3(-pose.m03 * sign, pose.m23, pose.m13 * sign);

                // Set the cam in portrait or landscape
                if (Application.isMobilePlatform && Screen.orientation == ScreenOrientation.Portrait)
                {
                    // In portrait the x and z axes are swapped, on the translation vector and
                    // directly on the quaternion components.
                    float tmp = tra.x;
                    tra.x = -tra.z;
                    tra.z = tmp;

                    tmp = rot.x;
                    rot.x = -rot.z;
                    rot.z = tmp;
                }

                // Adjust width
                float aspectWebcam = WebcamManager.Instance.GetWidthAdjusted() /
                    WebcamManager.Instance.GetHeightAdjusted();
                // Example: a 16:9 screen over a 4:3 webcam gives 1.778/1.333 ≈ 1.333, which
                // stretches the x translation.
                float aspectFrame = Camera.main.aspect / aspectWebcam;

                // Rotate the translation around the vertical axis
                float angle = eulerAngles.z * Mathf.Deg2Rad;
                float traX = tra.x * aspectFrame;
                float traZ = tra.z;
                tra.x = Mathf.Cos(angle) * traX - Mathf.Sin(angle) * traZ;
                tra.z = Mathf.Sin(angle) * traX + Mathf.Cos(angle) * traZ;

                // With unit scale and an identity rotation the subtracted term equals tra, so tra
                // stays unchanged.
                tra += tra - Quaternion.Inverse(rot) * new Vector3(tra.x * scale.x, tra.y * scale.y, tra.z * scale.z);
                Camera.main.transform.position = tra + InitialCamPos;
                Camera.main.transform.localRotation = rot * InitialCamRotation;
            }
            // Requests the next frame even when this pose was rejected, so tracking keeps running.
            NewFrame();
        }

    }

    IntPtr GetImagePtr()
    {

        HandlePixels = GCHandle.Alloc(ImagePixels, GCHandleType.Pinned);

        return HandlePixels.AddrOfPinnedObject();
    }

    bool isNan(ref Matrix4x4 mat)
    {
        bool res = false;

        // Matrix4x4 indexing is column-major: indices 0 to 15 cover all four columns, the
        // translation column included.
        for (int i = 0; i < 16 && !res; i++)
            res = res || float.IsNaN(mat[i]);

        return res;
    }

    bool isIdentity(ref Matrix4x4 mat)
    {
        // Treats a pose as identity when all three translation components are within 1e-5 of zero.
        // The rotation is ignored.
        return Mathf.Abs(mat.m03) < 1e-5f && Mathf.Abs(mat.m13) < 1e-5f && Mathf.Abs(mat.m23) < 1e-5f;
    }

    Quaternion ExtractRotationFromMatrix(ref Matrix4x4 matrix)
    {
        // Uses the third column as forward and the second column as up.
        Vector3 forward;
        forward.x = matrix.m02;
        forward.y = matrix.m12;
        forward.z = matrix.m22;

        Vector3 upwards;
        upwards.x = matrix.m01;
        upwards.y = matrix.m11;
        upwards.z = matrix.m21;

        return Quaternion.LookRotation(forward, upwards);
    }

    Vector3 ExtractScaleFromMatrix(ref Matrix4x4 matrix)
    {
        return new Vector3(
            matrix.GetColumn(0).magnitude,
            matrix.GetColumn(1).magnitude,
            matrix.GetColumn(2).magnitude
            );
    }

    // Remove the thread
    void OnDestroy()
    {
        // The signal wakes the worker, which sees Destroyed and leaves its loop. Without it the
        // thread would stay blocked in WaitOne.
        Destroyed = true;
        NotifyWork();
    }
}
