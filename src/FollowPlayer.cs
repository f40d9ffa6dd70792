/*
 * Each physics step turns the object a quarter of the way toward facing _player and moves it 1% of
 * the remaining distance toward the player. It therefore trails behind with smoothing tied to the
 * fixed-step rate.
 */
using UnityEngine;

public class FollowPlayer : MonoBehaviour
{
    [SerializeField]
    Transform _player;
    Vector3 _toPlayer;

	void FixedUpdate () 
	{
        _toPlayer = _player.position - transform.position;
        transform.forward = Vector3.Lerp(transform.forward, _toPlayer.normalized, 0.25f);
        transform.position = Vector3.Lerp(transform.position, _player.position, 0.01f);
	}
}
