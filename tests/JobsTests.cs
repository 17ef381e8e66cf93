// One short test for each job in ../shared/jobs.md, played from the game's start through the
// example's scenes, with keys held frame by frame as a player holds them.
using UnityEngine;
using Xunit;

public class JobsTests {
	static PlayerControls Player { get { return PlayerControls.instance; } }
	static BallBehavior Ball { get { return BallBehavior.instance; } }

	// The cover, a key, the court, and the ball in the player's hand.
	static void TipOff(){
		Game.Start();
		Game.Run(1, KeyCode.Space);
		Game.Run(80);
	}

	[Fact]
	public void CoverThenCourtThenTipOff(){
		Game.Start();
		Game.Run(1, KeyCode.Space);
		Assert.Equal(1, Engine.scene);
		Game.Run(75);
		Assert.True(Player.hasBall);
		Assert.Equal(Player.leftArm, Ball.attachedTrans);
	}

	[Fact]
	public void ShotHoldsWhileSpaceIsHeldThenScores(){
		TipOff();
		Game.Run(30, KeyCode.Space);
		Assert.Equal(Player.leftArm, Ball.attachedTrans);
		Assert.True(Player.leftArm.localPosition.y > 1);
		Game.Run(10);
		Assert.Null(Ball.attachedTrans);
		Assert.True(Ball.transform.position.x < -12);
		Assert.True(NPCBehavior.instance.transform.position.y > 5);
		Game.Run(70);
		Assert.Equal(1, Ball.score);
		Assert.False(Ball.GetComponent<Rigidbody>().isKinematic);
	}
}
