/*
 * Fades a Light after a delay: once Delay seconds have built up, intensity drops by Down per
 * second until it reaches zero.
 */
using UnityEngine;

public class csLightControl : MonoBehaviour {

    public Light _lihgt;

    float _time = 0f;

    public float Delay = 0.5f;
    public float Down = 1f;


	// Update is called once per frame
	void Update () {

        _time += Time.deltaTime;

        if (_time > Delay)
        {
            if (_lihgt.intensity > 0)
            {
                _lihgt.intensity -= Time.deltaTime * Down;
            }

            // The last subtraction can overshoot below zero, so the value is pinned at exactly
            // zero.
            if (_lihgt.intensity <= 0)
            {
                _lihgt.intensity = 0;
            }
        }



    }
}
