/*
 * Holds one bool, with an id and editor description.
 */
using UnityEngine;
public class VariableBool : MonoBehaviour {
	//True or false
	public bool value;

	//ID
	public string id;

	//Some editor readable description
	public string description;
}
