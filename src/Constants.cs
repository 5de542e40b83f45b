/// <summary>
/// Look sensitivity, the game's state and the PlayerPrefs key of the highest unlocked level.
/// </summary>
public static class Constants
{
	public enum Game_State
	{
		In_Briefing,
		In_Pause,
		In_Game
	}

	public const string PLAYER_PREF_LEVELS_UNLOCKED = "LevelsUnlocked";

	public static float Sensitivity;
	public static Game_State State;
}
