/*
 * Shows altitude as a five-digit whole-foot readout and as a bar filled by altitude over a
 * maximum, coloured green below the maximum and red at or above it.
 */
using UnityEngine;

public class RelativeAltitudeUIController : MonoBehaviour
{

	#region Inspector Variables

	[SerializeField] private UIProgressBar _altitudeBar		= null;
	[SerializeField] private UILabel _altitudeLabel			= null;

	#endregion

	readonly Color greenColor = new Color(69 / 255.0f,154 / 255.0f, 0/ 255.0f);
	readonly Color redColor = new Color(231 / 255.0f,0 / 255.0f, 0/ 255.0f);

	#region Public Methods

	public void SetInfo(float altitude, float maxAltitude)
	{
		// Meters are converted to feet, floored to a whole number and zero-padded to five digits.
		_altitudeLabel.text	= string.Format("{0:00000}ft", Mathf.FloorToInt(altitude * Conversions.MetersToFeet));
		
		// A maxAltitude of zero gives an infinite or NaN ratio, so callers pass a positive
		// maximum.
		_altitudeBar.value = altitude / maxAltitude;
		
		_altitudeBar.foregroundWidget.color = (altitude < maxAltitude) ? greenColor : redColor;
	}
	
	#endregion
}
