/*
 * Opens and closes named parts of a menu, such as a wait circle or a folder's contents.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class GUI2Transition {
	public string 			name;
	public GameObject 		target;
	public bool 			isOpen;
	
	public void SetOpen(bool inState) {
		isOpen 				= inState;
		if(target != null) {
			target.SetActive(inState);
		}
	}
}

public class GUI2TransitionManager : MonoBehaviour {
	public List <GUI2Transition> 	transitionList;
	
	/// <summary>
	/// Opens or closes the transitions of that name; an empty name means all of them.
	/// </summary>
	public void SetTransition(string inName, bool inState) {
		foreach(GUI2Transition transition in transitionList) {
			if(string.IsNullOrEmpty(inName) || transition.name == inName) {
				transition.SetOpen(inState);
			}
		}
	}
}
