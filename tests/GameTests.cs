/*
 * Plays the example level by feeding Level.Run the same command lines a user would type, then
 * checks the scene objects, the Parameters and Constants statics, Time.timeScale and PlayerPrefs.
 * Every test opens with "level N" or "fixed N", which clears all objects and rebuilds the level.
 * Statics such as PlayerPrefs and Time.time are not cleared by that rebuild, so a test that
 * depends on them sets them first. The small helpers read back what a test checks: enemies spawned
 * from the template, the player's health bar scale and the view's yaw.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// Each test plays the example's level through its commands, as a user would; they share the
// engine's state, so they run one at a time.
public class GameTests
{
	/// <summary>
	/// Enemies 6, 7 and 8 are the first three spawned after the six car riders. On level 2, as the
	/// completion test shows, three kills reach the target.
	/// </summary>
	static readonly string[] KillThreeOnTheTrain = { "aim 6", "tap Trigger", "aim 7", "tap Trigger", "aim 8", "tap Trigger" };

	static void Play (params string[] commands)
	{
		foreach (string command in commands)
		{
			Level.Run (command);
		}
	}

	static GameObject[] Spawned ()
	{
		// Copies made by Instantiate get "(Clone)" added to their name. The car riders and the
		// inactive template keep the plain name.
		return Level.Enemies ().Where (e => e.name == "Marine_Troop_rifle(Clone)").ToArray ();
	}

	static float Health ()
	{
		return Level.Player.PlayerHealthBar.transform.localScale.x;
	}

	static float View ()
	{
		Vector3 forward = Level.Player.transform.forward;
		// Yaw in degrees from +z toward +x. Facing +z gives 0, and turning toward +x gives a
		// positive angle.
		return (float)(Math.Atan2 (forward.x, forward.z) * 180 / Math.PI);
	}

	[Fact]
	public void LevelSetupSpawnsTheScenesEnemiesAtDistinctSlotsIdling ()
	{
		Play ("level 7");
		GameObject[] spawned = Spawned ();
		Assert.Equal (4, spawned.Length);
		// Four different x positions show that no two enemies share a slot.
		Assert.Equal (4, spawned.Select (e => e.transform.position.x).Distinct ().Count ());
		foreach (GameObject enemy in spawned)
		{
			Rigidbody slot = enemy.GetComponent<FixedJoint> ().connectedBody;
			Assert.StartsWith ("Slot", slot.gameObject.name);
			// The enemy stands exactly on its slot, so the joint's recorded offset is zero.
			Assert.Equal (slot.transform.position, enemy.transform.position);
			string[] idles = { "Idle", "Idle_Aiming", "Idle_Looking", "Idle_Crouching" };
			// idle_animation_state indexes the same list of idle clips that Build gives the
			// manager.
			Assert.Equal (idles[enemy.GetComponent<EnemyShooting> ().idle_animation_state], enemy.GetComponent<Animation> ().playing);
		}
		Assert.Equal (9, Parameters.Constants.MaxEnemiesAllowedOnTrain);
		Assert.Equal (80f, Parameters.Constants.TimeForWave);
	}

	[Fact]
	public void FixedSetupSpawnsSevenAndRaisesTheTargetOnScenesFourAndFive ()
	{
		Play ("fixed 4");
		Assert.Equal (7, Spawned ().Length);
		Assert.Equal (90f, Parameters.Constants.TimeForWave);
		Assert.Equal (12, Parameters.Constants.MaxEnemiesAllowedOnTrain);
		Play ("fixed 5");
		Assert.Equal (13, Parameters.Constants.MaxEnemiesAllowedOnTrain);
	}

	[Fact]
	public void TheBriefingFreezesTheLevelUntilCleared ()
	{
		Play ("level 2", "wait 5");
		Assert.Equal (0, Time.timeScale);
		Assert.True (Level.Player.MissionBriefing.activeSelf);
		// While the briefing holds timeScale at 0, each frame's deltaTime is 0, so car 1 stays at
		// its starting x.
		Assert.Equal (-60, Level.Cars[0].transform.position.x);
		Play ("tap ClearInstructionButton");
		Assert.Equal (1, Time.timeScale);
		Assert.False (Level.Player.MissionBriefing.activeSelf);
		Assert.True (Parameters.GameInProgress);
		Assert.True (Level.Player.GetComponent<MouseLooking> ().enabled);
	}

	[Fact]
	public void AShotKillsTheEnemyAtTheCentreOnceAndNotWhilePaused ()
	{
		Play ("level 2", "tap ClearInstructionButton", "aim 6", "tap Trigger");
		// Index 6 is the first spawned enemy, the one "aim 6" turned toward.
		GameObject enemy = Level.Enemies ()[6];
		Assert.Equal ("deadEnemy", enemy.tag);
		Assert.Equal ("Daying_on_back", enemy.GetComponent<Animation> ().playing);
		Assert.False (enemy.GetComponent<EnemyShooting> ().enabled);
		Assert.True (Parameters.Constants.EnemyAlert);
		Assert.Equal (1, Parameters.Constants.EnemiesKilled);
		// The second trigger hits the enemy already tagged dead, escape pauses the game, and a
		// shot while paused kills nothing. The count stays at 1 and enemy 7 keeps its live tag.
		Play ("tap Trigger", "key escape", "aim 7", "tap Trigger");
		Assert.Equal (1, Parameters.Constants.EnemiesKilled);
		Assert.Equal ("ParentEnemy", Level.Enemies ()[7].tag);
	}

	[Fact]
	public void ReachingTheTargetCompletesTheLevelAndNeverLowersTheUnlockedLevel ()
	{
		// PlayerPrefs persist through rebuilds, so the unlocked level is set before it is checked.
		PlayerPrefs.SetInt (Constants.PLAYER_PREF_LEVELS_UNLOCKED, 0);
		Play ("level 2", "tap ClearInstructionButton", "aim 6", "tap Trigger", "aim 7", "tap Trigger");
		Assert.False (Level.Player.LevelCompleteLayer.activeSelf);
		Play ("aim 8", "tap Trigger");
		Assert.True (Level.Player.LevelCompleteLayer.activeSelf);
		Assert.Equal (0, Time.timeScale);
		Assert.Equal (2, PlayerPrefs.GetInt (Constants.PLAYER_PREF_LEVELS_UNLOCKED));
		// An unlocked level above level 2 must survive completing level 2.
		PlayerPrefs.SetInt (Constants.PLAYER_PREF_LEVELS_UNLOCKED, 5);
		Play ("level 2", "tap ClearInstructionButton");
		Play (KillThreeOnTheTrain);
		Assert.True (Level.Player.LevelCompleteLayer.activeSelf);
		Assert.Equal (5, PlayerPrefs.GetInt (Constants.PLAYER_PREF_LEVELS_UNLOCKED));
	}

	[Fact]
	public void EscapeAndThePauseButtonsPauseAndResume ()
	{
		Play ("level 2", "key escape");
		Assert.Equal (Constants.Game_State.In_Briefing, Constants.State);
		Assert.Equal (0, Time.timeScale);
		Play ("tap ClearInstructionButton", "key escape");
		Assert.Equal (Constants.Game_State.In_Pause, Constants.State);
		Assert.True (Level.Player.PauseLayer.activeSelf);
		Assert.Equal (0, Time.timeScale);
		Play ("key escape");
		Assert.Equal (Constants.Game_State.In_Game, Constants.State);
		Assert.False (Level.Player.PauseLayer.activeSelf);
		Assert.Equal (1, Time.timeScale);
		Play ("tap PauseButton");
		Assert.True (Level.Player.PauseLayer.activeSelf);
		Assert.False (Parameters.GameInProgress);
		Assert.Equal (0, Time.timeScale);
		Play ("tap ResumeButton");
		Assert.False (Level.Player.PauseLayer.activeSelf);
		Assert.True (Parameters.GameInProgress);
		Assert.Equal (1, Time.timeScale);
	}

	[Fact]
	public void TheScopeZoomsInStepsFromLevelOneToFourAndCloses ()
	{
		Play ("level 2", "tap ClearInstructionButton", "tap ZoomButton");
		Assert.Equal (50, Camera.main.fieldOfView);
		Assert.True (Level.Player.ZoomView.activeSelf);
		Assert.Equal (8, Constants.Sensitivity);
		Play ("tap ZoomButton", "tap Zoom+", "tap Zoom+", "tap Zoom+", "tap Zoom+");
		Assert.Equal (20, Camera.main.fieldOfView);
		Play ("tap Zoom-", "tap Zoom-", "tap Zoom-", "tap Zoom-");
		Assert.Equal (50, Camera.main.fieldOfView);
		Play ("wait 0.5", "tap ZoomButton");
		Assert.Equal (60, Camera.main.fieldOfView);
		Assert.False (Level.Player.ZoomView.activeSelf);
		Assert.Equal (12, Constants.Sensitivity);
	}

	[Fact]
	public void MouseLookTurnsTheViewBySensitivityButNotWhilePaused ()
	{
		Play ("level 2", "tap ClearInstructionButton", "look 1 0");
		// Compared to three decimal places, since the yaw comes from float rotations.
		Assert.Equal (10, View (), 3);
		Play ("key escape", "look 1 0");
		Assert.Equal (10, View (), 3);
	}

	[Fact]
	public void HomeAndContinueAskForTheirScenes ()
	{
		Play ("level 2", "tap ClearInstructionButton", "key escape", "tap HomeButton");
		Assert.Equal ("MainMenuScene", Application.loadedLevelName);
		Play ("level 2", "tap ClearInstructionButton");
		Play (KillThreeOnTheTrain);
		Play ("tap ContinueButton");
		Assert.Equal ("LevelSelection", Application.loadedLevelName);
	}

	[Fact]
	public void AlertedEnemiesFireUntilTheGameIsOverAndRetryStartsAfresh ()
	{
		Play ("level 2", "tap ClearInstructionButton", "wait 5");
		// No enemy fires before the player's first shot.
		Assert.Empty (UnityEngine.Object.FindObjectsOfType<LaserMovement> ());
		Play ("tap Trigger");
		Assert.NotEmpty (UnityEngine.Object.FindObjectsOfType<LaserMovement> ());
		Play ("wait 0.1");
		// The laser is gone after 0.1 s, while the health bar still shows its starting 0.8.
		Assert.Empty (UnityEngine.Object.FindObjectsOfType<LaserMovement> ());
		Assert.Equal (0.8f, Health ());
		Play ("wait 3");
		Assert.True (Health () < 0.8f);
		// Enough waiting for the enemies' fire to end the game.
		Play ("wait 300");
		Assert.True (Level.Player.GameOverLayer.activeSelf);
		Assert.Equal (0, Time.timeScale);
		Play ("aim 6", "tap Trigger", "tap RetryButton");
		Assert.Equal (0, Parameters.Constants.EnemiesKilled);
		Assert.False (Level.Player.GameOverLayer.activeSelf);
		Assert.True (Level.Player.MissionBriefing.activeSelf);
		Assert.Equal (0.8f, Health ());
	}

	[Fact]
	public void CarsDriveWithTheirRidersAfterTheirWaitAndStopWhenAllAreDead ()
	{
		Play ("level 7", "aim 0", "tap Trigger");
		Assert.False (Level.Enemies ()[0].GetComponent<EnemyShooting> ().enabled);
		Play ("level 7", "wait 40", "tap ClearInstructionButton", "wait 1");
		// In Build's creation order, the first six enemies are car 1's three riders, then car 2's
		// three.
		GameObject[] riders = Level.Enemies ().Take (6).ToArray ();
		Assert.True (Level.Cars[0].transform.position.x > -60);
		Assert.Equal (Level.Cars[0].transform.position.x, riders[0].transform.position.x);
		Assert.True (riders[0].GetComponent<EnemyShooting> ().enabled);
		// The 40 seconds waited while paused add no game time, so only the 28 seconds afterward
		// count toward car 2's wait.
		Play ("key escape", "wait 40", "key escape", "wait 28");
		Assert.Equal (-60, Level.Cars[1].transform.position.x);
		Assert.False (riders[3].GetComponent<EnemyShooting> ().enabled);
		// After its first rider (index 3) is shot, car 2 starts to drive within two seconds and
		// arms its remaining riders.
		Play ("aim 3", "tap Trigger", "wait 2");
		Assert.True (Level.Cars[1].transform.position.x > -60);
		Assert.True (riders[4].GetComponent<EnemyShooting> ().enabled);
		Assert.False (riders[3].GetComponent<EnemyShooting> ().enabled);
		// Once all three of car 1's riders are dead, the car stays at the x it had a moment later.
		Play ("aim 0", "tap Trigger", "aim 1", "tap Trigger", "aim 2", "tap Trigger", "wait 0.1");
		float stopped = Level.Cars[0].transform.position.x;
		Play ("wait 1");
		Assert.Equal (stopped, Level.Cars[0].transform.position.x);
		Assert.False (riders[0].GetComponent<EnemyShooting> ().enabled);
	}

	[Fact]
	public void AfterTheWaveTheTrainCanBeShotToAStop ()
	{
		// The 70 seconds before the briefing is cleared add no game time, because timeScale is 0
		// during the briefing.
		Play ("level 2", "wait 70", "tap ClearInstructionButton", "wait 59", "aim train", "tap Trigger");
		Assert.False (Level.Player.arrowBoard.activeSelf);
		Assert.Equal (0.8f, Level.Player.TrainHealthBar.transform.localScale.x);
		Play ("wait 1.5");
		Assert.True (Level.Player.arrowBoard.activeSelf);
		for (int hit = 1; hit <= 6; hit++)
		{
			Assert.False (Parameters.Constants.StopTrain);
			Play ("tap Trigger");
			// Each hit takes 0.1 off the train bar: 0.7 after the first, 0.2 after the sixth.
			// After the sixth hit StopTrain is set.
			Assert.Equal (0.8f - hit * 0.1f, Level.Player.TrainHealthBar.transform.localScale.x, 3);
		}
		Assert.True (Parameters.Constants.StopTrain);
		Assert.False (Level.Player.arrowBoard.activeSelf);
	}
}
