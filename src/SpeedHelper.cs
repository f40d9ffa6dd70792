/*
 * Turns and fills a dial arc so it covers an airplane's cruise or danger speed band on a gauge.
 */
using UnityEngine;

public class SpeedHelper : MonoBehaviour
{
	#region Inspector Variables
	
	[SerializeField] private UISprite _sprite		= null;
	
	#endregion


	#region Unity Methods
	
	void Start()
	{}
	
	#endregion

	#region Public Methods

	public void SetValues(AirplaneData airplane, bool isCruise, float maxValue, float minValue, float minAngleDegrees, float maxAngleDegrees)
	{
		float startSpeed	= (isCruise) ? airplane.CruiseSpeedStart : airplane.DangerSpeedStart;
		float endSpeed		= (isCruise) ? airplane.CruiseSpeedEnd : airplane.DangerSpeedEnd;
		
		// With min 0, max 400, angles 0 to 240 and a band of 100 to 300: startPercent = 0.25, so
		// the arc is turned to -60 degrees and filled by 0.75 - 0.25 = 0.5.
		float startPercent	= (startSpeed - minValue) / (maxValue - minValue);
		float degrees		= minAngleDegrees + (maxAngleDegrees - minAngleDegrees) * startPercent;
		
		transform.localEulerAngles	= new Vector3(0, 0, -degrees);
		
		endSpeed			= (endSpeed - minValue) / (maxValue - minValue);
		endSpeed			-= startPercent;
		
		_sprite.fillAmount 	= endSpeed;
	}

	#endregion


}
