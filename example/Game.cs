// The engine's part of the game: the two scenes as the editor held them (scene 0 the cover,
// scene 1 the court), and frames run with the keys held in each.
using UnityEngine;
using UnityEngine.UI;

public static class Game {
	/// <summary>
	/// The same point becomes the ball's and the player's hoopPos and, with y set to 0, the NPC's
	/// flatHoopPos, so changing it here moves the target for all three.
	/// </summary>
	static readonly Vector3 hoop = new Vector3(-32.2f, 3.06f, 0);

	/// <summary>
	/// The builders must be registered before Engine.Start, because Start loads scene 0 at once by
	/// looking up its index in Engine.scenes. A dictionary lookup of a missing index would throw.
	/// </summary>
	public static void Start(){
		Engine.scenes[0] = Cover;
		Engine.scenes[1] = Court;
		Engine.Start(0);
	}

	// Runs frames with these keys held; the run ends early when the game quits.
	public static void Run(int frames, params KeyCode[] keys){
		// The quit check comes before every frame, so frames left after Escape are skipped. For
		// example, TipOff's 81 frames plus one Escape frame stop the clock at 82 however many
		// frames were asked for.
		for(int i = 0; i < frames && !Engine.quit; i++)
			Engine.Frame(keys);
	}

	/// <summary>
	/// Outside scene 1 only the frame and scene are returned, since the player, NPC and ball read
	/// below are built only by Court.
	/// </summary>
	public static string State(){
		string state = "frame " + Engine.frame + " scene " + Engine.scene;
		if(Engine.scene != 1)
			return state;
		PlayerControls player = PlayerControls.instance;
		NPCBehavior npc = NPCBehavior.instance;
		BallBehavior ball = BallBehavior.instance;
		// The ball's holder is found by comparing attachedTrans with the player's left arm. Any
		// other attached transform is reported as NPC.
		string holder = ball.attachedTrans == null ? "loose" : ball.attachedTrans == player.leftArm ? "player" : "NPC";
		return state + " score " + ball.score
			+ " | player x " + player.transform.parent.position.x.ToString("0.00") + " z " + player.transform.parent.position.z.ToString("0.00")
			+ (player.hasBall ? " has the ball" : " no ball") + " on " + player.myOffDef
			+ " | NPC " + npc.myMoveState + " at " + npc.transform.position
			+ " | ball at " + ball.transform.position + " " + holder;
	}

	static void Cover(){
		new GameObject("Cover").AddComponent<CoverBehav>();
	}

	/// <summary>
	/// Every field is set here, before any script runs, because Swap sends Awake only after this
	/// builder returns.
	/// </summary>
	static void Court(){
		GameObject floor = new GameObject("Floor");
		// A box 10 high centred 5 below the origin puts the floor's top surface at y 0.
		Box(floor, 1000, 10, 1000).center = new Vector3(0, -5, 0);

		GameObject ball = Part("Ball", null, 0, 1.3f, 0);
		Box(ball, 0.24f, 0.24f, 0.24f);
		// The ball starts kinematic. The shot test shows it is no longer kinematic after a shot
		// leaves the hand.
		ball.AddComponent<Rigidbody>().isKinematic = true;
		BallBehavior ballBehavior = ball.AddComponent<BallBehavior>();
		ballBehavior.floor = floor.transform;
		ballBehavior.hoopPos = hoop;

		// The body at x -10 carries the Rigidbody and collider. PlayerControls and the limbs sit
		// on the child RotObj, so turning RotObj turns the limbs while the body's own rotation is
		// left alone.
		GameObject body = Part("Player", null, -10, 1, 0);
		body.AddComponent<Rigidbody>();
		Box(body, 0.6f, 2, 0.6f);
		GameObject rotObj = Part("RotObj", body.transform, 0, 0, 0);
		PlayerControls player = rotObj.AddComponent<PlayerControls>();
		player.torso = Part("torso", rotObj.transform, 0, 0.3f, 0).transform;
		player.head = Part("head", rotObj.transform, 0, 0.9f, 0).transform;
		// The left arm's offset differs from the right arm's. The left arm is the transform
		// compared with the ball's holder in State and in the tests.
		player.leftArm = Part("leftArm", rotObj.transform, -0.3f, 0.3f, -0.5f).transform;
		player.rightArm = Part("rightArm", rotObj.transform, 0, 0.3f, 0.5f).transform;
		player.leftLeg = Part("leftLeg", rotObj.transform, 0, -0.6f, -0.2f).transform;
		player.rightLeg = Part("rightLeg", rotObj.transform, 0, -0.6f, 0.2f).transform;
		player.hoopPos = hoop;
		player.xSpeed = player.zSpeed = 8;
		player.ballDistToPickUp = 1.5f;
		player.dribbleTime = 0.5f;
		player.dribbleArmDist = 0.3f;
		player.shootDistY = 0.8f;
		player.shootDistX = -0.2f;
		player.shootRot = 60;

		// The NPC starts at x -16, six units nearer the hoop than the player. Its tag is also
		// given to both arms below.
		GameObject npc = Part("NPC", null, -16, 1, 0);
		npc.tag = "NPC";
		Box(npc, 0.8f, 2, 1);
		npc.AddComponent<Animator>();
		NPCBehavior npcBehavior = npc.AddComponent<NPCBehavior>();
		npcBehavior.rightArm = Part("rightArm", npc.transform, 0, 0.6f, 0.65f).transform;
		npcBehavior.leftArm = Part("leftArm", npc.transform, 0, 0.6f, -0.65f).transform;
		// Each arm gets the NPC tag and a collider of its own, so the arms as well as the body can
		// meet the ball.
		foreach(Transform arm in new[] { npcBehavior.rightArm, npcBehavior.leftArm }){
			arm.gameObject.tag = "NPC";
			Box(arm.gameObject, 0.3f, 1, 0.3f);
		}
		npcBehavior.rightLeg = Part("rightLeg", npc.transform, 0, -0.6f, 0.2f).transform;
		npcBehavior.leftLeg = Part("leftLeg", npc.transform, 0, -0.6f, -0.2f).transform;
		npcBehavior.panelObj = Part("Panel", null, 0, 0, 0);
		Part("Text", npcBehavior.panelObj.transform, 0, 0, 0).AddComponent<Text>();
		npcBehavior.dribbleAngle = new float[] { 30, -30 };
		npcBehavior.dribbleArmDist = 0.3f;
		npcBehavior.dribbleTime = 0.5f;
		// The defence test expects the NPC to stand 30% of the way from the player toward the
		// hoop. With the body at x -10, z 2, that is x -10 - 0.3 × 22.2 = -16.66 and z 1.4.
		npcBehavior.desDistFromPlayer = -0.3f;
		npcBehavior.minDistToMove = 1;
		npcBehavior.flatHoopPos = new Vector3(hoop.x, 0, hoop.z);
		npcBehavior.CenterSpot = new Vector3(0, 1, 0);
		npcBehavior.chaseSpeed = 0.1f;
		npcBehavior.pickUpDist = 1;
		npcBehavior.targetLocs = new[] { new Vector3(-26, 1, 6), new Vector3(-26, 1, -6), new Vector3(-22, 1, 0) };
		// This link can only be made once the NPC exists, so it comes after the NPC is built.
		player.npcPos = npc.transform;

		Part("Main Camera", null, -10, 8, -25).AddComponent<CameraMovement>();
	}

	/// <summary>
	/// The parent is set before localPosition, so the coordinates are relative to the parent; with
	/// a null parent they are world coordinates.
	/// </summary>
	static GameObject Part(string name, Transform parent, float x, float y, float z){
		GameObject part = new GameObject(name);
		part.transform.parent = parent;
		part.transform.localPosition = new Vector3(x, y, z);
		return part;
	}

	/// <summary>
	/// The collider is returned so a caller can adjust it further, as the floor does with its
	/// centre.
	/// </summary>
	static Collider Box(GameObject owner, float x, float y, float z){
		Collider box = owner.AddComponent<Collider>();
		box.size = new Vector3(x, y, z);
		return box;
	}
}
