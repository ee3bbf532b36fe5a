using UnityEngine;

/// <summary>
/// Flies a collected object towards target and destroys it when within 1 unit or after 1 s,
/// whichever comes first.
/// </summary>
public class MoveTo : MonoBehaviour {
    public Transform target;
    private Transform t;

	// Use this for initialization
	void Start () {
        t = transform;
        Destroy( gameObject, 1.0f );
        // The rigidbody is removed so physics can't fight the lerp.
        Destroy( rigidbody );
	}
	
	// Update is called once per frame
	void Update () {
        // Both positions are local, so this only lines up when the object and target share a
        // parent.
        t.localPosition = Vector3.Lerp( t.localPosition, target.localPosition, 0.1f * Time.deltaTime * 100.0f );
        if ( ( target.localPosition - t.localPosition ).magnitude < 1.0f ){
            Destroy( gameObject );
        }
	}
}
