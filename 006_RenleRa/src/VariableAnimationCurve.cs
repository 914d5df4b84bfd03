/*
 * Holds one animation curve, with an id and editor description.
 */
using UnityEngine;
public class VariableAnimationCurve : MonoBehaviour {
	//An animation curve
	public AnimationCurve value;

	//ID
	public string id;

	//Some editor readable description
	public string description;
}
