using UnityEngine;

/// <summary>
/// The enemy's gun: once the enemies are alerted it fires a laser whenever no hit on the player is
/// pending, and the player's PlayerHealth coroutine takes that hit.
/// </summary>
public class EnemyShooting : MonoBehaviour
{
	public int idle_animation_state;
	public GameObject Laser;

	// Update is called once per frame
	void Update ()
	{
		if (Parameters.Constants.EnemyAlert && !Parameters.Variables.PlayerHealthDecreaseAllowed)
		{
			Instantiate (Laser, transform.position, transform.rotation);
			FindObjectOfType<PlayerController1> ().StartCoroutine ("PlayerHealth");
		}
	}
}
