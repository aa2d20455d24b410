/*
 * Removes its whole game object in the first frame that Z, X or C is pressed.
 */
using UnityEngine;

public class DestroyEffect : MonoBehaviour {

	// Update is called once per frame
	void Update () 
    { 
        if (Input.GetKeyDown(KeyCode.Z) || Input.GetKeyDown(KeyCode.X) || Input.GetKeyDown(KeyCode.C))
        {
            Destroy(this.transform.gameObject);
        }
	}
}
