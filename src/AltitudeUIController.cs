/*
 * Converts an altitude in meters to whole feet for a five-digit zero-padded label and fills a bar
 * with its fraction of _maxAltitude.
 */
using UnityEngine;

public class AltitudeUIController : MonoBehaviour {
	
	[SerializeField] private UIProgressBar _altitudeBar = null;
	[SerializeField] private UILabel _altitudeLabel = null;
	[SerializeField] private float _maxAltitude = 0;

	public void SetInfo(float altitude)
	{
		_altitudeLabel.text = string.Format("{0:00000}ft", Mathf.FloorToInt(altitude * Conversions.MetersToFeet));
		_altitudeBar.value = (altitude / _maxAltitude);
	}
}
