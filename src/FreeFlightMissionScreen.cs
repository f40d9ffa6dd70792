/*
 * Shows the free-flight objectives offered at a spot as a list of buttons. Clicking a button
 * raises EventMissionSelected with that objective. SetUpList replaces the whole list each time,
 * and ChangeAirplane stores the current offers before leaving for airplane selection.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FreeFlightMissionScreen : MonoBehaviour
{
	[SerializeField]
	private Transform _listAnchor;
	[SerializeField]
	private GameObject _listItem;
	[SerializeField]
	private float _itemSpacing = 80f;

	private List<FreeFlightObjective> _objectives = new List<FreeFlightObjective>();
	private List<GameObject> _items = new List<GameObject>();

	public event Action<FreeFlightObjective> EventMissionSelected;

	public void ShowWindow(bool show)
	{
		gameObject.SetActive(show);
	}

	public void HideWindow()
	{
		gameObject.SetActive(false);
	}

	public void SetUpList(List<FreeFlightObjective> objectives)
	{
		foreach (GameObject item in _items)
		{
			Destroy(item);
		}
		_items.Clear();
		_objectives = objectives;
		for (int i = 0; i < objectives.Count; i++)
		{
			FreeFlightObjective objective = objectives[i];
			GameObject item = (GameObject)Instantiate(_listItem);
			item.transform.parent = _listAnchor;
			// Items stack downward from the anchor: with a spacing of 80, the third item sits at y
			// = -160.
			item.transform.localPosition = new Vector3(0f, -i * _itemSpacing, 0f);
			item.SetActive(true);
			item.GetComponentInChildren<UILabel>().text = objective.Description();
			// objective is declared inside the loop, so each button's closure keeps its own
			// objective.
			EventDelegate.Add(item.GetComponent<UIButton>().onClick, () => MissionSelected(objective));
			_items.Add(item);
		}
	}

	private void MissionSelected(FreeFlightObjective objective)
	{
		if (EventMissionSelected != null)
		{
			EventMissionSelected(objective);
		}
	}

	public void ChangeAirplane()
	{
		// Only the save records are kept, and an empty list is stored as null.
		App.SavedObjectives = _objectives.Count > 0 ? _objectives.ConvertAll(o => o.Save()) : null;
		App.GotoAirplaneSelect();
	}
}
