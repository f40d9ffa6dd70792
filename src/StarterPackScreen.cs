/*
 * A starter pack screen that hides itself and raises EventBoughtPack whenever any pack card
 * reports a purchase.
 */
using UnityEngine;
using System;

public class StarterPackScreen : UIScreen
{

	#region Inspector Variables

	[SerializeField] private PackageCard[] packItems			= null;
	
	#endregion

	#region Variables

	public Action EventBoughtPack								= null;
				
	#endregion

	#region Unity Methods
	
	private void OnEnable()
	{	
		foreach(PackageCard item in packItems)
		{
			// Removing the handlers before adding them keeps repeated enables from stacking
			// duplicates; removing an absent handler does nothing.
			item.EventBoughtItem 					-= Hide;
			item.EventBoughtItem					-= BoughtPack;
			item.EventBoughtItem 					+= Hide;
			item.EventBoughtItem					+= BoughtPack;
		}
	}

	#endregion

	#region Private Methods
	
	void BoughtPack()
	{
		if (EventBoughtPack != null)
			EventBoughtPack();
	}

	#endregion
	
}
