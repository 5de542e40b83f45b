using System.Collections.Generic;

/// <summary>
/// Game state shared between the scripts of a level; the GameManagers reset it on each load.
/// </summary>
public static class Parameters
{
	public static Dictionary<int, bool> FilledEnemyPosition;
	public static bool GameInProgress;

	public static class Constants
	{
		public static bool HasFired;
		public static bool EnemyAlert;
		public static bool CameraMovementAllowed;
		public static bool TrainSHotAllowed;
		public static bool StopTrain;
		public static int EnemiesToGenerate;
		public static int MaxEnemiesAllowedOnTrain;
		public static int EnemiesKilled;
		public static float TimeForWave;
	}

	public static class Variables
	{
		public static bool PlayerHealthDecreaseAllowed;
	}
}
