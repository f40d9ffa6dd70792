/*
 * Shows the download state of one selected airplane and polls it every frame. Whenever a selection
 * is set, Update redraws the panel: a progress bar with a byte count, or an error message. When
 * the airplane becomes ready, the panel raises OnDownloadFinishEvent, hides itself and clears the
 * selection. Because the selection is cleared, the event fires once per selection.
 */
using System;

using UnityEngine;

public class AirplaneDownloadStatus : MonoBehaviour
{
	[SerializeField]
	private GameObject          _root;
	
	[SerializeField]
	private GameObject          _progressRoot;
	[SerializeField]
	private UIProgressBar       _progressBar;
	[SerializeField]
	private UILabel             _progressLabel;
	
	[SerializeField]
	private GameObject          _errorRoot;
	[SerializeField]
	private UILabel             _errorNoConnectionLabel;
	[SerializeField]
	private UILabel             _errorDownloadLabel;
	
	private AirplaneData        _selectedAirplane;
	public  event Action        OnDownloadFinishEvent;
	
	/// <summary>
	/// Assigning the same airplane again does nothing. Assigning a different one redraws at once
	/// rather than waiting for the next frame. Assigning null hides the panel.
	/// </summary>
	public AirplaneData SelectedAirplane
	{
		get
		{
			return _selectedAirplane;
		}
		set
		{
			if ( _selectedAirplane == value )
			{
				return;
			}

			_selectedAirplane = value;
			
			UpdateUI();
		}
	}
	
	private void Update ()
	{
		UpdateUI();
	}
	
	private void UpdateUI ()
	{
		if ( _selectedAirplane == null )
		{
			_root.gameObject.SetActive(false);
			return;
		}

		// The selection is cleared after the event is raised, so later frames take the null branch
		// and the event is not raised again.
		if ( _selectedAirplane.IsReady )
		{
			if ( OnDownloadFinishEvent != null )
			{
				OnDownloadFinishEvent();
			}
				
			_root.gameObject.SetActive(false);
			_selectedAirplane = null;
			return;
		}
		
		Bundles.AirplaneBundleState state = App.Bundles.GetAirplaneState(_selectedAirplane);
		// Non-negative statuses mean the download is in progress. Negative ones are errors, and
		// only ErrorNoInternetConnection gets its own label.
		if ( state.CurrentStatus >= 0 )
		{
			_progressBar.value      = state.Progress;
			_progressLabel.text     = FormatBytes(state.ReadySize, state.TotalSize);

			_progressRoot.gameObject.SetActive(true);
			_errorRoot.gameObject.SetActive(false);
		}
		else
		{
			_progressRoot.gameObject.SetActive(false);
		    _errorRoot.gameObject.SetActive(true);
			
			if  ( state.CurrentStatus == Bundles.AirplaneBundleState.Status.ErrorNoInternetConnection )
			{
				_errorNoConnectionLabel.gameObject.SetActive(true);
				_errorDownloadLabel.gameObject.SetActive(false);

			}
			else
			{
				_errorNoConnectionLabel.gameObject.SetActive(false);
				_errorDownloadLabel.gameObject.SetActive(true);
			}
		}

		_root.gameObject.SetActive(true);

	}
	
	/// <summary>
	/// Picks the unit from the total, and the current value uses the same unit. For example,
	/// 1,000,000 of 2,000,000 bytes: the total is at least 524288, so both are divided down to 976
	/// and 1953 KiB, which gives "0.95 / 1.9 MB". Negative sizes give an empty string.
	/// </summary>
	private string FormatBytes (long current, long total)
	{
		if ( current < 0 || total < 0 )
		{
			return "";
		}
		
		if ( total < 512)
		{
			return string.Format("{0} / {1} B", current, total);
		}
		
		if ( total < ( 512 * 1024 ) )
		{
			return string.Format("{0:0.00} / {1:0.0} KB", (( double ) current) / 1024.0, (( double ) total) / 1024.0);
		}
		
		// This integer division drops the remainder before the next unit's decimals are computed.
		current /= 1024;
		total /= 1024;

		if ( total < ( 512 * 1024 ) )
		{
			return string.Format("{0:0.00} / {1:0.0} MB", (( double ) current) / 1024.0, (( double ) total) / 1024.0);
		}
  
        current /= 1024;
        total /= 1024;             
        return string.Format("{0:0.00} / {1:0.00} GB", (( double ) current ) / 1024.0, (( double ) total ) / 1024.0);
	}
}
