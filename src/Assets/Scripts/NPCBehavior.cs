/*
 * Runs a computer-controlled basketball opponent as a small state machine. Each frame Update acts
 * on myMoveState: it guards the player, chases a loose ball or carries the ball toward a shooting
 * spot, and does nothing while idle. Picking up the ball calls GetBall half a second later, and
 * GetBall picks a random spot from targetLocs. Reaching that spot starts Shoot, which fires the
 * ball through BallBehavior, turns colliders back on and runs to CenterSpot. Limb motion comes
 * from coroutines that interpolate an arm's local Y position and Z angle, and the class reads and
 * writes PlayerControls.instance fields.
 */
using UnityEngine;
using System.Collections;

public class NPCBehavior : MonoBehaviour {
	private static NPCBehavior _instance;
	/// <summary>
	/// True only once the cached reference has been filled, so it stays false until instance has
	/// been read, even if an NPCBehavior is in the scene.
	/// </summary>
	public static bool isActive{get{return _instance != null;}}
	
	/// <summary>
	/// Finds and caches the first NPCBehavior in the scene on first access; while none exists it
	/// returns null and searches again on every read.
	/// </summary>
	public static NPCBehavior instance{
		get{
			if(_instance == null)
				_instance = FindObjectOfType(typeof(NPCBehavior)) as NPCBehavior;
			return _instance;
		}
	}
	/// <summary>
	/// While idle, Update moves nothing, which leaves the pickup delay, the shot and RunToSpot in
	/// charge of the transform.
	/// </summary>
	public enum MoveState{idle,moving,defense,chasingBall};
	public MoveState myMoveState;
	/// <summary>
	/// Rest pose saved in Awake, indexed right arm, left arm, right leg, left leg; Dribble starts
	/// from the Z angle of entries 0 and 1.
	/// </summary>
	private Vector3[] baseLimbAngles = new Vector3[4];
	// [0] = rightArm
	private Vector3[] baseLimbPos = new Vector3[4];
	public Transform rightArm, leftArm, rightLeg, leftLeg;
	private bool dribbling, hasBall;
	/// <summary>
	/// Index 0 is used for the right arm and 1 for the left, so it needs at least two entries.
	/// </summary>
	public float[] dribbleAngle;
	public float dribbleArmDist;
	/// <summary>
	/// Seconds for one full dribble stroke; the shot's raising phase also lasts this long.
	/// </summary>
	public float dribbleTime;
	public Animator myAnim;
	public Collider[] allCols;

	public GameObject panelObj;

	/// <summary>
	/// Multiplies the hoop-to-player vector, so it is a fraction of that distance, not a fixed
	/// distance.
	/// </summary>
	public float desDistFromPlayer;
	public float minDistToMove;
	public Vector3 flatHoopPos;
	public Vector3 CenterSpot;
	public float chaseSpeed;
	public float pickUpDist;
	public bool hitBlock;

	Vector3 targetForShot;

	public Vector3[] targetLocs;


	// Use this for initialization
	void Awake () {
		baseLimbAngles[0] = rightArm.localEulerAngles;
		baseLimbAngles[1] = leftArm.localEulerAngles;
		baseLimbAngles[2] = rightLeg.localEulerAngles;
		baseLimbAngles[3] = leftLeg.localEulerAngles;
		baseLimbPos[0] = rightArm.localPosition;
		baseLimbPos[1] = leftArm.localPosition;
		baseLimbPos[2] = rightLeg.localPosition;
		baseLimbPos[3] = leftLeg.localPosition;
		myAnim = GetComponent<Animator>();

		dribbling = false;

		myMoveState = MoveState.defense;
		allCols = GetComponentsInChildren<Collider>();
	}

	void PrepHandShake(){
		StartCoroutine(PrepHandShakeAction());
	}

	IEnumerator PrepHandShakeAction(){
		float startYAng = leftArm.transform.localEulerAngles.y;
		float targYAng = 95.5f;
		float yA = 0f;
		float startZAng = leftArm.transform.localEulerAngles.z;
		float targZAng = 73.3f;
		float zA = 0f;
		float startYPos = leftArm.transform.localPosition.y;
		float targYPos = 1.96f;
		float yP = 0f;
		for(float t = 0; t < 1; t += Time.deltaTime*3){
			yA = Mathf.LerpAngle(startYAng,targYAng,t);
			zA = Mathf.LerpAngle(startZAng,targZAng,t);
			yP = Mathf.Lerp(startYPos,targYPos,t);
			SetAngleY(yA,leftArm);
			SetAngleZ(zA,leftArm);
			SetPosY(yP,leftArm);
			yield return null;
		}
	}

	IEnumerator DoHandShake(){
		yield break;
	}

	// Update is called once per frame
	void Update () {
		if(myMoveState==MoveState.defense){
			Defense();
		}

		if(myMoveState==MoveState.moving){
			Moving();
		}

		if(Input.GetKeyDown(KeyCode.B)){
			PrepHandShake();
		}

		if(myMoveState==MoveState.chasingBall){
			ChaseBall();
		}
	}
	
	void TextOn(){
		panelObj.SetActive(true);
	}
	void TextOn(string newText){
		panelObj.SetActive(true);
		panelObj.GetComponentInChildren<UnityEngine.UI.Text>().text = newText;
	}
	void TextOff(){
		panelObj.SetActive(false);
	}

	Vector3 DefensePos(){
		// Example: player parent at (10,0,0), hoop at (0,0,0) and a multiplier of 0.2 give a
		// direction of (10,0,0) and a guard spot of (12,0,0), with Y kept at the NPC's own height.
		Vector3 offensiveDirection = PlayerControls.instance.transform.parent.position-flatHoopPos;
		Vector3 defPos = PlayerControls.instance.transform.parent.position+offensiveDirection*desDistFromPlayer;
		defPos = new Vector3(defPos.x,transform.position.y,defPos.z);
		return defPos;
	}

	void Defense(){
		transform.position = DefensePos();
		transform.LookAt(PlayerControls.instance.transform.position);
		// The half turn points the model's back axis at the player, and zeroing X and Z keeps it
		// upright.
		transform.eulerAngles += new Vector3(0,180,0);
		transform.eulerAngles = new Vector3(
			0,
			transform.eulerAngles.y,
			0
			);
	}
	/// <summary>
	/// Takes one step of chaseSpeed per frame, so speed depends on frame rate; Y is dropped after
	/// normalizing, so a ball high overhead gives a short horizontal step.
	/// </summary>
	Vector3 PosTowardNoY(){
		Vector3 startPos = transform.position;
		float startY = startPos.y;
		Vector3 towards =  BallBehavior.instance.transform.position-transform.position;
		towards = towards.normalized;
		Vector3 pretendPos = startPos+towards*chaseSpeed;
		return new Vector3(pretendPos.x,startY,pretendPos.z);
	}
	void ChaseBall(){
		if(PlayerControls.instance.hasBall){
			myMoveState = MoveState.defense;
		}else if(Vector3.Distance(
			new Vector3(
				transform.position.x,
				BallBehavior.instance.transform.position.y,
				transform.position.z),BallBehavior.instance.transform.position)<pickUpDist){
			GetBallFromGround();
		}else{
			transform.position =PosTowardNoY();
		}
	}

	public void GetBallFromGround(){
		// The idle state stops Update from moving the NPC during the 0.5 second delay before
		// GetBall takes possession.
		BallBehavior.instance.GetPickedUpByPlayer(leftArm,0.5f);//leftArm
		Invoke("GetBall",0.5f);
		myMoveState = MoveState.idle;
		DisableCols();
		PlayerControls.instance.myOffDef = PlayerControls.OffDef.defense;
	}
	void GetBall(){
		// Moves possession from the player to the NPC, then picks a shooting spot before Moving
		// starts using it.
		hasBall = true;
		PlayerControls.instance.hasBall = false;
		myMoveState = MoveState.moving;
		ChooseTarget();
	}

	public void GoForBlock(){
		StartCoroutine(BlockShot());
	}

	/// <summary>
	/// Runs in three phases, about half a second each: raise both arms and jump, fall, then lower
	/// the arms. The jump eases out with 1-(1-t)^3, so at t=0.5 it has already climbed 0.875 of the
	/// 8 units. The fall eases in with t^3, so at t=0.5 it has dropped only 0.125.
	/// </summary>
	IEnumerator BlockShot(){
		float leftArmStartPos = leftArm.localPosition.y;
		float lAP = 0;
		float armMoveDist = 1.6f;
		float leftArmStartAngle = leftArm.eulerAngles.z;
		float leftArmTargAngle = 166;
		float lAA = 0;

		float rightArmStartPos = rightArm.localPosition.y;
		float rAP = 0;
		float rightArmStartAngle = rightArm.eulerAngles.z;
		float rightArmTargAngle = 210;
		float rAA = 0;

		float startPosY = transform.position.y;
		float jumpDist = 8;
		float targPosY = transform.position.y+jumpDist;
		float posY = 0;

		for(float t = 0; t < 1; t+=Time.deltaTime*2){
			lAP = Mathf.Lerp(leftArmStartPos,leftArmStartPos+armMoveDist,t);
			SetPosY(lAP,leftArm);
			lAA = Mathf.LerpAngle(leftArmStartAngle,leftArmTargAngle,t);
			SetAngleZ(lAA,leftArm);

			rAP = Mathf.Lerp(rightArmStartPos,rightArmStartPos+armMoveDist,t);
			SetPosY(rAP,rightArm);
			rAA = Mathf.LerpAngle(rightArmStartAngle,rightArmTargAngle,t);
			SetAngleZ(rAA,rightArm);

			//gets higher as time goes on

			posY = Mathf.Lerp(startPosY,targPosY,t*t*t-3*t*t+3*t);
			SetPosY(posY,transform);
			yield return null;
		}
		for(float t = 0; t < 1; t+=Time.deltaTime*2){
			posY = Mathf.Lerp(targPosY,startPosY,t*t*t);
			SetPosY(posY,transform);
			yield return null;
		}
		// The fall loop stops just short of t=1, so the height is snapped back to the exact
		// starting value.
		posY = startPosY;
		SetPosY(posY,transform);
		for(float t = 0; t < 1; t+=Time.deltaTime*2){
			lAP = Mathf.Lerp(leftArmStartPos+armMoveDist,leftArmStartPos,t);
			SetPosY(lAP,leftArm);
			lAA = Mathf.LerpAngle(leftArmTargAngle,leftArmStartAngle,t);
			SetAngleZ(lAA,leftArm);

			rAP = Mathf.Lerp(rightArmStartPos+armMoveDist,rightArmStartPos,t);
			SetPosY(rAP,rightArm);
			rAA = Mathf.LerpAngle(rightArmTargAngle,rightArmStartAngle,t);
			SetAngleZ(rAA,rightArm);
			yield return null;
		}
		// hitBlock is only read here; when it is set, the NPC goes straight into chasing the ball
		// after the block.
		if(hitBlock){
			StartChase();
		}
	}
	public void StartChase(){
		hitBlock = false;
		myMoveState = MoveState.chasingBall;
		myAnim.SetTrigger("StartMoving");
	}

	/// <summary>
	/// Setting idle stops Update from steering, so RunToSpot alone moves the NPC.
	/// </summary>
	void MoveToSpot(Vector3 spot){
		myMoveState = MoveState.idle;
		myAnim.SetTrigger("StartMoving");
		StartCoroutine(RunToSpot(spot));
	}

	void Moving(){
		// A new dribble starts only after the last one clears its flag, which gives a repeating
		// bounce while the NPC moves.
		if(!dribbling && hasBall){
			DribbleStart(leftArm);
		}
		transform.LookAt(flatHoopPos);
		transform.eulerAngles += new Vector3(0,180,0);
		transform.eulerAngles = new Vector3(
			0,
			transform.eulerAngles.y,
			0
			);
		MoveToTarget();
		// Coming within half a unit of the spot ends the run and starts the shot.
		if(Vector3.Distance(transform.position, targetForShot)<0.5f){
			StopMoving();
		}
	}

	void ChooseTarget(){
		// The integer Random.Range excludes its upper bound, so any index can be chosen; an empty
		// array makes this index throw.
		targetForShot = targetLocs[Random.Range(0,targetLocs.Length)];
	}

	void MoveToTarget(){
		// Moves a fixed 0.25 units per frame.
		transform.position = Vector3.MoveTowards(transform.position,targetForShot,0.25f);
	}

	void StopMoving(){
		StopMoving(true);
	}
	/// <summary>
	/// The false path comes from RunToSpot and only stops the animation and state.
	/// </summary>
	void StopMoving(bool shot){
		myAnim.SetTrigger("StopMoving");
		myMoveState = MoveState.idle;
		if(shot)
			StartCoroutine(Shoot(leftArm));
		else{
		}
	}

	IEnumerator RunToSpot(Vector3 spot){
		Vector3 startPos = transform.position;
		Vector3 targPos = spot;
		// Dividing by 5 makes the run last about five seconds whatever the distance.
		for(float t = 0; t < 1; t+=Time.deltaTime/5){
			transform.position = Vector3.Lerp(startPos,targPos,t);
			yield return null;
		}
		StopMoving(false);
		if(BallBehavior.instance.score>=5){
		}
		yield break;
	}

	void DribbleStart(Transform hand){
		StartCoroutine(Dribble(hand));
	}

	/// <summary>
	/// Each half of the stroke lasts dribbleTime/2. On the way down the angle eases out while the
	/// height drops linearly; on the way up both are linear. Example: a dribbleTime of 0.6 gives
	/// two 0.3 second halves plus the 0.5 second pause, so a new dribble starts about every 1.1
	/// seconds.
	/// </summary>
	IEnumerator Dribble(Transform hand){
		dribbling = true;
		BallBehavior.instance.NPCBounceBall(hand,dribbleTime);
		float startAngle = 0;
		float targAngle = 0;
		float hA = 0;
		float startPos = hand.localPosition.y;
		float targPos = startPos - dribbleArmDist;
		float hP = 0;
		if(hand == rightArm){
			startAngle = baseLimbAngles[0].z;
			targAngle = dribbleAngle[0];
		}else{
			startAngle = baseLimbAngles[1].z;
			targAngle = dribbleAngle[1];
		}
		for(float t = 0; t < 1; t+=Time.deltaTime/(dribbleTime/2)){
			hA = Mathf.LerpAngle(startAngle, targAngle, t*t*t-3*t*t+3*t);
			hP = Mathf.Lerp(startPos,targPos,t);
			SetPosY(hP,hand);
			SetAngleZ(hA,hand);
			yield return null;
		}
		//u=x^{3}-3x^{2}+3x
		for(float t = 0; t < 1; t+=Time.deltaTime/(dribbleTime/2)){
			hA = Mathf.LerpAngle(targAngle, startAngle, t);
			hP = Mathf.Lerp(targPos,startPos,t);
			SetPosY(hP,hand);
			SetAngleZ(hA,hand);
			yield return null;
		}
		// Snaps back to the rest pose because the loop never reaches t=1.
		SetAngleZ(startAngle,hand);
		SetPosY(startPos,hand);
		yield return new WaitForSeconds(0.5f);
		dribbling = false;
	}

	IEnumerator Pass(NPCBehavior targetPlayer){
		yield break;
	}
	void DisableCols(){
		foreach(Collider col in allCols){
			col.enabled=false;
		}
	}
	void EnableCols(){
		foreach(Collider col in allCols){
			col.enabled=true;
		}
	}
	/// <summary>
	/// Waits for any running dribble to finish so two coroutines don't drive the same hand. The arm
	/// rises over dribbleTime, holds for half a second, then drops back over half that time.
	/// Colliders are turned back on before the run to the center.
	/// </summary>
	IEnumerator Shoot(Transform hand){
		if(!hasBall)
			yield break;
		DisableCols();
		while(dribbling)
			yield return null;
		// Reads the body's Z angle, which Moving has just set to 0, so the arm swings from 0.
		float startAngle = transform.eulerAngles.z;
		float targAngle = 130;
		float hA = 0;
		float startPos = hand.localPosition.y;
		float targPos = startPos + 2;
		float hP = 0;
		hasBall = false;
		if(hand == rightArm){
		}else{
		}
		BallBehavior.instance.ShootAndMake(1);
		for(float t = 0; t < 1; t+=Time.deltaTime/(dribbleTime)){
			hA = Mathf.LerpAngle(startAngle, targAngle, t*t*t-3*t*t+3*t);
			hP = Mathf.Lerp(startPos,targPos,t);
			SetPosY(hP,hand);
			SetAngleZ(hA,hand);
			yield return null;
		}
		yield return new WaitForSeconds(0.5f);
		for(float t = 0; t < 1; t+=Time.deltaTime/(dribbleTime/2)){
			hA = Mathf.LerpAngle(targAngle, startAngle, t);
			hP = Mathf.Lerp(targPos,startPos,t);
			SetPosY(hP,hand);
			SetAngleZ(hA,hand);
			yield return null;
		}
		hand.eulerAngles = new Vector3(hand.eulerAngles.x,hand.eulerAngles.y,60);
		SetPosY(startPos,hand);
		EnableCols();
		MoveToCenter();
	}

	void MoveToCenter(){
		MoveToSpot(CenterSpot);
	}

	/// <summary>
	/// Each setter replaces one local component and keeps the other two. The angle setters rebuild
	/// from localEulerAngles, which Unity recomputes from the rotation and which can differ from
	/// the values that were written.
	/// </summary>
	void SetPosZ(float localPos, Transform toSet){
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

	IEnumerator Steal(){
		yield break;
	}
}
