/*
 * Turns one tracked touch into a joystick. A touch that begins on this collider claims the stick.
 * Its offset from the pad's screen centre becomes x and y in [-1, 1], limited to the allowed axes,
 * and is sent to Manager.JoystickControl with joystickNo. On release it sends (0, 0), and the head
 * child eases toward the matching local position.
 */
using UnityEngine;

public class Joystick : MonoBehaviour {
    public enum Axis{
        NONE = 0,
        HORIZONTAL = 1,
        VERTICAL = 2,
        BOTH = 3
    }

    public int joystickNo;
    public Axis moveAxis = Axis.BOTH;
    public Manager manager;

    private int fingerAssigned = -1;
    private Transform joyPad;
    private Transform joyHead;
    private Vector3 rootPos;
    private Camera mainCam;
    private Vector3 headToPos;
    private RaycastHit hit;
    private Collider thisCollider;
    private float padR;
    private float realR;

    void Start(){
        mainCam = Camera.allCameras[ 0 ];
        thisCollider = collider;
        joyPad = transform;
        joyHead = transform.GetChild( 0 );
        // The pad centre is projected to screen space only once, so the pad must not move on
        // screen after Start or offsets are measured from a stale centre.
        rootPos = mainCam.WorldToScreenPoint( joyPad.position );
        realR = joyHead.transform.localScale.magnitude / 3.0f;
        // padR is the screen-space radius for full deflection (a third of the projected head
        // scale); realR is the matching local-space travel of the head.
        padR = ( mainCam.WorldToScreenPoint( joyPad.position + joyHead.transform.localScale ) - rootPos ).magnitude / 3.0f;
        headToPos = Vector3.zero;
    }

	// Update is called once per frame
	void Update () {
        // The stick follows only one finger at a time; fingerAssigned -1 means it is free, and
        // other touches fall through to checks that never match.
        for ( int j = 0; j < Input.touchCount; j++ ){
            Touch touch = Input.touches[ j ];

            if ( fingerAssigned == -1 && touch.phase == TouchPhase.Began ){
                Ray ray = mainCam.ScreenPointToRay( touch.position );

                // The ray is only 6 units long and uses no layer mask, so any nearer collider in
                // front of the pad blocks the claim.
                if ( Physics.Raycast( ray, out hit, 6.0f ) ){
                    if ( hit.collider.Equals( thisCollider ) ){
                        fingerAssigned = touch.fingerId;
                    }
                }
            }else {
                if ( fingerAssigned == touch.fingerId && ( touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled ) ){
                    fingerAssigned = -1;
                    headToPos = Vector3.zero;
                    manager.JoystickControl( joystickNo, 0.0f, 0.0f  );
                }
                if ( fingerAssigned == touch.fingerId && ( touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary ) ){
                    // pressed
                    Vector3 direction = (Vector3) touch.position - rootPos;
                    float angle = Mathf.Atan2( direction.y, direction.x );
                    // Power is the distance in pad radii clamped to 1: a touch 2 × padR away at
                    // 45° gives power 1 and x = y ≈ 0.707.
                    float power = Mathf.Clamp( direction.magnitude / padR, 0.0f, 1.0f );

                    Vector3 to = power * Mathf.Cos( angle ) * Vector3.right + power * Mathf.Sin( angle ) * Vector3.up;

                    float x = 0.0f;
                    float y = 0.0f;
                    // A disabled axis stays 0, so a HORIZONTAL stick reports only x and a NONE
                    // stick always reports (0, 0).
                    if ( moveAxis == Axis.BOTH || moveAxis == Axis.HORIZONTAL ){
                        x = Mathf.Clamp( to.x, -1.0f, 1.0f );
                    }
                    if ( moveAxis == Axis.BOTH || moveAxis == Axis.VERTICAL ){
                        y = Mathf.Clamp( to.y, -1.0f, 1.0f );
                    }
                    headToPos = ( Vector3.right * x  + Vector3.up * y ) * realR;

                    manager.JoystickControl( joystickNo, x, y );
                }
            }
        }

        
        // Moving halfway to the target each frame makes the head settle over a few frames instead
        // of snapping.
        joyHead.localPosition = Vector3.Slerp( joyHead.localPosition, headToPos, 0.5f );
	}
}
