/*
 * Holds the object still for 30 seconds, then drives it forward along its local axis and enables
 * EnemyShooting on each enemy not yet tagged deadEnemy. It stops for good once all of Enemies
 * carry that tag.
 */
using UnityEngine;
using System.Collections;

public class Car2Movement : MonoBehaviour {

	public float speed = 30f;

	private bool startMoving;

	public GameObject[] Enemies;
	private bool checkEnemyTag;
	private int deadEnemyCount;
	private bool stopCar;

	// Use this for initialization
	void Start () 
	{
		deadEnemyCount = 0;
		startMoving = false;
		checkEnemyTag = false;
		stopCar = false;
		StartCoroutine (WaitBeforeMoving());
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (startMoving == true && stopCar == false )
		{
			float distance = speed * Time.deltaTime;

			transform.Translate (Vector3.forward * distance);

			if (checkEnemyTag == true)
			{
				for(int i=0; i<Enemies.Length; i++)
				{
					if (Enemies[i].tag == "deadEnemy")
					{
						deadEnemyCount ++;
					}
				}

				if (deadEnemyCount == Enemies.Length)
				{
					stopCar = true;
				}
				else
				{
					// Resets a partial tally so each check counts from zero.
					deadEnemyCount = 0;
				}

				checkEnemyTag = false;
			}
			else 
			{
				checkEnemyTag = true;
			}
		}
	}

	IEnumerator WaitBeforeMoving()
	{
		// WaitForSeconds counts scaled time, so the 30 seconds do not advance while Time.timeScale
		// is 0.
		yield return new WaitForSeconds(30f);

		startMoving = true;

		for (int i=0; i<Enemies.Length; i++)
		{
			Enemies[i].GetComponent<EnemyShooting>().enabled = Enemies[i].tag != "deadEnemy";
		}
	}
}
