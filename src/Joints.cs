/*
 * Drives one rope attachment whose energy drains during play. Energy sets the parent SpringJoint's
 * strength, how fast the child ring pulses, and a green-yellow-red colour. Taps add energy back
 * through ButtonCommand. At zero energy it disables its parent, lowers Manager.activeAttacher, and
 * ends the game through Manager.me.GameOver when no attachments are left.
 */
using UnityEngine;

public class Joints : MonoBehaviour {
    public float energyDrop = .001f;
    public GameObject unchainEffect;

    private Vector3 scale;
    private float energy = 1.0f;
    private float speed = 1.0f;

    private Transform t;
    private Transform ring;
    private Material material;

    private SpringJoint joint;

    public RopeHandler CutTheRope;

    public AudioSource[] clicks;

    // Use this for initialization
    void Start () {
        t = transform;
        ring = t.GetChild( 0 );
        scale = ring.localScale;
        material = renderer.material;
        // The spring lives on the parent, and child 0 is the pulsing ring, so this object must be
        // the parent's child and have a child of its own.
        joint = t.parent.GetComponent<SpringJoint>();

    }

    void OnEnable(){
        // When the parent is deactivated at zero energy this object stops updating; re-enabling it
        // restores full energy here.
        energy = 1.0f;
    }
	
	// Update is called once per frame
	void Update () {
        if ( Manager.started ){
            // The drain scales with gameSpeed and with 6 / activeAttacher, so fewer remaining
            // attachments drain each one faster: with 3 left the drop rate doubles.
            energy = Mathf.Clamp( energy - energyDrop * Manager.gameSpeed * Time.deltaTime * 100.0f * ( 6.0f / Mathf.Max( 1.0f, Manager.activeAttacher ) ), 0.0f, 1.0f );
        }

        // Pulse speed goes from 1 at full energy to 3 at zero, e.g. energy 0.5 gives 2.
        speed = Mathf.Min( 1.0f + ( 2.0f - energy * 2.0f ), 3.0f );
        // Spring strength falls quadratically from 2000 at full energy to 1000 at zero; energy 0.5
        // gives 1250.
        float jointPower = 1000.0f + energy * energy * 1000.0f;

        joint.spring = jointPower;

        ring.localScale = scale * ( 1.0f + 0.2f * Mathf.Sin( Time.time * speed * 4.0f ) );

        if ( energy > 0.5f ){
            material.color = Color.Lerp( Color.yellow, Color.green, ( energy - 0.5f ) * 2.0f );
        }else {
            material.color = Color.Lerp( Color.red, Color.yellow, ( energy ) * 2.0f );
        }

        if ( energy == 0.0f ){
            t.parent.gameObject.SetActive( false );
            if ( t.parent.FindChild( "RopeTail" ) ){
                Destroy( t.parent.FindChild( "RopeTail" ).gameObject );
            }

            Destroy( Instantiate( unchainEffect, t.position, t.rotation ), 1.0f );
            Manager.activeAttacher--;
            if ( CutTheRope ){
                CutTheRope.GetComponent<LineRenderer>().enabled = false;
            }

            if ( Manager.activeAttacher <= 0.0f ){
                Manager.me.GameOver( false );
            }
        }
	}

    public void ButtonCommand( string command ){
        // Each tap adds 10 × deltaTime, about 0.167 at 60 fps, clamped to 1.
        energy = Mathf.Clamp( energy + 0.1f * Time.deltaTime  * 100.0f, 0.0f, 1.0f );
        clicks[ 0 ].Play();
    }
}
