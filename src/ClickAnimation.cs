/*
 * Makes an object act as a pressable button. It waits until no component named "PopupButton"
 * remains on it, then raycasts the mouse each frame while button 0 is held or released. It shrinks
 * the object while the pointer is over it, grows it back otherwise, and on release over it sends
 * "ButtonCommand" with the command string to clickHandler. The BoxCollider size is divided by the
 * same factor as the scale, so the collider keeps its size in world space.
 */
using UnityEngine;

public class ClickAnimation : MonoBehaviour {

    public bool resizeCollider = true;
    /// <summary>
    /// Base scale that the press factor multiplies; each 0.2 s poll re-reads it from localScale,
    /// and the last read happens on the poll that activates the button.
    /// </summary>
    [HideInInspector]
    public Vector3 actualScale;
    private Vector3 colliderScale;
    private BoxCollider boxCollider;

    private RaycastHit hit;
    private Ray ray;

    private bool isOver;
    private bool isDone;
    private float nextCheck;

    private float scale = 1.0f;
    private float toScale = 1.0f;
    public string id = string.Empty;
    public string command;
    public MonoBehaviour clickHandler;

    // Use this for initialization
    void Start () {
        // Collider size is stored once here; later resizes are always computed from this stored
        // value, so errors never add up over time.
        boxCollider = transform.GetComponent<BoxCollider>();

        actualScale = transform.localScale;
        if ( boxCollider != null ){
            colliderScale = boxCollider.size;
        }
	}
	
	// Update is called once per frame
	void Update () {
        if ( !isDone && Time.time > nextCheck ){
            nextCheck = Time.time + 0.2f;

            // The button stays inactive as long as a component named "PopupButton" exists; the
            // check stops for good once it is gone.
            isDone = ( GetComponent( "PopupButton" ) == null );
            actualScale = transform.localScale;
        }

        if ( isDone ){
            isOver = false;

            if ( Input.GetMouseButton( 0 ) || Input.GetMouseButtonUp( 0 ) ){
                // Uses the last camera in Camera.allCameras, a 60-unit ray and layer mask 256, so
                // only colliders on layer 8 count. isOver is only set on frames with the button
                // held or just released, so hovering alone never shrinks the button.
                ray = Camera.allCameras[ Camera.allCameras.Length - 1 ].ScreenPointToRay( Input.mousePosition );
                if ( Physics.Raycast( ray, out hit, 60.0f, 256 ) ){
                    isOver = ( hit.collider.Equals( collider ) );
                }
            }

            if ( isOver && Input.GetMouseButtonUp( 0 ) ){
                if ( clickHandler ){
                    clickHandler.SendMessage( "ButtonCommand", command );
                }
            }

            if ( isOver && scale > toScale - 0.1f ){
                // Shrinks 5% per frame with a floor of toScale - 0.1, e.g. 1.0, 0.95, 0.9025, then
                // 0.9.
                scale = Mathf.Max( toScale - 0.1f, scale * 0.95f );
                transform.localScale = actualScale * scale;
                if ( boxCollider != null && scale > 0.0f && resizeCollider ){
                    // Example: at scale 0.9 the collider size grows by 1/0.9, about 1.11, which
                    // cancels the smaller transform.
                    boxCollider.size = colliderScale / scale;
                }
            }

            if ( !isOver && scale < toScale ){
                // Grows 5% per frame and is capped at toScale, e.g. 0.9, 0.945, 0.99225, then 1.0.
                scale = Mathf.Min( toScale, scale * 1.05f );
                if ( scale > toScale ){
                    scale = toScale;
                }
                transform.localScale = actualScale * scale;
                if ( boxCollider != null && scale > 0.0f && resizeCollider ){
                    boxCollider.size = colliderScale / scale;
                }
            }

            if ( !isOver && scale > toScale ){
                scale = Mathf.Max( toScale, scale * 0.95f );
                if ( scale < toScale ){
                    scale = toScale;
                }
                transform.localScale = actualScale * scale;
                if ( boxCollider != null && scale > 0.0f && resizeCollider ){
                    boxCollider.size = colliderScale / scale;
                }
            }

        }

	
	}
}
