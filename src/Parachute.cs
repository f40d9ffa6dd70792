/*
 * Opens a parachute by growing its model from zero to full size. Once it is fully open, switches
 * the attached rigidbody to a slow, drifting descent.
 */
using UnityEngine;

public class Parachute : MonoBehaviour 
{
    [SerializeField] private GameObject _parachute;
    [SerializeField] private float _scaleFactor;
    [SerializeField] private float _scaleDelay;
    [SerializeField] private Transform _character;

    private bool _isScaled;
    private float _delayTimer;

    private void Start() 
    {
        _delayTimer = 0;
        _isScaled = false;
    }

	private void Update() 
    {
        if(!_isScaled)
        {
            _delayTimer += Time.deltaTime;
            // Lerp clamps its fraction to 0..1, so with _scaleDelay 2, one second in gives half of
            // _scaleFactor.
            float scaleFactor = Mathf.Lerp(0, _scaleFactor, _delayTimer / _scaleDelay);

            _parachute.transform.localScale = new Vector3(scaleFactor, scaleFactor, scaleFactor);

            if(_delayTimer >= _scaleDelay)
            {
                _parachute.transform.localScale = new Vector3(_scaleFactor, _scaleFactor, _scaleFactor);
                _isScaled = true;
                // Runs once: raises drag, levels the character, and adds a random horizontal kick
                // of up to 100 per axis and a random yaw spin.
                this.rigidbody.drag = 0.9f;
                _character.transform.eulerAngles = new Vector3(0, 0, 0);
                this.rigidbody.AddForce(new Vector3(Random.Range(-100f, 100f), 0, Random.Range(-100f, 100f)), ForceMode.VelocityChange);
                this.rigidbody.angularVelocity = new Vector3(0, Random.Range(-2f, 2f), 0);
            }
        }
	}
}
