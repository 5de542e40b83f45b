/*
 * Sets up a level scene. After the ad calls, it marks every spawn point in PostionOfEnemy as free
 * in the shared Parameters.FilledEnemyPosition table, resets the shared flags in
 * Parameters.Constants, and takes enemy counts and wave time from the loaded scene index.
 * CreateEnemies then spawns EnemiesToGenerate enemies, each at a free point drawn by
 * GetUniqueRandomPosition, and marks that point taken so later draws skip it. The table must be
 * rebuilt before CreateEnemies runs, because its keys are the spawn-point indices.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameManager : MonoBehaviour
{
	public GameObject Enemy;
	public string[] Idle_Animations;
	public GameObject[] PostionOfEnemy;
	public GameObject TimerObject;

	private float t = 0;


	// Use this for initialization
	void Start ()
	{
		AdNetwork.loadAdNetwork ();
		AdMob.showInterstitial ();

		Parameters.FilledEnemyPosition = new Dictionary<int, bool> ();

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

		// Scene indices 2 to 11 each get their own counts. Any other index falls to default and
		// keeps whatever values the static Parameters fields already held. In scene 7, 4 enemies
		// are spawned here while the kill target MaxEnemiesAllowedOnTrain is 9.
		switch (Application.loadedLevel) 
		{
			case 2:	
				Parameters.Constants.EnemiesToGenerate = 3;
				Parameters.Constants.MaxEnemiesAllowedOnTrain = 3;
				Parameters.Constants.EnemiesKilled = 0;
				Parameters.Constants.TimeForWave = 60f;
				break;

			case 3:	
				Parameters.Constants.EnemiesToGenerate = 4;
				Parameters.Constants.MaxEnemiesAllowedOnTrain = 4;
				Parameters.Constants.EnemiesKilled = 0;
				Parameters.Constants.TimeForWave = 60f;
				break;

			case 4:	
				Parameters.Constants.EnemiesToGenerate = 5;
				Parameters.Constants.MaxEnemiesAllowedOnTrain = 5;
				Parameters.Constants.EnemiesKilled = 0;
				Parameters.Constants.TimeForWave = 60f;
				break;

			case 5:	
				Parameters.Constants.EnemiesToGenerate = 7;
				Parameters.Constants.MaxEnemiesAllowedOnTrain = 7;
				Parameters.Constants.EnemiesKilled = 0;
				Parameters.Constants.TimeForWave = 80f;
				break;

			case 6:	
				Parameters.Constants.EnemiesToGenerate = 8;
				Parameters.Constants.MaxEnemiesAllowedOnTrain = 8;
				Parameters.Constants.EnemiesKilled = 0;
				Parameters.Constants.TimeForWave = 80f;
				break;

			case 7:	
				Parameters.Constants.EnemiesToGenerate = 4;
				Parameters.Constants.MaxEnemiesAllowedOnTrain = 9;
				Parameters.Constants.EnemiesKilled = 0;
				Parameters.Constants.TimeForWave = 80f;
				break;

			case 8:	
				Parameters.Constants.EnemiesToGenerate = 5;
				Parameters.Constants.MaxEnemiesAllowedOnTrain = 11;
				Parameters.Constants.EnemiesKilled = 0;
				Parameters.Constants.TimeForWave = 100f;
				break;

			case 9:	
				Parameters.Constants.EnemiesToGenerate = 10;
				Parameters.Constants.MaxEnemiesAllowedOnTrain = 10;
				Parameters.Constants.EnemiesKilled = 0;
				Parameters.Constants.TimeForWave = 100f;
				break;

			case 10:	
				Parameters.Constants.EnemiesToGenerate = 5;
				Parameters.Constants.MaxEnemiesAllowedOnTrain = 8;
				Parameters.Constants.EnemiesKilled = 0;
				Parameters.Constants.TimeForWave = 120f;
				break;

			case 11:	
				Parameters.Constants.EnemiesToGenerate = 6;
				Parameters.Constants.MaxEnemiesAllowedOnTrain = 10;
				Parameters.Constants.EnemiesKilled = 0;
				Parameters.Constants.TimeForWave = 150f;
				break;

			default: break;
		}

		CreateEnemies ();
	}



	// Update is called once per frame
	void Update ()  
	{
	}


	void CreateEnemies()
	{
		// EnemiesToGenerate must be no larger than PostionOfEnemy.Length, since each enemy takes a
		// distinct free point.
		for (int i = 0; i < Parameters.Constants.EnemiesToGenerate; i++) 
		{
			int randomPosition = GetUniqueRandomPosition();

			Debug.Log ("Enemy is generated at: " + randomPosition);

			GameObject enemy = Instantiate(Enemy, PostionOfEnemy[randomPosition].transform.position, Quaternion.identity) as GameObject;
			// The FixedJoint ties the spawned enemy to the spawn point's Rigidbody, so the enemy
			// moves with it.
			enemy.GetComponent<FixedJoint>().connectedBody =  PostionOfEnemy[randomPosition].GetComponent<Rigidbody>();

			// Integer Random.Range excludes its upper bound, giving 0 to 3, so Idle_Animations
			// needs at least four entries.
			int index = Random.Range (0, 4);
			Debug.Log ("animation_index: " + index);
			Debug.Log ("animation_index: " + index + " Idle_Animations [animation_index]: " + Idle_Animations [index]);

			enemy.GetComponent<Animation> ().Play (Idle_Animations [index]);


			enemy.GetComponent<EnemyShooting> ().idle_animation_state = index;
			Parameters.FilledEnemyPosition [randomPosition] = true;
		}
}


	/// <summary>
	/// Draws random indices until it finds one whose table entry is false. It relies on at least
	/// one entry still being false.
	/// </summary>
	int GetUniqueRandomPosition()
	{
		int random = -1;
		bool isUnique = false;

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
