/*
 * Each frame, stretches a two-point LineRenderer between the start and finish positions, and does
 * nothing while any of the three references is missing.
 */
using UnityEngine;

public class RopeHandler : MonoBehaviour {
    public Transform start;
    public Transform finish;
    public LineRenderer line;
	// Update is called once per frame
	void Update () {
        if ( line && start && finish ){
            line.SetPosition( 0, start.position );
            line.SetPosition( 1, finish.position );
        }
	}
}
