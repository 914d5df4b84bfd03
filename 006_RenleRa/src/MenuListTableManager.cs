/*
 * A table for menu lists that links each row passed to SetupTableRow back to its MenuListManager
 * and can sort its rows.
 */
using UnityEngine;

using SYNETOR.Online2;
using SYNETOR.Online2.DTO;

using SYNETORData = SYNETOR.Online2.SYNETORData;



public class MenuListTableManager : GUI2TableManager
{
	public MenuListManager menuListManager;

	//--------------------
	// TableManager Functions
	//--------------------

	protected override void SetupTableRow( GameObject inRow )
	{
		MenuListEntryManager newRow		= inRow.GetComponent<MenuListEntryManager>();
		newRow.menuListManager				= menuListManager;
	}

	public virtual void SortOrganizationTable()
	{
		// The rows list is ordered by the base comparer first, and then SortRows applies that
		// order.
		rows.Sort( SortByMultiField );
		SortRows();
	}
}
