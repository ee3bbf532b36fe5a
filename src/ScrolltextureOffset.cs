using UnityEngine;

/// <summary>
/// Scrolls matObject's main texture offset by scroll every frame.
/// </summary>
public class ScrolltextureOffset : MonoBehaviour {
    public GameObject matObject;
    public Vector2 scroll;

    private Material material;

    // Use this for initialization
    void Start () {
        material = matObject.renderer.material;
    }

    // Update is called once per frame
    void Update () {
        if ( material ){
            // The step is per frame, so scroll speed follows frame rate.
            material.mainTextureOffset += scroll;
        }
    }
}
