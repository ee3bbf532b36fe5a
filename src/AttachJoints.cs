/*
 * Fixes a rider to a mount with spring joints and a rope. Attach moves this object to riderPos,
 * spawns a rope tail from the hand, and links the object at index 1 of each body-part array to the
 * rigidbody at index 0. Each array therefore needs at least two transforms: a SpringJoint at index
 * 1 and a rigidbody at index 0.
 */
using UnityEngine;

public class AttachJoints : MonoBehaviour
{
	public Transform[] hipJoint;
	public Transform[] handJoint;
	public Transform[] leftLegJoint;
	public Transform[] leftFootJoint;
	public Transform[] rightLegJoint;
	public Transform[] rightFootJoint;
	public Transform riderPos;
	public Transform handle;
	public GameObject ropeTail;
	public void Attach(){
		transform.position = riderPos.position;
		transform.rotation = riderPos.rotation;

		// The tail's root joint hangs from the hand rigidbody, and it is parented to handJoint[1]
		// so it moves with that side.
		GameObject rt = (GameObject)Instantiate(ropeTail, handJoint[0].position, handJoint[0].rotation);
		rt.name = "RopeTail";
		rt.transform.FindChild("RopeRoot").GetComponent<CharacterJoint>().connectedBody = handJoint[0].rigidbody;
        rt.transform.FindChild("RopeRoot").GetComponent<RopeHandler>().start = handJoint[0].FindChild("mixamorig:LeftHandIndex1");
		rt.transform.parent = handJoint[1];
		
		// The handle's line is pointed at the hand once here, and its RopeHandler gets the hand as
		// its end point.
		handle.GetComponent<LineRenderer>().SetPosition(1, handJoint[0].position);
        handle.GetComponent<LineRenderer>().enabled = true;
        handle.GetComponent<RopeHandler>().finish = handJoint[0];

		// A spring of float.MaxValue makes each link as stiff as the joint allows, and each object
		// is activated only after its joint is set up.
		hipJoint[1].GetComponent<SpringJoint>().spring = float.MaxValue;
		hipJoint[1].GetComponent<SpringJoint>().connectedBody = hipJoint[0].rigidbody;
		hipJoint[1].gameObject.SetActive(true);
		
		handJoint[1].GetComponent<SpringJoint>().spring = float.MaxValue;
		handJoint[1].GetComponent<SpringJoint>().connectedBody = handJoint[0].rigidbody;
		handJoint[1].gameObject.SetActive(true);
		
		leftLegJoint[1].GetComponent<SpringJoint>().spring = float.MaxValue;
		leftLegJoint[1].GetComponent<SpringJoint>().connectedBody = leftLegJoint[0].rigidbody;
		leftLegJoint[1].gameObject.SetActive(true);
		
		leftFootJoint[1].GetComponent<SpringJoint>().spring = float.MaxValue;
		leftFootJoint[1].GetComponent<SpringJoint>().connectedBody = leftFootJoint[0].rigidbody;
		leftFootJoint[1].gameObject.SetActive(true);
		
		rightLegJoint[1].GetComponent<SpringJoint>().spring = float.MaxValue;
		rightLegJoint[1].GetComponent<SpringJoint>().connectedBody = rightLegJoint[0].rigidbody;
		rightLegJoint[1].gameObject.SetActive(true);
		
		rightFootJoint[1].GetComponent<SpringJoint>().spring = float.MaxValue;
		rightFootJoint[1].GetComponent<SpringJoint>().connectedBody = rightFootJoint[0].rigidbody;
		rightFootJoint[1].gameObject.SetActive(true);
	}
}
