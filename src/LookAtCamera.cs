/*
 * Each frame turns the object's forward axis toward the main camera, and skips frames that have no
 * main camera.
 */
using UnityEngine;

public class LookAtCamera : MonoBehaviour 
{
    [SerializeField]
    private Transform _targetCamera;
	
	void Update () 
    {
        if(Camera.main != null)
        {
            transform.LookAt(Camera.main.transform.position);
        }
	}
}
