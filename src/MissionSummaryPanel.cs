using UnityEngine;

public class MissionSummaryPanel : MonoBehaviour 
{
	/// <summary>
	/// The title label.
	/// </summary>
	[SerializeField]
	private UILabel _title = null;
	/// <summary>
	/// The summary label.
	/// </summary>
	[SerializeField]
	private UILabel _summary = null;
	
	/// <summary>
	/// Sets info using the given MissionData
	/// </summary>
	/// <param name="missionData">The mission data to construct the UI from.</param>
	public void SetInfo(MissionData missionData)
	{
		_title.text = missionData.Name; 
		_summary.text = missionData.Summary;
	}
}
