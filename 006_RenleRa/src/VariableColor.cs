/*
 * Holds one colour, with an id and editor description.
 */
using UnityEngine;
public class VariableColor : MonoBehaviour {
	//A color
	public Color value;

	//ID
	public string id;

	//Some editor readable description
	public string description;
}
