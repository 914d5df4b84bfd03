using UnityEngine;
using System.Collections.Generic;

public class DatabaseCategoryManager : MonoBehaviour {
	public string 	id;
	public bool 	rootCategory;
	
	public bool					testSearch;
	
	protected virtual void Awake() {
		// If the id is empty. Use the game object name.
		if(id == null || id.Equals(string.Empty)) {
			id = transform.name;
		}
		
		// Set up database entries, if this is a root directory.
		if(rootCategory) {
			InitializeDatabaseEntries(string.Empty);
		}
	}
	
	protected virtual void Start() {
		if(testSearch) {
			DatabaseEntryManager entry = GetDatabaseEntry("Main Theme Season 4", "Star Trek Deep Space 9/Season 4");
		}
	}
	
	protected virtual void Update() {
	}
	
	public virtual DatabaseCategoryManager GetDatabaseCategory(string inRelativePath) {
		DatabaseCategoryManager 	category 	= null;
		
		// Get path arrangement
		string[] 					order 		= inRelativePath.Split('/');
		// if the root directory is being searched for.
		if(order[0].Equals(string.Empty)) {
			category		= this;
		} else {
			// Loop through all of the categories and find the directory.
			foreach(Transform child in transform) {
				DatabaseCategoryManager	childCategory	= child.GetComponent <DatabaseCategoryManager>();
				if(childCategory != null) {
					if(category == null) {
						if(childCategory.id.Equals(order[0])) {
							if(order.Length == 1) {
								category 		= childCategory;
							} else if (order.Length > 1) {
								// Remove the first element for recursive call
								string 		relativePath	= order[1];
								for(int i = 2; i < order.Length; i++) {
									relativePath	= relativePath + "/" + order[i];
								}
								
								category		= childCategory.GetDatabaseCategory(relativePath);
							}
						}
					}
				}
			}
		}
		
		return category;
	}
	
	public virtual Transform[] GetDatabaseCategoryContents(string inRelativePath) {
		
		// Grab the directory.
		DatabaseCategoryManager 			category 	= GetDatabaseCategory(inRelativePath);
		List <Transform> 					organization 	= new List <Transform>();
		// If the directory exists
		if(category != null) {
			// Loop through all of the organization items.
			foreach(Transform t in category.transform) {
				organization.Add(t);
			}
		}
		
		return organization.ToArray();
	}
	
	public virtual DatabaseCategoryManager[] GetAllCategoriesInPath(string inPath) {
		
		// Grab the directory. Returns all directories on or below path.
		DatabaseCategoryManager[]	categories		= null;
		DatabaseCategoryManager		category 		= GetDatabaseCategory(inPath);
		
		// If the directory exists
		if(category != null) {
			// Loop through all of the organization items.
			categories 	= category.GetComponentsInChildren<DatabaseCategoryManager>();
			
			// Filter out the category listed in the path.
			List <DatabaseCategoryManager> 	filter 		= new List<DatabaseCategoryManager> ();
			for(int i = 0; i < categories.Length; i++) {
				if(categories[i] != category) {
					filter.Add(categories[i]);
				}
			}
			
			categories	= filter.ToArray();
		}
		
		
		return categories;
	}
	
	public virtual string GetCategoryPath() {
		string				path			= this.id;
		DatabaseCategoryManager parent 		= null;
		if(transform.parent != null) {
			parent		= transform.parent.GetComponent <DatabaseCategoryManager>();
			if(parent != null) {
				// If the parent is not a root category.
				if(!parent.rootCategory) {
					// recursively grab the directory of the parent.
					path		= parent.GetCategoryPath() + "/" + path;
				}
			}
		}
		
		return path;
	}
	
	public virtual DatabaseEntryManager GetDatabaseEntry(string inEntryName, DatabaseCategoryManager inCategory) {
		DatabaseEntryManager 	entry 		= null;
		
		if(inCategory != null) {
			// Loop through all of the categories and find the directory.
			foreach(Transform child in inCategory.transform) {
				DatabaseEntryManager	childEntry	= child.GetComponent <DatabaseEntryManager>();
				if(childEntry != null) {
					if(entry == null) {
						if(childEntry.id.Equals(inEntryName)) {
							entry = childEntry;
						}
					}
				}
			}
		}
		
		return entry;
	}
	
	public virtual DatabaseEntryManager GetDatabaseEntry(string inEntryName, string inPath) {
		// Grab the directory.
		DatabaseCategoryManager 	category 	= GetDatabaseCategory(inPath);
		return GetDatabaseEntry(inEntryName, category);
	}
	
	public virtual void InitializeDatabaseEntries(string inPath) {
		// category path
		string path = inPath;
		// If the path is empty, set it to the id
		if(inPath.Equals(string.Empty)) {
			path = id;
		} else {
			path = inPath + "/" + id;
		}
		
		foreach(Transform child in transform) {
			if(child.GetComponent<DatabaseEntryManager>() != null) {
				child.GetComponent<DatabaseEntryManager>().path	= path;
			}
			
			if(child.GetComponent<DatabaseCategoryManager>() != null) {
				child.GetComponent<DatabaseCategoryManager>().InitializeDatabaseEntries(path);
			}
		}
	}
	
	public virtual void AddEntry(DatabaseEntryManager inEntry) {
		AddEntry(inEntry, this);
	}
	
	public virtual void AddEntry(DatabaseEntryManager inEntry, DatabaseCategoryManager inCategory) {
	}
	
	public virtual void MoveEntry(DatabaseEntryManager inEntry) {
		DatabaseEntryManager 	entry		= null;
		foreach(Transform child in transform) {
			if(child.GetComponent <DatabaseEntryManager>() != null) {
				if(child != inEntry.transform && child.GetComponent <DatabaseEntryManager>().id.Equals(inEntry.id)) {
					Destroy(child.gameObject);
				}
			}
		}
		
		if(entry == null) {
			inEntry.transform.SetParent(this.transform, false);
		}
	}
}
