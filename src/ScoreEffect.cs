using UnityEngine;

/// <summary>
/// The score effect; PlayerController1 only declares a field of this type.
/// </summary>
public class ScoreEffect : MonoBehaviour
{
}
