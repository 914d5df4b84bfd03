/*
 * Looks up a colour by id from a list of colour components.
 */
using UnityEngine;
using System.Collections.Generic;
public class VariableColorGroup : MonoBehaviour {
	//A list of colors stored in the group
	public List<VariableColor> colorList;


	//Returns the color with the specified ID
	//Returns black if we cannot find the specified id
	public Color GetColor(string inID){
		Color returnMe = Color.black;
		// The scan never stops early, so with duplicate ids the last match wins.
		for(int i=0; i<colorList.Count; i++){
			if(colorList[i].id.Equals(inID)){
				returnMe = colorList[i].value;
			}
		}
		return returnMe;
	}
}
