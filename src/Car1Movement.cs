/*
 * Drives the object forward along its local forward axis once WaitBeforeMoving has run, and halts
 * it for good once every object in Enemies is tagged deadEnemy. The coroutine also enables
 * EnemyShooting only on enemies not yet tagged dead.
 */
using UnityEngine;
using System.Collections;

public class Car1Movement : MonoBehaviour {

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

			// checkEnemyTag flips on each moving frame, so enemies are counted every second frame.
			// With an empty array, 0 equals 0 and the car stops at the first check.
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
		yield return new WaitForSeconds(0f);

		startMoving = true;

		for (int i=0; i<Enemies.Length; i++)
		{
			Enemies[i].GetComponent<EnemyShooting>().enabled = Enemies[i].tag != "deadEnemy";
		}
	}
}
