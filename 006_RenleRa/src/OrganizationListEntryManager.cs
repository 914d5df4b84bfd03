/*
 * A toggleable organization row that reports each toggle change to its OrganizationListManager.
 */
using UnityEngine;
using UnityEngine.UI;


using SYNETOR.Online2;
using SYNETOR.Online2.DTO;

using SYNETORData = SYNETOR.Online2.SYNETORData;



public class OrganizationListEntryManager : GUI2TableRowManager
{
	public TournamentDTO tournament;

	public OrganizationListManager organizationListManager;


	public virtual void SelectEntry()
	{
	}

	public virtual void SetToggleValue( bool inValue )
	{
		// The toggle is set before notifying, because SelectEntry reads the new value back through
		// GetToggleValue(0).
		toggleFields[0].SetValue( inValue );
		organizationListManager.SelectEntry( this );
	}

	public virtual void SetToggleValue()
	{
		// Flips the current toggle state, then notifies in the same order.
		toggleFields[0].SetValue( toggleFields[0].toggle.isOn == false );
		organizationListManager.SelectEntry( this );
	}
}
