/*
 * A prize wheel screen driven by the state held in _spinning. A first button press starts a
 * constant spin. A second press, or Space, makes the wheel coast to a stop inside one of four
 * angle windows. The chosen prize's highlight then blinks before the discount store opens with the
 * matching flag. Update dispatches on the state every frame to StopSpin, SpinStop and
 * rouletteSound, while StopButton and Space input move between states. OnEnable resets to the idle
 * state, and a tick clip plays each time the wheel's angle passes one of the divisions angles.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class RouletteScreen : UIScreen
{

    #region Inspector Variables
    /// <summary>
    /// Degrees per second, passed to Rotate about the forward axis each frame.
    /// </summary>
    private const float spintopspeed = -300f;
    [SerializeField]
    private Transform _roulette;
    [SerializeField]
    private UITexture[] _roulettet;
	[SerializeField]
	private DiscountStoreScreen _rouletteDiscountStore;
	[SerializeField]
	private UILabel _buttonText;
	[SerializeField]
	private UIButton _button;
	[SerializeField]
	private AudioSource _rouletteSource;
	[SerializeField]
	private AudioClip _rouletteClip;
	#endregion

	private TopBarController _topBarController;

	public Action EventScreenClosed;

    private float zRotation;
    private float spinspeed;
    /// <summary>
    /// Pairs (0,1), (2,3), (4,5) and (6,7) bound the four prize windows in degrees of z rotation,
    /// so prize i uses spots[2i] and spots[2i+1].
    /// </summary>
    private int[] spots = { 73, 106, 144, 177, 252, 284, 323, 357 };
    /// <summary>
    /// Ascending tick angles, read by rouletteSound from index 9 down to 1; index 0 is never read
    /// there.
    /// </summary>
    private int[] divisions = { 360, 34, 71, 107, 143, 178, 215, 250, 287, 322 };
    /// <summary>
    /// -1 idle before the first press, 0 constant spin, 1 seeking a window, 2 decelerating, 3 prize
    /// chosen; Update only logs the angle for -2.
    /// </summary>
    private int _spinning =-1;
    /// <summary>
    /// Index into divisions of the next tick angle the wheel must pass.
    /// </summary>
    private int soundPointer;
    private int _prizeIndex;
    /// <summary>
    /// Handed to the discount store when the blink ends; each prize branch in SpinStop sets it.
    /// </summary>
    private bool _d40=true;
    #region Unity Methods

    private void Awake()
	{
		// Looked up here because OnEnable uses it, and Unity runs Awake before OnEnable.
		_topBarController = FindObjectOfType<TopBarController>();
	}

	public override void Show()
	{
        // Activating the object triggers OnEnable, which does all the resetting.
        gameObject.SetActive(true);
		
	}

	private void OnEnable()
	{
		_button.gameObject.SetActive(true);

		_rouletteSource.pitch = 1;

		_rouletteSource.Play();

        // Back to idle, where Update holds the loop's pitch at 0 every frame.
        _spinning  =-1;

		_topBarController.ShowCoins(false);

        foreach (var highlight in _roulettet)
        {
            highlight.gameObject.SetActive(false);

        }
		
	}

	private void Start()
	{

	}


    /// <summary>
    /// Keeps turning at top speed until the angle is inside a prize window shrunk by 8 degrees at
    /// each end, e.g. 81 &lt; z &lt; 98 for the first, then hands over to deceleration (state 2).
    /// Coasting from -300 at about 125 deg/s² covers roughly 300²/(2·125) = 360 degrees, so the
    /// wheel ends near the angle where it began slowing; the margin keeps that end point inside the
    /// window.
    /// </summary>
    private void StopSpin()
	{
        if (_roulette.transform.rotation.eulerAngles.z > spots[0] + 8 &&
            _roulette.transform.rotation.eulerAngles.z < spots[1] - 8)
        {

            _spinning = 2;

        }
        else if (_roulette.transform.rotation.eulerAngles.z > spots[2] + 8 &&
                 _roulette.transform.rotation.eulerAngles.z < spots[3] - 8)
        {

            _spinning = 2;
        }
        else if (_roulette.transform.rotation.eulerAngles.z > spots[4] + 8 &&
                 _roulette.transform.rotation.eulerAngles.z < spots[5] - 8)
        {

            _spinning = 2;
        }
        else if (_roulette.transform.rotation.eulerAngles.z > spots[6] + 8 &&
                 _roulette.transform.rotation.eulerAngles.z < spots[7] - 8)
        {

            _spinning = 2;
        }
        else
            _roulette.transform.Rotate(Vector3.forward * spintopspeed * Time.deltaTime);
    }

    /// <summary>
    /// While spinspeed is negative it rises by about 125 per second, so from -300 the wheel stops
    /// after about 2.4 s, and the loop's pitch drops by half a unit per second. Once stopped, the
    /// first window holding the angle (exclusive bounds, no margin) sets _prizeIndex and _d40,
    /// starts the blink and moves to state 3. An angle outside every window leaves the state at 2
    /// and the test repeats next frame.
    /// </summary>
    private void SpinStop()
	{
        if (spinspeed < 0)
		{
            spinspeed -= Time.deltaTime * -124.99999f;

            if (_rouletteSource.pitch > 0)
                _rouletteSource.pitch -= Time.deltaTime / 2;

            _roulette.transform.Rotate(Vector3.forward * spinspeed * Time.deltaTime);
        }
        else {

            if (_roulette.transform.rotation.eulerAngles.z > spots[0] &&
                _roulette.transform.rotation.eulerAngles.z < spots[1])
            {
                _prizeIndex = 0;

                _d40 = false;
                StartCoroutine ("blink");
                // Only this prize also turns its highlight on directly, before the coroutine
                // starts toggling it.
                _roulettet[0].gameObject.SetActive(true);
                _spinning = 3;

            }
            else if (_roulette.transform.rotation.eulerAngles.z > spots[2] &&
                     _roulette.transform.rotation.eulerAngles.z < spots[3])
            {
                _prizeIndex = 1;
                _d40 = true;
                StartCoroutine ("blink");
                _spinning = 3;

            }
            else if (_roulette.transform.rotation.eulerAngles.z > spots[4] &&
                     _roulette.transform.rotation.eulerAngles.z < spots[5])
            {
                _prizeIndex = 2;
                _d40 = false;
                StartCoroutine ("blink");
                _spinning = 3;

            }
            else if (_roulette.transform.rotation.eulerAngles.z > spots[6] &&
                     _roulette.transform.rotation.eulerAngles.z < spots[7])
            {
                _prizeIndex = 3;
                _d40 = true;
                StartCoroutine ("blink");
                _spinning = 3;
            }
        }

    }

    /// <summary>
    /// Plays at most one tick per call: whenever the angle falls below divisions[soundPointer], the
    /// pointer steps down. At pointer 0 it waits for the angle to wrap past 180 (from near 0 to
    /// near 360), ticks and restarts at 9, so one full turn gives ten ticks.
    /// </summary>
    void rouletteSound() {

        if (soundPointer != 0)
        {
            if (_roulette.transform.rotation.eulerAngles.z < divisions[soundPointer])
            {
                AudioSource.PlayClipAtPoint(_rouletteClip, Vector3.zero);
                soundPointer--;
                return;
            }

        }

        if (soundPointer == 0)
        {

            if (_roulette.transform.rotation.eulerAngles.z > 180)
            {
                AudioSource.PlayClipAtPoint(_rouletteClip, Vector3.zero);
                soundPointer = 9;
            }
        }

    }

    /// <summary>
    /// Started by name through StartCoroutine("blink"), so renaming it breaks the call. It toggles
    /// the highlight seven times at 0.3 s steps, ending visible after about 2.1 s, then opens the
    /// discount store with _d40 and deactivates this screen.
    /// </summary>
    IEnumerator blink() {
        _roulettet[_prizeIndex].gameObject.SetActive(true);
        yield return new WaitForSeconds(.3f);

        _roulettet[_prizeIndex].gameObject.SetActive(false);
        yield return new WaitForSeconds(.3f);

        _roulettet[_prizeIndex].gameObject.SetActive(true);
        yield return new WaitForSeconds(.3f);

        _roulettet[_prizeIndex].gameObject.SetActive(false);
        yield return new WaitForSeconds(.3f);

        _roulettet[_prizeIndex].gameObject.SetActive(true);
        yield return new WaitForSeconds(.3f);

        _roulettet[_prizeIndex].gameObject.SetActive(false);
        yield return new WaitForSeconds(.3f);
        _roulettet[_prizeIndex].gameObject.SetActive(true);
        yield return new WaitForSeconds(.3f);
		_rouletteDiscountStore.setDiscount(_d40);
		_rouletteDiscountStore.gameObject.SetActive(true);
		gameObject.SetActive(false);
	}

	/// <summary>
	/// From state -1 a press starts the spin and relabels the button. From state 0 it hides the
	/// button and starts the stop sequence at top speed. Presses in any other state do nothing.
	/// </summary>
	public void StopButton()
	{
		switch (_spinning)
		{
			case -1:
				_spinning = 0;
				_buttonText.text = Localization.Get("LotteryStopLabel");
				break;
			case 0:
				_button.gameObject.SetActive(false);
				spinspeed = spintopspeed;
				_spinning = 1;
                break;
		}
	}

    private void Update()
	{
        switch (_spinning)
		{
            case -2:
                Debug.Log(_roulette.transform.rotation.eulerAngles.z);
                break;
			case -1:
				_rouletteSource.pitch = 0;
				break;
            case 0:
                rouletteSound();
                _roulette.transform.Rotate(Vector3.forward * spintopspeed * Time.deltaTime);
                // Space acts like the second button press but leaves the button visible.
                if (Input.GetKeyDown(KeyCode.Space))
                {
                    spinspeed = spintopspeed;
                    _spinning = 1;

                }
                break;
            case 1:
                StopSpin();
                rouletteSound();
                break;
            case 2:
                SpinStop();
                rouletteSound();
                // Space while decelerating clears every highlight and goes back to constant spin.
                if (Input.GetKeyDown(KeyCode.Space))
				{
                    foreach (var highlight in _roulettet)
                    {
                        highlight.gameObject.SetActive(false);

                    }

                    _spinning = 0;

                }

                break;
            case 3:
                // Space after a result does the same, but a blink already started keeps running
                // and still opens the store.
                if (Input.GetKeyDown(KeyCode.Space))
				{
                        foreach (var highlight in _roulettet)
                        {
                            highlight.gameObject.SetActive(false);

                        }

                        _spinning = 0;

                    
                }
                
                break;
        }
	}

	#endregion

}
