/*
 * Holds one float, with an id and editor description.
 */
using UnityEngine;
public class VariableFloat : MonoBehaviour {
	//A float
	public float value;

	//ID
	public string id;

	//Some editor readable description
	public string description;
}
