/*
 * Optionally orbits the camera around turnAround at 50 degrees per second, then aims it one unit
 * above rider each frame.
 */
using UnityEngine;

public class CameraTurn : MonoBehaviour
{
	public Transform turnAround;
	public Transform rider;
	public Transform cameraT;
	public bool turnIt;
	void Update ()
	{
		if(turnIt){
			cameraT.RotateAround(turnAround.position, Vector3.up, 0.5f * Time.deltaTime * 100f);
		}

		if(rider){
			cameraT.LookAt(rider.position+Vector3.up*1);
		}
	}

	public void StartTurn(){
		turnIt = true;
	}

	public void StopTurn(){
		turnIt = false;
	}
}
