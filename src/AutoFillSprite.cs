/*
 * Drives a UISprite's fill along _curve by the time since the object was enabled, restarting from
 * the curve's start on each enable.
 */
using UnityEngine;

[RequireComponent(typeof(UISprite))]
public class AutoFillSprite : MonoBehaviour
{
	[SerializeField]
	private AnimationCurve _curve = null;

	private UISprite _sprite;
	private float _elapsedTime;

	void Awake()
	{
		_sprite = GetComponent<UISprite>();
	}

	void OnEnable()
	{
		_elapsedTime = 0;
		_sprite.fillAmount = _curve.Evaluate(0);
	}

	void Update() 
	{
		_sprite.fillAmount = _curve.Evaluate(_elapsedTime += Time.deltaTime);
	}
}
