/*
 * Keeps the object on a grid in edit mode and at play time, with its height fixed to depth.
 */
using UnityEngine;

[ExecuteInEditMode]
public class EditorModeScript : MonoBehaviour {
	public float depth;
	public float snapValue = 1f;

	void Update () {
	
		// A snapValue of 0.5 gives multiplier 2, so x = 1.3 becomes Round(2.6) / 2 = 1.5.
		float multiplier = 1 / snapValue;
		transform.position = new Vector3(Mathf.Round(transform.position.x * multiplier) / multiplier,
		                                 depth,
		                                 Mathf.Round(transform.position.z * multiplier) / multiplier);
	}
}
