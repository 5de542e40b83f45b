using UnityEngine;

/// <summary>
/// Moves one step on its first frame and destroys itself in that same frame.
/// </summary>
public class LaserMovement : MonoBehaviour 
{
	public float speed = 7f;
	
	private bool check;

	// Use this for initialization
	void Start () 
	{
		check = true;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (check)
		{
			check = false;

			transform.position += transform.forward * speed * Time.deltaTime;

			Destroy (gameObject);
		}
	}
}
