/*
 * Payload settings read by whatever drops it: whether it stays attached and whether it keeps its
 * velocity. It can also destroy its own GameObject once a set time has passed.
 */
using UnityEngine;

public class DropObject : MonoBehaviour
{
    [SerializeField]
    private float _autoDestroyTimeSec;

    [SerializeField]
    private bool _autoDestroy;

    [SerializeField]
    private bool _keepAttached;

	[SerializeField]
	private bool _keepVelocity;

    private float _elapsedTime = 0;

    public bool KeepAttached { get { return _keepAttached; } }
	public bool KeepVelocity { get { return _keepVelocity; } }

	void Update()
    {
        if (_autoDestroy)
        {
            // Accumulates GameTime.DeltaTime rather than real time. Destruction happens on the
            // first frame the total reaches _autoDestroyTimeSec.
            _elapsedTime += GameTime.DeltaTime;
            if (_elapsedTime >= _autoDestroyTimeSec)
                Destroy(gameObject);
        }
    }
}
