// One short test for each thing that the game does, played from its start through the
// example's scenes, with keys held frame by frame as a player holds them.
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Every test rebuilds the game through Game.Start, because the engine's state is static and shared
/// between tests. Each test reaches the court's scripts through their static instance fields.
/// </summary>
public class GameTests {
	static PlayerControls Player { get { return PlayerControls.instance; } }
	static NPCBehavior Npc { get { return NPCBehavior.instance; } }
	static BallBehavior Ball { get { return BallBehavior.instance; } }
	/// <summary>
	/// This is the body's position: the parent of the object that carries PlayerControls.
	/// </summary>
	static Vector3 Body { get { return Player.transform.parent.position; } }

	// The cover, a key, the court, and the ball in the player's hand.
	static void TipOff(){
		Game.Start();
		// Space is held on the first frame only, which is enough for the cover's any-key check to
		// load the court. The next 80 frames give the tip-off time to reach the player's hand.
		Game.Run(1, KeyCode.Space);
		Game.Run(80);
	}

	// Walks left from the start until the defender stops the player, and shoots from there.
	static void BlockedShot(){
		TipOff();
		// Frame 289 holds no keys, so the Space that follows counts as newly pressed. GetKeyDown
		// needs a key absent in the frame before; the second Space frame is only held.
		Game.Run(124, KeyCode.LeftArrow);
		Game.Run(1);
		Game.Run(2, KeyCode.Space);
	}

	static void RunUntil(Func<bool> done){
		// The loop is capped at 2000 frames, so a condition that never comes true ends the loop
		// and lets the next assert fail instead of hanging.
		for(int i = 0; i < 2000 && !done(); i++)
			Game.Run(1);
	}

	// Holds the arrows toward the ball, wherever it went, until the player stands at it.
	static void WalkToBall(){
		for(int i = 0; i < 2000; i++){
			float dx = Ball.transform.position.x - Body.x, dz = Ball.transform.position.z - Body.z;
			List<KeyCode> keys = new List<KeyCode>();
			// The 0.2 dead zone on each axis lets the walk end instead of stepping back and forth
			// across the ball.
			if(Math.Abs(dx) > 0.2f)
				keys.Add(dx > 0 ? KeyCode.RightArrow : KeyCode.LeftArrow);
			if(Math.Abs(dz) > 0.2f)
				keys.Add(dz > 0 ? KeyCode.UpArrow : KeyCode.DownArrow);
			if(keys.Count == 0)
				return;
			Game.Run(1, keys.ToArray());
		}
	}

	static float Yaw(Vector3 from, Vector3 to){
		// Atan2(dx, dz) gives the heading in degrees measured from +z toward +x. For example, a
		// target straight along +x gives 90.
		return (float)(Math.Atan2(to.x - from.x, to.z - from.z) * 180 / Math.PI);
	}

	static void AssertAngle(float expected, float actual, float tolerance = 1){
		// The difference is wrapped into [-180, 180) before the range check. For expected 350 and
		// actual 10: (340 % 360 + 540) % 360 - 180 = -20. The +540 keeps C#'s signed remainder
		// positive.
		Assert.InRange(((expected - actual) % 360 + 540) % 360 - 180, -tolerance, tolerance);
	}

	[Fact]
	public void CoverWaitsForAnyKeyThenLoadsTheCourt(){
		Game.Start();
		// Frames with no key held leave the cover in place.
		Game.Run(10);
		Assert.Equal(0, Engine.scene);
		Game.Run(1, KeyCode.B);
		Assert.Equal(1, Engine.scene);
	}

	[Fact]
	public void TipOffPutsTheBallInTheLeftHandAndThePlayerDribbles(){
		Game.Start();
		Game.Run(1, KeyCode.Space);
		// Forty-five frames are too few for the tip-off to arrive, while 80 frames in all are
		// enough.
		Game.Run(45);
		Assert.False(Player.hasBall);
		Game.Run(35);
		Assert.True(Player.hasBall);
		Assert.Equal(PlayerControls.OffDef.offense, Player.myOffDef);
		Assert.Equal(Player.leftArm, Ball.attachedTrans);
		float ballLow = 9, ballHigh = 0, handLow = 9;
		for(int i = 0; i < 50; i++){
			Game.Run(1);
			ballLow = Math.Min(ballLow, Ball.transform.position.y);
			ballHigh = Math.Max(ballHigh, Ball.transform.position.y);
			handLow = Math.Min(handLow, Player.leftArm.localPosition.y);
		}
		Assert.True(ballLow < 0.3f && ballHigh > 1.2f);
		Assert.True(handLow < 0.1f);
	}

	[Fact]
	public void ArrowsMoveTheBodyRunTheLegsAndTurnToTheHoopWithTheBall(){
		TipOff();
		Game.Run(10, KeyCode.RightArrow, KeyCode.UpArrow);
		// Ten frames of right and up carry the body from (-10, 0) to about (-8.5, 1.5), a step of
		// 1.5 on each axis.
		Assert.InRange(Body.x, -8.6f, -8.4f);
		Assert.InRange(Body.z, 1.4f, 1.6f);
		Assert.True(Player.leftLeg.localEulerAngles.x > 10);
		// Every facing check in these tests expects the heading to the target plus 90.
		AssertAngle(Yaw(Player.transform.position, new Vector3(-32.2f, 0, 0)) + 90, Player.transform.localEulerAngles.y);
	}

	[Fact]
	public void ShotHoldsWhileSpaceIsHeldThenScores(){
		TipOff();
		// While Space stays held the ball stays in the raised left hand. Releasing it throws, and
		// the NPC is then found above y 5.
		Game.Run(30, KeyCode.Space);
		Assert.Equal(Player.leftArm, Ball.attachedTrans);
		Assert.True(Player.leftArm.localPosition.y > 1);
		Game.Run(10);
		Assert.Null(Ball.attachedTrans);
		Assert.True(Ball.transform.position.x < -12);
		Assert.True(Npc.transform.position.y > 5);
		Game.Run(70);
		Assert.Equal(1, Ball.score);
		Assert.False(Ball.GetComponent<Rigidbody>().isKinematic);
	}

	[Fact]
	public void CloseShotIsBlockedAndTheNPCChasesAndTakesTheBall(){
		BlockedShot();
		Game.Run(20);
		Assert.Null(Ball.attachedTrans);
		Assert.False(Ball.GetComponent<Rigidbody>().isKinematic);
		RunUntil(() => Npc.myMoveState == NPCBehavior.MoveState.chasingBall);
		Assert.Equal(NPCBehavior.MoveState.chasingBall, Npc.myMoveState);
		RunUntil(() => Ball.attachedTrans == Npc.leftArm);
		Assert.Equal(Npc.leftArm, Ball.attachedTrans);
		Assert.Equal(0, Ball.score);
		Assert.Equal(PlayerControls.OffDef.defense, Player.myOffDef);
		Assert.False(Player.hasBall);
	}

	[Fact]
	public void SpaceBendsAndPicksUpOnlyANearBall(){
		TipOff();
		Game.Run(1, KeyCode.Space);
		// After 300 frames the missed ball lies away from the player, so the Space on the next
		// frame bends without picking it up.
		Game.Run(300);
		Game.Run(1, KeyCode.Space);
		Game.Run(10);
		// Space again while bending starts no second bend.
		Game.Run(1, KeyCode.Space);
		Game.Run(14);
		// The bend reaches -60 degrees on the torso 25 frames after it began.
		AssertAngle(-60, Player.torso.localEulerAngles.x);
		Game.Run(40);
		AssertAngle(0, Player.torso.localEulerAngles.x, 10);
		Assert.False(Player.hasBall);
		WalkToBall();
		// Without the ball, the player turns to it.
		AssertAngle(Yaw(Player.transform.position, Ball.transform.position) + 90, Player.transform.localEulerAngles.y);
		Game.Run(1, KeyCode.Space);
		Game.Run(30);
		// Nor does Space shoot before the player has come back up.
		Game.Run(1, KeyCode.Space);
		Game.Run(60);
		Assert.True(Player.hasBall);
		Assert.Equal(Player.leftArm, Ball.attachedTrans);
	}

	[Fact]
	public void NPCDribblesToASpotScoresAndRunsBackToTheCenter(){
		BlockedShot();
		RunUntil(() => Npc.myMoveState == NPCBehavior.MoveState.moving);
		float ballLow = 9;
		RunUntil(() => {
			ballLow = Math.Min(ballLow, Ball.transform.position.y);
			return Npc.myMoveState == NPCBehavior.MoveState.idle;
		});
		Assert.True(ballLow < 0.5f);
		Assert.Contains(Npc.targetLocs, spot => Vector3.Distance(spot, Npc.transform.position) < 0.5f);
		RunUntil(() => Ball.score == 1);
		Assert.Equal(1, Ball.score);
		for(int i = 0; i < 300; i++){
			Game.Run(1);
			Assert.NotEqual(NPCBehavior.MoveState.moving, Npc.myMoveState);
		}
		Assert.True(Vector3.Distance(Npc.CenterSpot, Npc.transform.position) < 0.5f);
		// Back at the center it can block again.
		Assert.All(Npc.allCols, col => Assert.True(col.enabled));
	}

	[Fact]
	public void CheckOnDefenceGivesTheNPCTheBall(){
		BlockedShot();
		RunUntil(() => Ball.score == 1);
		// The 300 frames let the NPC reach its centre spot before the player goes for the ball, so
		// the pickup happens on defence.
		Game.Run(300);
		WalkToBall();
		Game.Run(1, KeyCode.Space);
		Game.Run(70);
		Assert.True(Player.hasBall);
		Assert.Equal(PlayerControls.OffDef.defense, Player.myOffDef);
		// On defence with the ball, the player turns to the NPC.
		AssertAngle(Yaw(Player.transform.position, Npc.transform.position) + 90, Player.transform.localEulerAngles.y);
		Game.Run(1, KeyCode.Space);
		Game.Run(30);
		Assert.Equal(Npc.leftArm, Ball.attachedTrans);
		Assert.False(Player.hasBall);
		Assert.Equal(NPCBehavior.MoveState.moving, Npc.myMoveState);
	}

	[Fact]
	public void NPCDefendsBetweenPlayerAndHoopFacingThePlayer(){
		TipOff();
		Game.Run(20, KeyCode.UpArrow);
		Vector3 npc = Npc.transform.position;
		// This is the same 30% rule: the NPC's x moves 0.3 of the body's distance to the hoop's x,
		// and its z is 0.7 of the body's z.
		Assert.Equal(Body.x - 0.3f * (Body.x + 32.2f), npc.x, 0.01f);
		Assert.Equal(Body.z * 0.7f, npc.z, 0.01f);
		AssertAngle(Yaw(npc, Player.transform.position) + 180, Npc.transform.eulerAngles.y);
	}

	[Fact]
	public void NPCGoesBackToDefenceWhenThePlayerReachesTheBallFirst(){
		BlockedShot();
		Game.Run(40);
		WalkToBall();
		// The NPC is still chasing when the player reaches the ball first.
		Assert.Equal(NPCBehavior.MoveState.chasingBall, Npc.myMoveState);
		Game.Run(1, KeyCode.Space);
		Game.Run(40);
		Assert.True(Player.hasBall);
		Assert.Equal(NPCBehavior.MoveState.defense, Npc.myMoveState);
	}

	[Fact]
	public void BTurnsAndRaisesTheNPCsLeftArm(){
		TipOff();
		Game.Run(1, KeyCode.B);
		Game.Run(20);
		Assert.Equal(95.5f, Npc.leftArm.localEulerAngles.y, 5f);
		Assert.Equal(73.3f, Npc.leftArm.localEulerAngles.z, 5f);
		Assert.Equal(1.96f, Npc.leftArm.localPosition.y, 0.1f);
	}

	[Fact]
	public void CameraFacesTheBallPitchedEightDegrees(){
		TipOff();
		Transform cam = GameObject.Find("Main Camera").transform;
		// The camera's pitch is checked on its own, at 8 degrees; its yaw must point at the ball.
		Assert.Equal(8, cam.eulerAngles.x, 0.01f);
		AssertAngle(Yaw(cam.position, Ball.transform.position), cam.eulerAngles.y);
	}

	[Fact]
	public void RRestartsAtTheCoverAndAFreshCourtTipsOffAgain(){
		TipOff();
		Game.Run(1, KeyCode.R);
		// R loads the cover within the same frame, and a single Space returns to a new court with
		// the ball not yet held.
		Assert.Equal(0, Engine.scene);
		Game.Run(1, KeyCode.Space);
		Assert.Equal(1, Engine.scene);
		Assert.False(Player.hasBall);
		Game.Run(80);
		Assert.True(Player.hasBall);
		Assert.Equal(Player.leftArm, Ball.attachedTrans);
	}

	[Fact]
	public void EscapeEndsTheGame(){
		TipOff();
		Game.Run(5, KeyCode.Escape);
		Assert.True(Engine.quit);
		// The count is 81 frames of TipOff plus the one Escape frame; the other four are skipped.
		Assert.Equal(82, Engine.frame);
	}
}
