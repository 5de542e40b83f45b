using UnityEngine;

/// <summary>
/// The HUD's wave timer: counts TimeForWave down in game time, then lets the player destroy the
/// train.
/// </summary>
public class canvashandler : MonoBehaviour
{
	public bool RestartTimer;

	private float timeLeft;
	private bool waveOver;

	// Update is called once per frame
	void Update ()
	{
		// Taken here rather than when raised, so the TimeForWave that GameManager.Start sets after
		// raising the flag is the one used.
		if (RestartTimer)
		{
			timeLeft = Parameters.Constants.TimeForWave;
			RestartTimer = false;
			waveOver = false;
		}

		timeLeft -= Time.deltaTime;

		if (timeLeft <= 0 && !waveOver)
		{
			waveOver = true;
			FindObjectOfType<PlayerController1> ().SendMessage ("ActivateDestroyTrain");
		}
	}
}
