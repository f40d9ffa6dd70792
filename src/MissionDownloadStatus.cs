/*
 * Tracks the downloads of the airplane assets a selected mission needs and shows either their
 * combined progress or an error. Assigning SelectedMission requests each plane that is not ready,
 * and Update then polls bundle states every frame, summing sizes into the progress bar and label.
 * Once the mission reports ready, EventMissionIsReady fires and the selection is cleared, which
 * hides the panel.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MissionDownloadStatus : MonoBehaviour
{
	[SerializeField]
	private GameObject _root;

	[SerializeField]
	private GameObject _progressRoot;
	[SerializeField]
	private UIProgressBar _progressBar;
	[SerializeField]
	private UILabel _progressLabel;
	
	[SerializeField]
	private GameObject _errorRoot;
	[SerializeField]
	private GameObject _errorNoConnectionLabel;
	[SerializeField]
	private GameObject _errorDownloadLabel;

	MissionData _selectedMission;

	List<AirplaneData> _downloadingPlanes = new List<AirplaneData>();

	public event Action<MissionData> EventMissionIsReady;

	public MissionData SelectedMission
	{
		get { return _selectedMission; }
		set
		{
			// Assigning the same mission again is ignored, so its downloads are not requested
			// twice.
			if (_selectedMission == value)
				return;

			_selectedMission = value;

			Setup();
			UpdateUI();
		}
	}

	void Setup()
	{
		_downloadingPlanes.Clear();

        if (_selectedMission == null)
        {
            return;
        }
		else if (_selectedMission.IsReady)
		{	
			if (EventMissionIsReady != null)
				EventMissionIsReady(_selectedMission);

			// Clears the backing field rather than the property, so Setup is not re-entered; the
			// UpdateUI call in the setter then hides the root.
			_selectedMission = null;
		}
		else
		{
			foreach (var plane in _selectedMission.RequiredAssets)
			{
				if (!plane.IsReady && !_downloadingPlanes.Contains(plane))
				{
					plane.Request();
					_downloadingPlanes.Add(plane);
				}
			}
		}
	}

	void Update()
	{
		UpdateUI();
	}

	void UpdateUI()
	{
		if (_selectedMission == null)
		{
			_root.SetActive(false);
			return;
		}

		if (_selectedMission.IsReady)
		{
			if (EventMissionIsReady != null)
				EventMissionIsReady(_selectedMission);

			_selectedMission = null;
			return;
		}

		long totalSize = 0;
		long readySize = 0;
		bool connectionOk = true;

		foreach (var plane in _downloadingPlanes)
		{
			Bundles.AirplaneBundleState state = App.Bundles.GetAirplaneState(plane);

			// Non-negative statuses count toward progress; a negative status is an error, so the
			// first failing plane switches to the error panel and summing stops.
			if ((int)state.CurrentStatus >= 0)
			{
				readySize += state.ReadySize;
				totalSize += state.TotalSize;
			}
			else
			{
				_progressRoot.SetActive(false);

				_errorRoot.SetActive(true);

				if (state.CurrentStatus == Bundles.AirplaneBundleState.Status.ErrorNoInternetConnection)
				{
					_errorNoConnectionLabel.SetActive(true);
					_errorDownloadLabel.SetActive(false);
				}
				else
				{
					_errorNoConnectionLabel.SetActive(false);
					_errorDownloadLabel.SetActive(true);
				}

				connectionOk = false;
				break;
			}
		}

		if (connectionOk)
		{
			// With no planes or zero total size, the bar shows full.
			_progressBar.value = totalSize != 0 ? (float)readySize / (float)totalSize : 1;
			_progressLabel.text = FormatBytes(readySize, totalSize);

			_progressRoot.SetActive(true);

			_errorRoot.SetActive(false);
		}
		else
			_progressRoot.SetActive(false);
		
		_root.SetActive(true);
	}

	/// <summary>
	/// The unit is chosen from total alone, and each step divides by 1024 in integers first, so
	/// 3,000,000 of 4,000,000 bytes becomes 2929 / 3906 KB and prints as 2.86 / 3.8 MB.
	/// </summary>
	string FormatBytes(long current, long total)
	{
		if (current < 0 || total < 0)
			return string.Empty;

		if (total < 512L)
			return string.Format("{0} / {1} B", current, total); // B
		if (total < 512L * 1024L)
			return string.Format("{0:0.00} / {1:0.0} KB", (double)current / 1024.0, (double)total / 1024.0); // KB
		
		current /= 1024L;
		total /= 1024L;

		if (total < 512L * 1024L)
			return string.Format("{0:0.00} / {1:0.0} MB", (double)current / 1024.0, (double)total / 1024.0); // MB
		
		current /= 1024L;
		total /= 1024L;

		return string.Format("{0:0.00} / {1:0.00} GB", (double)current / 1024.0, (double)total / 1024.0); // GB
	}
}
