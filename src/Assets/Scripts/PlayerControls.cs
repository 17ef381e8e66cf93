/*
 * Controls the player's basketball character. Each frame Update reads the keyboard, moves a parent
 * Rigidbody and starts coroutines that animate the limbs for running, bending to pick up,
 * dribbling and shooting. The flags myMS, pickingUp, dribbling, cueingShot and midShot are shared
 * state that each coroutine sets and clears, and Update checks them so that only one action of
 * each kind runs at a time. Awake starts the player frozen, and GetChecked, invoked one second
 * later, hands over the ball and allows movement. The ball and opponent are reached through the
 * BallBehavior and NPCBehavior singletons.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class PlayerControls : MonoBehaviour
{
    enum MoveState { canMove, frozen };
    public enum OffDef { offense, defense };
	static PlayerControls _instance;

    Rigidbody myRB;
    public Vector3 hoopPos;
    public Transform npcPos;
    public OffDef myOffDef;

    /// <summary>
    /// Moving is called only while this is canMove, so pick-ups and shots freeze input by setting
    /// it to frozen.
    /// </summary>
    MoveState myMS;
    public bool hasBall;
    bool dribbling;

    public float xSpeed, zSpeed;
    Vector3 ballHoldSpot;
    public Transform leftArm;
    public float ballDistToPickUp;

    /// <summary>
    /// Object turned each frame in Moving to face the ball, the opponent or a fixed court point,
    /// found by name in Awake.
    /// </summary>
    Transform rotObj;
    bool isMoving;
    public Transform rightArm, rightLeg, leftLeg, head,torso;

    /// <summary>
    /// Busy flags; midRun stops Moving from stacking run coroutines, and the rest gate what Update
    /// may start.
    /// </summary>
    bool midRun, pickingUp, cueingShot, midShot;
    public float dribbleTime, dribbleArmDist;
    public float shootDistY, shootDistX, shootRot;

    /// <summary>
    /// Only reports whether an instance is already cached; unlike instance, it never searches the
    /// scene.
    /// </summary>
    public static bool isActive
    {
        get { return _instance != null; }
    }

    public static PlayerControls instance
    {
        get
        {
            // Lazily cached scene lookup; stays null if no PlayerControls exists.
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(PlayerControls)) as PlayerControls;
            }

            return _instance;
        }
    }

	void RunLegs()
	{
		StartCoroutine (RunAction());
	}

	/// <summary>
	/// Three phases of about a quarter second each (t grows by deltaTime*4): left leg forward,
	/// right leg forward while the left returns, then right leg back.
	/// </summary>
	IEnumerator RunAction()
	{
		midRun = true;
        
		float lSA=leftLeg.localEulerAngles.x, lTA=45;
		float rSA=rightLeg.localEulerAngles.x, rTA=45;
		float lA = 0, rA=0;
        Vector3 rLSP = rightLeg.localPosition;
        Vector3 lLTP = new Vector3(1.78f, -6.35f, -10.16f);
        Vector3 lLSP = leftLeg.localPosition;
        Vector3 rLTP = new Vector3(0.5f, -6.35f, -12.68f);
		
		// The loop exits before t reaches 1, so the last pose is close to, but not exactly, the
		// target.
		for (float t=0f;t<1f;t+=Time.deltaTime*4f)
		{
			// Ease-out curve equal to 1-(1-t)^3; for example t=0.5 gives 0.875, so most of the
			// motion happens early.
			float finT = t*t*t-3f*t*t+3f*t;
			 
			lA = Mathf.LerpAngle(lSA, lTA, finT);
			SetAngleX(lA, leftLeg);
            leftLeg.localPosition = Vector3.Lerp(lLSP,lLTP,finT);

			yield return null;
		}
        for (float t = 0f; t < 1f; t += Time.deltaTime * 4f)
        {
            float finT = t * t * t - 3f * t * t + 3f * t;

            rA = Mathf.LerpAngle(rSA, rTA, finT);
            SetAngleX(rA, rightLeg);
            rightLeg.localPosition = Vector3.Lerp(rLSP, rLTP, finT);

            lA = Mathf.LerpAngle(lTA, lSA, finT);
            SetAngleX(lA, leftLeg);
            leftLeg.localPosition = Vector3.Lerp(lLTP, lLSP, finT);

            yield return null;
        }
        for (float t = 0f; t < 1f; t += Time.deltaTime * 4f)
        {
            float finT = t * t * t - 3f * t * t + 3f * t;

            rA = Mathf.LerpAngle(rTA, rSA, finT);
            SetAngleX(rA, rightLeg);
            rightLeg.localPosition = Vector3.Lerp(rLTP, rLSP, finT);

            yield return null;
        }
        midRun = false;
	}

	/// <summary>
	/// Bends over about half a second, tries to grab the ball at the lowest point, pauses 0.25 s,
	/// straightens again and then hands control back through EndPickUp.
	/// </summary>
	IEnumerator BendAction()
	{
		float tSA = torso.localEulerAngles.x, tTA = -60;
		float tA = 0;
		Vector3 hSP = head.localPosition;
		Vector3 hTarg = new Vector3(3.1f, -0.57f, -11.5f);
		Vector3 rAP = rightArm.localPosition;
		Vector3 rTP = new Vector3(0f,-0.27f,-1.12f);
		
		float rSA=0f, rTA=45;
		float rA = 0;
		float lSA=0, lTA=45;
        float lA = 0;
		Vector3 lSP = leftArm.localPosition;
		Vector3 lTP = new Vector3 (0.33f, -0.54f, -0.81f);

		for (float t=0f;t<1f;t+=Time.deltaTime*2f)
		{			 
			tA = Mathf.LerpAngle(tSA, tTA, t*t*t-3f*t*t+3f*t);
			SetAngleX (tA, torso);
			head.localPosition = Vector3.Lerp(hSP,hTarg,t*t*t-3f*t*t+3f*t);
			rightArm.localPosition = Vector3.Lerp (rAP, rTP, t*t*t-3f*t*t+3f*t);
			rA = Mathf.LerpAngle(rSA,rTA,t*t*t-3f*t*t+3f*t);
			SetAngleX(rA, rightArm);

			lA = Mathf.LerpAngle(lSA,lTA,t*t*t-3f*t*t+3f*t);
			SetAngleX(lA, leftArm);
			leftArm.localPosition = Vector3.Lerp(lSP,lTP,t*t*t-3f*t*t+3f*t);
			yield return null;
		}

		PickUpBall ();
		yield return new WaitForSeconds (0.25f);
		
		for (float t=0f;t<1f;t+=Time.deltaTime*2f)
		{			 
			// The return uses t^3 (ease-in) instead of the ease-out used going down.
			tA = Mathf.LerpAngle(tTA, tSA, t*t*t);
			SetAngleX (tA, torso);
			head.localPosition = Vector3.Lerp(hTarg, hSP, t*t*t);
			rightArm.localPosition = Vector3.Lerp (rTP,rAP, t*t*t);
			rA = Mathf.LerpAngle(rTA,rSA,t*t*t);
			SetAngleX(rA, rightArm);
			
			lA = Mathf.LerpAngle(lTA,lSA, t*t*t);
			SetAngleX(lA, leftArm);
			leftArm.localPosition = Vector3.Lerp(lTP,lSP, t*t*t);
			yield return null;
		}

		EndPickUp ();
	}

    void Awake()
    {
        // The Rigidbody is on a parent object, so velocity set here moves the whole rig.
        myRB = GetComponentInParent<Rigidbody>();

        myMS = MoveState.frozen;

        myOffDef = OffDef.offense;
        hasBall = false;
        // Movement stays frozen until this call gives the player the ball one second after start.
        Invoke("GetChecked", 1f);
        // Throws if no object named RotObj exists, because GetComponent is called on the result of
        // Find.
        rotObj = GameObject.Find("RotObj").GetComponent<Transform>();

    }

    void Update()
    {
        if (cueingShot && !dribbling && !midShot){}
        else
        {	
			// Releasing Space clears cueingShot, which ends the wait loop in ShootAction and
			// releases the ball.
			if (Input.GetKeyUp(KeyCode.Space))
			{
				EndShot ();			
			}
			
			
			if (myMS == MoveState.canMove)
			{Moving();}
			
			// Restarts the dribble each time the previous Dribble coroutine finishes, as long as
			// the player holds the ball on offense and is not picking up or shooting.
			if (hasBall&&!dribbling&&!pickingUp&&!midShot && myOffDef!=OffDef.defense)
			{
				DribbleStart();
			}

			// Space with the ball shoots on offense or passes control to the NPC on defense;
			// without the ball it starts the bend-and-pick-up.
			if (hasBall && !pickingUp && Input.GetKeyDown(KeyCode.Space))
			{            
				
					if (myOffDef == OffDef.offense)
					{
						Shoot();
					}
					else
					{
						CheckToNPC();
					}
				   			
			}
			else if (!hasBall && !pickingUp && Input.GetKeyDown(KeyCode.Space))
			{PickUp();}
        }
        // Restart and quit are checked outside the gated block, so they work during any action.
        if (Input.GetKeyDown(KeyCode.R))
        {
            RestartGame();
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
        }
    }

    void PrepHandShake()
    {
        StartCoroutine(PrepHandShakeAction());
    }
    /// <summary>
    /// Turns the left arm toward y 60 and z 70 degrees over about a third of a second.
    /// </summary>
    IEnumerator PrepHandShakeAction()
    {
        float startYAng = leftArm.localEulerAngles.y;
        float targYAng = 60;
        float yA = 0;
        float startZAng = leftArm.localEulerAngles.z;
        float targZAng = 70;
        float zA = 0;
        float startYPos = leftArm.localPosition.y;
        float targYPos = 1.4f;
        float xP = 0;

        for (float t = 0; t < 1; t += Time.deltaTime*3f)
        {
            yA = Mathf.LerpAngle(startYAng, targYAng, t);
            zA = Mathf.LerpAngle(startZAng, targZAng, t);
            xP = Mathf.Lerp(startYPos, targYPos, t);

            SetAngleY(yA, leftArm);
            SetAngleZ(zA, leftArm);
            SetPosX(xP, leftArm);

            yield return null;
        }

    }

    bool NearBall()
    {
        // The ball counts as near only when nothing holds it and it lies within ballDistToPickUp
        // of the left arm's world position.
        if (BallBehavior.instance.attachedTrans == null && Vector3.Distance(BallBehavior.instance.transform.position, leftArm.position) < ballDistToPickUp)
        {
            return true;
        }
        return false;
    }

    void CheckToNPC()
    {
        NPCBehavior.instance.GetBallFromGround();
    }

    void PickUp()
    {
        // Freezing and zeroing velocity first keeps the body still while BendAction runs.
        myMS = MoveState.frozen;
        myRB.velocity = Vector3.zero;
        pickingUp = true;
        StartCoroutine(BendAction());

    }
    void EndPickUp()
    {
        myMS = MoveState.canMove;
        pickingUp = false;
    }

    void PickUpBall()
    {
        // Called at the bottom of the bend; if the ball is out of reach the pick-up animation
        // still completes with no ball.
        if (NearBall() && !hasBall)
        {
            BallBehavior.instance.GetPickedUpByPlayer(leftArm,0.5f);
            hasBall = true;
        }

    }

    void GetChecked()
    {
        // Gives the ball unconditionally, without the distance check that PickUpBall uses.
        BallBehavior.instance.GetPickedUpByPlayer(leftArm, 0.5f);
        hasBall = true;
        myMS = MoveState.canMove;
        myOffDef = OffDef.offense;
    }

    void DribbleStart()
    {
         StartCoroutine(Dribble(leftArm));
    }
    IEnumerator Dribble(Transform hand)
    {
        // Set first so Update starts no second dribble while this one runs.
        dribbling = true;
        BallBehavior.instance.NPCBounceBall(hand, dribbleTime);

        float startAngle = 0;
        float targAngle = -30;
        float hA;

        float startPos = hand.localPosition.y;
        float targPos = startPos - dribbleArmDist;
        float hP;
        
        // Each half lasts dribbleTime/2; with dribbleTime 0.6 the hand moves down for 0.3 s and
        // back up for 0.3 s.
        for (float t = 0; t < 1; t += Time.deltaTime / (dribbleTime / 2f))
        {
            hA = Mathf.LerpAngle(startAngle, targAngle, t*t*t-3f*t*t+3f*t);
            hP = Mathf.Lerp(startPos, targPos, t);

            SetPosY(hP, hand);
            SetAngleZ(hA, hand);

            yield return null;
        }

        for (float t = 0; t < 1; t += Time.deltaTime / (dribbleTime / 2f))
        {
            hA = Mathf.LerpAngle(targAngle, startAngle, t);
            hP = Mathf.Lerp(targPos, startPos, t);

            SetPosY(hP, hand);
            SetAngleZ(hA,hand);

            yield return null;
        }
        // Snaps to the exact start values because the loops stop just short of t=1.
        SetAngleZ(startAngle, hand);
        SetPosY(startPos, hand);
        // dribbling stays true through this pause, which spaces out bounces unless a shot is being
        // cued.
        if (!cueingShot)
        {yield return new WaitForSeconds(0.5f);}
        dribbling = false;
    }

    void RestartGame()
    {
        Application.LoadLevel(0);
    }

    void TryToBlock()
    {

    }

    void Shoot()
    {
        StartCoroutine(ShootAction());
        myMS = MoveState.frozen;
        midShot = true;
        cueingShot = true;
    }

    void EndShot()
    {
        cueingShot = false;
    }

    /// <summary>
    /// Raises and turns the left arm, holds while Space is down, releases the ball, then lowers the
    /// arm and restores movement.
    /// </summary>
    IEnumerator ShootAction()
    {
        int framesRun = 0;
        int maxFramesRun = 100;
        float startPos = leftArm.transform.localPosition.y;
        float targPos = leftArm.transform.localPosition.y + shootDistY;
        float yPos = 0;

        float startRot = leftArm.transform.localEulerAngles.z;
        float targRot = leftArm.transform.localEulerAngles.z + shootRot;
        float zRot = 0;

        float startPosX = leftArm.transform.localPosition.x;
        float targPosX = leftArm.transform.localPosition.x + shootDistX;
        float xPos = 0;

        // Runs for about a third of a second; at 60 fps t grows by about 0.05, giving roughly 20
        // frames.
        for (float t = 0; t < 1; t += Time.deltaTime*3)
        {
            yPos = Mathf.Lerp(startPos, targPos, t);
            zRot = Mathf.Lerp(startRot, targRot, t);
            xPos = Mathf.Lerp(startPosX, targPosX, t);

            SetPosY(yPos, leftArm);
            SetAngleZ(zRot, leftArm);
            SetPosX(xPos, leftArm);

            framesRun++;

            yield return null;
        }

        // If Space was already released during the raise, this loop ends at once.
        while (cueingShot)
        {yield return null;}

        // Shot power is the frame count of the raise divided by 100; 20 frames gives 0.2.
        BallBehavior.instance.ShootPlayer((float)framesRun/maxFramesRun);
        NPCBehavior.instance.GoForBlock();
        // Cleared here so Update does not restart a dribble after the ball leaves the hand.
        hasBall = false;

        for (float t = 0; t < 1; t += Time.deltaTime*2)
        {
            yPos = Mathf.Lerp(targPos, startPos, t);
            zRot = Mathf.Lerp(targRot, startRot, t);
            xPos = Mathf.Lerp(targPosX, startPosX, t);

            SetPosY(yPos, leftArm);
            SetAngleZ(zRot, leftArm);
            SetPosX(xPos, leftArm);

            yield return null;
        }

        myMS = MoveState.canMove;
        midShot = false;
        cueingShot = false;
    }

    bool BehindComputer()
    {
        return true;
    }

    void Moving()
    {
			// Velocity is replaced from the input axes every frame, so any vertical velocity is
			// dropped; Horizontal 1 with xSpeed 5 gives x velocity 5.
			myRB.velocity = Vector3.zero;
		
			float x = Input.GetAxis ("Horizontal") * xSpeed;
			float y = Input.GetAxis ("Vertical") * zSpeed;

			myRB.velocity = new Vector3 (x, 0f, y);
			
			// A step cycle starts only above 0.2 speed and when none is running.
			if (myRB.velocity.magnitude>0.2f && !midRun)
			{
				RunLegs();
			}
			
			if (!hasBall)
			{
				rotObj.LookAt (BallBehavior.instance.transform.position);
				// Adds a 90-degree yaw offset, then zeroes pitch and roll so the body only turns
				// around the vertical axis.
				rotObj.localEulerAngles = rotObj.localEulerAngles + new Vector3(0f,90,0f);
				rotObj.localEulerAngles = new Vector3(0f, rotObj.localEulerAngles.y, 0f);
			}
			else if (myOffDef==OffDef.defense)
			{
				rotObj.LookAt (NPCBehavior.instance.transform.position);
				rotObj.localEulerAngles = rotObj.localEulerAngles + new Vector3(0f,90,0f);
				rotObj.localEulerAngles = new Vector3(0f, rotObj.localEulerAngles.y, 0f);
			}
			else if (hasBall)
			{
				// With the ball on offense the body faces this fixed point.
				rotObj.LookAt (new Vector3(-32.2f, 3.06f, 0));
				rotObj.localEulerAngles = rotObj.localEulerAngles + new Vector3(0f,90,0f);
				rotObj.localEulerAngles = new Vector3(0f, rotObj.localEulerAngles.y, 0f);
			}

    }

	/// <summary>
	/// Each setter rebuilds the whole vector, since components of the copied Vector3 returned by
	/// the property cannot be assigned on their own.
	/// </summary>
	void SetPosZ(float localPos, Transform toSet)
	{
		toSet.localPosition = new Vector3 (toSet.localPosition.x, toSet.localPosition.y, localPos);
	}

	void SetPosY(float localPos, Transform toSet)
	{
		toSet.localPosition = new Vector3 (toSet.localPosition.x, localPos, toSet.localPosition.z);
	}

	void SetPosX(float localPos, Transform toSet)
	{
		toSet.localPosition = new Vector3 (localPos, toSet.localPosition.y, toSet.localPosition.z);
	}

	void SetAngleZ(float angle, Transform toSet)
	{
		toSet.localEulerAngles = new Vector3 (toSet.localEulerAngles.x, toSet.localEulerAngles.y, angle);
	}

	void SetAngleY(float angle, Transform toSet)
	{
		toSet.localEulerAngles = new Vector3 (toSet.localEulerAngles.x, angle, toSet.localEulerAngles.z);
	}

	void SetAngleX(float angle, Transform toSet)
	{
		toSet.localEulerAngles = new Vector3 (angle, toSet.localEulerAngles.y, toSet.localEulerAngles.z);
	}

}
