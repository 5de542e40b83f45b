/*
 * Sets up a level without ad calls. It marks every point in PostionOfEnemy free in
 * Parameters.FilledEnemyPosition, resets the shared flags, fixes the kill target at 7 and the wave
 * time at 90 seconds, then spawns enemies through CreateEnemies and GetUniqueRandomPosition, which
 * pick and mark free points the same way GameManager does.
 */
using UnityEngine;

public class GameManager1 : MonoBehaviour
{
	public GameObject Enemy;
	public string[] Idle_Animations;
	public GameObject[] PostionOfEnemy;
	public GameObject TimerObject;

	private float t = 0;

	// Use this for initialization
	void Start ()
	{
		Parameters.FilledEnemyPosition = new System.Collections.Generic.Dictionary<int, bool> ();
		
		for (int i = 0; i < PostionOfEnemy.Length; i++)
		{
			Parameters.FilledEnemyPosition.Add (i, false);
		}
		
		Parameters.Constants.HasFired = false;
		Parameters.Constants.EnemyAlert = false;
		Parameters.Variables.PlayerHealthDecreaseAllowed = false;
		Parameters.Constants.CameraMovementAllowed = true;
		TimerObject.GetComponent<canvashandler>().RestartTimer = true;
		Parameters.Constants.TrainSHotAllowed = false;
		Parameters.Constants.StopTrain = false;
		
		Parameters.Constants.MaxEnemiesAllowedOnTrain = 7;
		Parameters.Constants.EnemiesKilled = 0;
		Parameters.Constants.TimeForWave = 90f;
		
		CreateEnemies ();
	}



	// Update is called once per frame
	void Update () 
	{
		
	}

	
	void CreateEnemies()
	{
		// The loop count is read from MaxEnemiesAllowedOnTrain, so 7 enemies spawn and
		// PostionOfEnemy needs at least 7 entries.
		for (int i = 0; i < Parameters.Constants.MaxEnemiesAllowedOnTrain; i++) 
		{
			int randomPosition = GetUniqueRandomPosition();
			
			Debug.Log ("Enemy is generated at: " + randomPosition);
			
			GameObject enemy = Instantiate(Enemy, PostionOfEnemy[randomPosition].transform.position, Quaternion.identity) as GameObject;
			enemy.GetComponent<FixedJoint>().connectedBody =  PostionOfEnemy[randomPosition].GetComponent<Rigidbody>();
			
			int index = Random.Range (0, 4);
			Debug.Log ("animation_index: " + index);
			Debug.Log ("animation_index: " + index + " Idle_Animations [animation_index]: " + Idle_Animations [index]);
			
			enemy.GetComponent<Animation> ().Play (Idle_Animations [index]);
			
			enemy.GetComponent<EnemyShooting> ().idle_animation_state = index;
			Parameters.FilledEnemyPosition [randomPosition] = true;
		}

		// The target is raised only after spawning, so it grows without adding enemies. Scene 4
		// ends up needing 12 kills and scene 5 needs 13, against the 7 spawned.
		if (Application.loadedLevel == 4)
		{
			Parameters.Constants.MaxEnemiesAllowedOnTrain += 5; 
		}

		if (Application.loadedLevel == 5)
		{
			Parameters.Constants.MaxEnemiesAllowedOnTrain += 6; 
		}
	}
	
	
	int GetUniqueRandomPosition()
	{
		int random = -1;
		bool isUnique = false;
		
		// Relies on at least one false entry in the table to stop drawing.
		while (!isUnique) 
		{
			random = Random.Range (0, PostionOfEnemy.Length);
			
			if (!Parameters.FilledEnemyPosition [random]) 
			{
				isUnique = true;
			}
		}
		
		return random;
	}
}
