/*
 * An editor context-menu action that raycasts straight down from the object and, on a hit, moves
 * it to _groundDistance above the hit point while keeping x and z.
 */
using UnityEngine;

public class GroundPlacer : MonoBehaviour
{
    [SerializeField] private float _groundDistance = 1f;

    [ContextMenu("Place")]
    public void Place()
    {
        RaycastHit rayHit = new RaycastHit();

        if (Physics.Raycast(transform.position, Vector3.down, out rayHit, Mathf.Infinity))
        {
            transform.position = new Vector3(transform.position.x, rayHit.point.y + _groundDistance, transform.position.z);
        }
    }
}
