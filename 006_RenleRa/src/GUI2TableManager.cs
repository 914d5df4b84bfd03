/*
 * A table of rows made from a prefab in Resources/DynamicLoad. Rows sort by their text cells, in
 * the order of sortColumns (the first cell when it is empty): numbers as numbers, dates by the date
 * a row keeps, other text without case. Filtering shows only the rows whose cell contains a text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Rows keep their place in the list and in the hierarchy; SortTable puts the two in the same
/// order, while FilterList only hides rows.
/// </summary>
public class GUI2TableManager : MonoBehaviour {
	public List <GUI2TableRowManager>		rows;
	public string 							rowPrefabName;
	public Transform 						rowParent;
	public List <int> 						sortColumns;
	
	public int 								filterColumn;
	public string 							filterText 	= string.Empty;
	
	/// <summary>
	/// Skips null entries, such as rows already destroyed elsewhere. Destroy takes effect at the
	/// end of the frame, so the objects linger until then, but the list is emptied at once.
	/// </summary>
	public virtual void Clear() {
		foreach(GUI2TableRowManager row in rows) {
			if(row != null) {
				Destroy(row.gameObject);
			}
		}
		rows.Clear();
	}
	
	/// <summary>
	/// Loads the prefab on every call. When it is missing, this logs, returns null and adds
	/// nothing.
	/// </summary>
	public virtual GUI2TableRowManager CreateRow(string inName) {
		GameObject prefab 			= Resources.Load("DynamicLoad/" + rowPrefabName) as GameObject;
		if(prefab == null) {
			Debug.LogError("Error, could not instantiate row prefab " + rowPrefabName);
			return null;
		}
		GameObject rowObj 			= Instantiate(prefab);
		rowObj.name 				= inName;
		// Passing false keeps the prefab's local position and scale under rowParent instead of its
		// world position.
		rowObj.transform.SetParent(rowParent, false);
		// Runs before AddRow, so an override prepares the object before it joins rows.
		SetupTableRow(rowObj);
		
		GUI2TableRowManager row 	= rowObj.GetComponent<GUI2TableRowManager>();
		AddRow(row);
		return row;
	}
	
	public virtual void AddRow(GUI2TableRowManager inRow) {
		rows.Add(inRow);
	}
	
	public virtual void SortTable() {
		// The list is sorted first, and SortRows then copies that order onto the children of the
		// hierarchy.
		rows.Sort(SortByMultiField);
		SortRows();
	}
	
	public virtual void SortRows() {
		for(int i = 0; i < rows.Count; i++) {
			rows[i].transform.SetSiblingIndex(i);
		}
	}
	
	public virtual int SortByMultiField(GUI2TableRowManager inA, GUI2TableRowManager inB) {
		// The first column that differs decides the order. With sortColumns {2, 0}, rows with
		// equal column 2 are ordered by column 0.
		List <int> columns 			= sortColumns.Count > 0 ? sortColumns : new List <int> { 0 };
		foreach(int column in columns) {
			int result 				= CompareField(inA, inB, column);
			if(result != 0) {
				return result;
			}
		}
		return 0;
	}
	
	private static int CompareField(GUI2TableRowManager inA, GUI2TableRowManager inB, int inColumn) {
		DateTime dateA, dateB;
		// A kept date is used only when both rows have one for this column; otherwise the cell
		// text is compared.
		if(inA.TryGetTextDate(inColumn, out dateA) && inB.TryGetTextDate(inColumn, out dateB)) {
			return dateA.CompareTo(dateB);
		}
		string valueA 				= inA.GetTextFieldValue(inColumn);
		string valueB 				= inB.GetTextFieldValue(inColumn);
		double numberA, numberB;
		// Numbers parse in the invariant culture, so "9" sorts before "10", which ordinal text
		// comparison would reverse. "1,5" is not a number and sorts as text, and so does a number
		// paired with non-numeric text.
		if(double.TryParse(valueA, NumberStyles.Float, CultureInfo.InvariantCulture, out numberA)
			&& double.TryParse(valueB, NumberStyles.Float, CultureInfo.InvariantCulture, out numberB)) {
			return numberA.CompareTo(numberB);
		}
		return string.Compare(valueA, valueB, StringComparison.OrdinalIgnoreCase);
	}
	
	public virtual void FilterList() {
		FilterList(filterColumn, filterText);
	}
	
	public virtual void FilterList(int inColumn, string inText) {
		filterColumn 				= inColumn;
		// Null becomes empty, and empty shows every row.
		filterText 					= inText ?? string.Empty;
		foreach(GUI2TableRowManager row in rows) {
			// This is a case-insensitive substring test: "ann" matches "Joanna". Hidden rows stay
			// in rows and keep their sort position.
			row.gameObject.SetActive(filterText.Length == 0
				|| row.GetTextFieldValue(inColumn).IndexOf(filterText, StringComparison.OrdinalIgnoreCase) >= 0);
		}
	}
	
	protected virtual void SetupTableRow(GameObject inRow) {
	}
}
