/*
 * Keeps a quad at 90% of the far clip distance in front of the main camera and sizes it to fill
 * the view, showing the webcam texture behind the scene. The height follows from the field of
 * view. Example: far plane 1000 and 60° give 2·900·tan(30°) ≈ 1039, and the width is that times
 * the aspect ratio.
 */
using UnityEngine;

public class DisplayColor : MonoBehaviour {

    private Quaternion InitialRotation;
    private Quaternion Orientation;

	// Use this for initialization
	void Start () {
        InitialRotation = transform.rotation;
        Orientation = Quaternion.identity;
    }
	
	// Update is called once per frame
	void Update () {
        // Always position 0.9f in front of the Camera clipping plane
        transform.position = Camera.main.transform.position + Camera.main.transform.forward * (0.9f * Camera.main.farClipPlane);

        // Compute the distance between the camera and the quad
        float distance = (Camera.main.transform.position - transform.position).magnitude;

        // Compute height with FOV
        float height = 2 * distance * Mathf.Tan(Camera.main.fieldOfView / 2 * Mathf.Deg2Rad) ;

        // Now also adjust width with aspect ratio
        float mirror = 1.0f;
        float aspectY = 1.0f;
        float aspectX = 1.0f;
        if (Application.isMobilePlatform)
        {
            if (Screen.orientation == ScreenOrientation.Portrait)
            {
                // In portrait the quad is turned 90° around z, so the aspect factor moves to its
                // local y axis.
                Orientation = Quaternion.Euler(new Vector3(0f, 0f, 90f));
                aspectY = Camera.main.aspect;
            } else
            {
                aspectX = Camera.main.aspect;
                Orientation = Quaternion.identity;
            }
            // On mobile both scale axes are negated, which mirrors the image on both axes.
            mirror = -1f;
        } else
        {
            aspectX = Camera.main.aspect;
        }

        transform.rotation = Camera.main.transform.rotation * InitialRotation * Orientation;
        transform.localScale = new Vector3(height * aspectX * mirror, height * aspectY * mirror, 1f);

        // Reassigns the texture every frame, so it follows whatever texture WebcamManager
        // currently returns.
        GetComponent<Renderer>().material.SetTexture("_MainTex", WebcamManager.Instance.GetTexture());
    }
}
