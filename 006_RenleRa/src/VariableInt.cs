/*
 * Holds one int, with an id and editor description.
 */
using UnityEngine;
public class VariableInt : MonoBehaviour {
	//An int
	public int value;

	//ID
	public string id;

	//Some editor readable description
	public string description;
}
