using UnityEngine;

public class IndeterminateSpinner : MonoBehaviour
{
	// ----------------------------------------
	// VARIABLES
	// ----------------------------------------
	public bool clockwise = false;
	/// <summary>
	/// Degrees per second; 360 gives one full turn each second, using unscaled time so it keeps
	/// spinning while paused.
	/// </summary>
	public float speed = 360f;

	// ----------------------------------------
	// MONOBEHAVIOUR METHODS
	// ----------------------------------------
	void Update()
	{
		// These operations are in Update so its easy to see the result of
		// changes in the Inspector

		// Clockwise is -z in Unity's coordinate system
		Vector3 axis = clockwise ? Vector3.back : Vector3.forward;

		// Negative speed has the same behaviour but we'll standardise on
		// using the 'clockwise' parameter to decided the direction
		var spinSpeed = speed * Time.unscaledDeltaTime;

		// Rotate uses local space by default, so the spin follows the object's own z axis.
		transform.Rotate(axis, spinSpeed);
	}

}
