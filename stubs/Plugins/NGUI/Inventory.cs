// Stand-in for the NGUI example inventory used by EquipItems.cs: item databases on scene objects, item instances, and an equipment slot table.
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class InvBaseItem
{
	public enum Slot
	{
		None,
		Weapon,
		Shield,
		Body,
		Shoulders,
		Bracers,
		Boots,
		Trinket,
	}

	public int id;
	public Slot slot = Slot.None;
	public int minItemLevel = 1;
	public int maxItemLevel = 50;
}

public class InvGameItem
{
	public enum Quality
	{
		Broken,
		Cursed,
		Damaged,
		Worn,
		Sturdy,
		Polished,
		Improved,
		Crafted,
		Superior,
		Enchanted,
		Epic,
		Legendary,
	}

	public Quality quality = Quality.Sturdy;
	public int itemLevel = 1;

	private InvBaseItem mBaseItem;

	/// <summary>
	/// This stub drops id, so baseItem is only bi; NGUI's InvGameItem stores the id and looks the
	/// base item up by it when bi is null.
	/// </summary>
	public InvGameItem(int id, InvBaseItem bi)
	{
		mBaseItem = bi;
	}

	public InvBaseItem baseItem { get { return mBaseItem; } }
}

public class InvDatabase : MonoBehaviour
{
	public List<InvBaseItem> items = new List<InvBaseItem>();

	public static InvBaseItem FindByID(int id)
	{
		foreach (InvDatabase db in Object.FindObjectsOfType<InvDatabase>())
		{
			foreach (InvBaseItem item in db.items)
			{
				if (item != null && item.id == id)
				{
					return item;
				}
			}
		}
		return null;
	}
}

public class InvEquipment : MonoBehaviour
{
	private Dictionary<InvBaseItem.Slot, InvGameItem> mItems = new Dictionary<InvBaseItem.Slot, InvGameItem>();

	public InvGameItem Equip(InvGameItem item)
	{
		if (item == null || item.baseItem == null || item.baseItem.slot == InvBaseItem.Slot.None)
		{
			return item;
		}
		InvGameItem previous;
		mItems.TryGetValue(item.baseItem.slot, out previous);
		mItems[item.baseItem.slot] = item;
		return previous;
	}
}
