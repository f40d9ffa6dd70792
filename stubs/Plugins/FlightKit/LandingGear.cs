// Stand-in for the flight kit's LandingGear: each press of its button toggles the gear between down and up.
using UnityEngine;

public class LandingGear : MonoBehaviour
{
	[SerializeField]
	private bool _down = true;

	private InputController _landingGearController;

	public InputController LandingGearController
	{
		get { return _landingGearController ?? (_landingGearController = new InputController()); }
	}

	public bool IsDown
	{
		get { return _down; }
	}

	private void Update()
	{
		if (LandingGearController.TakePresses() % 2 == 1)
		{
			_down = !_down;
		}
	}
}
