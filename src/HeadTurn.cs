/*
 * Eases the local rotation toward toAngle by a factor of 20 × deltaTime each frame. In automatic
 * mode toAngle becomes a pitch-only nod of about ±16.7° plus a fast jitter sized by strokeAmount.
 */
using UnityEngine;

public class HeadTurn : MonoBehaviour {

    public float strokeAmount;
    public bool automatic;
    public Quaternion toAngle;

	// Update is called once per frame
	void Update () {
        if ( automatic ){
            toAngle = Quaternion.Euler( 20.0f * Mathf.Sin( Mathf.PI * Mathf.Cos( Time.time * 4.5f ) / 2.0f * 0.631f ) + strokeAmount * Mathf.Sin( Time.time * 39.0f ) % 360, 0.0f, 0.0f );
        }

        transform.localRotation = Quaternion.Slerp( transform.localRotation, toAngle, 0.2f * Time.deltaTime * 100.0f );
	}
}
