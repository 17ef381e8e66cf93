using UnityEngine;

public class CameraMovement : MonoBehaviour {
	Vector3 camTarget;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		transform.LookAt(BallBehavior.instance.transform.position);
		transform.eulerAngles = new Vector3(8,transform.eulerAngles.y,0);
	}
}
