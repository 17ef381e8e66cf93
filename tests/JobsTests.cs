// One short test for each job in ../shared/jobs.md, played from the game's start through the
// example's scenes, with keys held frame by frame as a player holds them.
using UnityEngine;
using Xunit;

public class JobsTests {
	static PlayerControls Player { get { return PlayerControls.instance; } }
	static BallBehavior Ball { get { return BallBehavior.instance; } }

	[Fact]
	public void CoverThenCourtThenTipOff(){
		Game.Start();
		Game.Run(1, KeyCode.Space);
		Assert.Equal(1, Engine.scene);
		Game.Run(75);
		Assert.True(Player.hasBall);
		Assert.Equal(Player.leftArm, Ball.attachedTrans);
	}
}
