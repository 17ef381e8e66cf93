using UnityEngine;

public class CoverBehav : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Any key on any frame loads the scene at build index 1.
		if(Input.anyKeyDown)
			Application.LoadLevel(1);
	
	}
}
