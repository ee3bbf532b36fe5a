/*
 * Spawns a burst of gold pieces pushed outward in an even ring and upward, destroys each piece
 * after 6 s, and destroys the pack itself after 2 s.
 */
using UnityEngine;

public class GoldPack : MonoBehaviour {
    public GameObject gold;
    public int amount;

    // Use this for initialization
    void Start () {
        // Both bounds are ints, so the int overload is used and the upper bound is excluded:
        // amount 10 gives 5 to 9 pieces, and amount 0 or 1 gives none.
        float count = Random.Range( amount / 2, amount );
        float diff = 360.0f / count;

        for ( float j = 0; j < count; j++){
            GameObject piece = (GameObject) Instantiate( gold, transform.position + Vector3.up * j * 0.0f, Random.rotation );
            piece.rigidbody.AddForce( ( Vector3.right * Mathf.Sin( j * diff * Mathf.PI / 180.0f ) + Vector3.forward * Mathf.Cos( j * diff * Mathf.PI / 180.0f ) + Vector3.up * 3.0f ) * 250.0f );
            piece.rigidbody.AddTorque( piece.transform.forward * 1000.0f );
            Destroy( piece, 6.0f );
        }

        Destroy( gameObject, 2.0f );
	
	}
}
