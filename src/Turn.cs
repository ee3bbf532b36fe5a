/*
 * Eases the local rotation toward toAngle by a factor of 20 × deltaTime each frame, about 0.33 at
 * 60 fps. In automatic mode toAngle becomes a continuous sway.
 */
using UnityEngine;

public class Turn : MonoBehaviour {
    public bool automatic;
    public Quaternion toAngle;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        if ( automatic ){
            // The sway covers pitch ±30°, yaw ±60° with a fast ±2° jitter, and roll ±30°, each on
            // its own frequency so the motion rarely repeats exactly.
            toAngle = Quaternion.Euler( ( 30.0f * Mathf.Sin( Time.time * 1.0f * 0.631f ) ) % 360, ( 60.0f * Mathf.Sin( Time.time * 1.0f ) + 2.0f * Mathf.Cos( Time.time * 30.0f ) ) % 360, ( 30.0f * Mathf.Sin( Time.time * 2.0f * 0.931f ) ) % 360 );
        }
        transform.localRotation = Quaternion.Slerp( transform.localRotation, toAngle, 0.2f * Time.deltaTime * 100.0f );
	}
}
