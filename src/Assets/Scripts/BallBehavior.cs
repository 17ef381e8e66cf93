/*
 * Moves a single scene ball by scripted coroutines while its Rigidbody is kinematic, and hands it
 * back to physics for rebounds. A pickup freezes the body, glides the ball to a hand, and then
 * Update keeps its X and Z on that hand. A shot detaches it and flies it along a curve to hoopPos.
 * An NPC collision raises blocked, which ends the flight with a push. An unblocked flight adds to
 * score, drops the ball to the floor and launches a random bounce.
 */
using UnityEngine;
using System.Collections;

public class BallBehavior : MonoBehaviour {

	private static BallBehavior _instance;
	/// <summary>
	/// Reads only the cached field, so this stays false until the instance getter has found the
	/// ball at least once.
	/// </summary>
	public static bool isActive{get{return _instance != null;}}
	
	public static BallBehavior instance{
		get{
			// Lazy lookup is cached. If no ball exists it returns null and searches again on the
			// next call.
			if(_instance == null)
				_instance = FindObjectOfType(typeof(BallBehavior)) as BallBehavior;
			return _instance;
		}
	}

	public Transform attachedTrans;
	private Vector3 attachedTransBaseDiff;
	public Transform floor;
	public Vector3 hoopPos;
	private Rigidbody myRB;
	private Vector3 blockForce = new Vector3(500,200,400);
	private bool blocked;
	public int score;

	// Use this for initialization
	void Start () {
		myRB = GetComponent<Rigidbody>();
		attachedTrans = null;
	}
	
	// Update is called once per frame
	void Update () {
		// Only X and Z follow the hand, which leaves Y free for BounceBall to animate.
		if(attachedTrans!=null){
			SetPosX(attachedTrans.position.x,transform);
			SetPosZ(attachedTrans.position.z,transform);
		}
	}

	public void PlayerBounceBall(Transform handToFollow, float timeToBounce){
	
	}
	public void GetPickedUpByPlayer(Transform handToMoveTo, float timeToMove){
		myRB.velocity = Vector3.zero;
		// Kinematic with zero velocity so physics doesn't fight the scripted lerp.
		myRB.isKinematic = true;
		// Clears a stale block so it can't cut short the next shot.
		blocked = false;
		StartCoroutine(MoveToHand(handToMoveTo,timeToMove));
	}

	IEnumerator MoveToHand(Transform hand, float timeToMove){
		Vector3 startPos = transform.position;
		Vector3 targPos = hand.position;
		float t = 0;
		while(t<1){
			transform.position = Vector3.Lerp(startPos,targPos,t);
			yield return null;
			// Progress is deltaTime/timeToMove, so the move lasts about timeToMove seconds.
			t+=Time.deltaTime/timeToMove;
		}
		transform.position = targPos;
		// Attaching only after arrival keeps Update from snapping the ball during the glide.
		attachedTrans = hand;
	}

	public void NPCBounceBall(Transform handToFollow, float timeToBounce){
		StartCoroutine(BounceBall(handToFollow,timeToBounce));
	}

	IEnumerator BounceBall(Transform handToFollow, float timeToBounce){
		float startY = transform.localPosition.y;
		float targY = floor.localPosition.y+0.15f;
		float myY = 0;
		// Each half takes timeToBounce/2. The curve is 1-(1-t)³, so t=0.5 already covers 0.875 of
		// the drop.
		for(float t = 0; t < 1f; t+=Time.deltaTime/(timeToBounce/2f)){
			myY = Mathf.Lerp(startY,targY,t*t*t-3*t*t+3*t);
			SetPosY(myY,transform);
			yield return null;
		}
		for(float t = 0; t < 1f; t+=Time.deltaTime/(timeToBounce/2f)){
			myY = Mathf.Lerp(targY,startY,t*t*t);
			SetPosY(myY,transform);
			yield return null;
		}
		// The loops stop before t reaches 1, so this restores the exact start height.
		SetPosY(startY,transform);
	}

	public void ShootPlayer(float powerPercent){
		attachedTrans = null;
		StartCoroutine(ShootToHoop(1,true));
	}
	public void ShootAndMake(float shotTime){
		attachedTrans = null;
		StartCoroutine(ShootToHoop(shotTime,false));
	}

	IEnumerator ShootToHoop(float shotTime, bool isPlayer){
		float startX = transform.position.x;
		float targX = hoopPos.x;
		float setX = 0;

		float startZ = transform.position.z;
		float targZ = hoopPos.z;
		float setZ = 0;

		float startY = transform.position.y;
		float targY = hoopPos.y;
		float setY = 0;

		float floorY = floor.position.y;

		for(float t = 0; t < 1f; t+=Time.deltaTime/shotTime){
			setX = Mathf.Lerp(startX,targX,t);
			setZ = Mathf.Lerp(startZ,targZ,t);
			// The factor goes from 0 to 1 but reaches 1.5 at t=0.5, so the ball arcs above the
			// hoop, which needs LerpUnclamped.
			setY = Mathf.LerpUnclamped(startY,targY,-2*t*t*t*t*t+3*t*t*t*t+t*t*t-7*t*t+6*t);
			transform.position = new Vector3(setX,setY,setZ);
			// Checked after each frame's move. A block exits before score is counted.
			if(blocked){
				AddBlockForce();
				yield break;
			}
			yield return null;
		}
		score++;
		// Multiplying by 4 makes the drop to the floor last about a quarter second.
		for(float t = 0; t < 1f; t+=Time.deltaTime*4){
			setY = Mathf.Lerp(targY,floorY,t*t*t);
			SetPosY(setY,transform);
			yield return null;
		}
		BounceForce();
	}

	void BounceForce(){
		float x = RandomPosNeg(300,800);
		float y = Random.Range(400f,600f);
		float z = RandomPosNeg(300,800);
		myRB.isKinematic = false;
		myRB.AddForce(x,y,z);
	}
	float RandomPosNeg(float min, float max){
		// Returns a magnitude between min and max with a random sign, each sign half the time.
		float x = Random.Range(min,max);
		float y = Random.Range(0f,1f);
		if(y<0.5f)
			return -x;
		return x;
	}
	void AddBlockForce(){
		float x = Random.Range(500f,600f);
		float y = Random.Range(200f,400f);
		float z = RandomPosNeg(300,500);
		myRB.isKinematic = false;
		blocked=false;
		myRB.AddForce(blockForce);
	}

	void OnCollisionEnter(Collision col){
		if(col.gameObject.tag=="NPC"){
			// Flag is consumed by ShootToHoop on its next frame.
			blocked=true;
			NPCBehavior.instance.hitBlock = true;
		}
	}

	void SetPosZ(float localPos, Transform toSet){
		// Each SetPos helper replaces one localPosition component and keeps the other two.
		toSet.localPosition = new Vector3(
			toSet.localPosition.x,	
			toSet.localPosition.y,
			localPos
		);
	}
	void SetPosY(float localPos, Transform toSet){
		toSet.localPosition = new Vector3(
			toSet.localPosition.x,
			localPos,
			toSet.localPosition.z
			);
	}
	void SetPosX(float localPos, Transform toSet){
		toSet.localPosition = new Vector3(
			localPos,	
			toSet.localPosition.y,
			toSet.localPosition.z
			);
	}
	void SetAngleZ(float angle, Transform toSet){
		// Same pattern for one localEulerAngles component.
		toSet.localEulerAngles = new Vector3(
			toSet.localEulerAngles.x,
			toSet.localEulerAngles.y,
			angle
			);
	}
	void SetAngleY(float angle, Transform toSet){
		toSet.localEulerAngles = new Vector3(
			toSet.localEulerAngles.x,
			angle,
			toSet.localEulerAngles.z
			);
	}
	void SetAngleX(float angle, Transform toSet){
		toSet.localEulerAngles = new Vector3(
			angle,
			toSet.localEulerAngles.y,
			toSet.localEulerAngles.z
			);
	}
}
