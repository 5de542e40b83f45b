using UnityEngine;

/// <summary>
/// Turns the player's camera with the mouse, by Constants.Sensitivity degrees a unit of movement.
/// </summary>
public class MouseLooking : MonoBehaviour
{
	void Update ()
	{
		transform.Rotate (-Input.GetAxis ("Mouse Y") * Constants.Sensitivity, Input.GetAxis ("Mouse X") * Constants.Sensitivity, 0);
	}
}
