using UnityEngine;

public class DatabaseEntryManager : MonoBehaviour {
	public string id;
	public string path;
	
	public string authorName;
	public string description;
	public string dateCreated;
	public string dateUpdated;
	
	protected virtual void Start() {
		// If the id is empty. Use the game object name.
		if(id == null || id.Equals(string.Empty)) {
			id = transform.name;
		}
	}
	
	protected virtual void Update() {
	}
	
	public virtual void Load() {
	}
}
