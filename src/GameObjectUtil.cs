/*
 * Returns a world-space box that encloses every renderer on an object and its children.
 */
using UnityEngine;

public class GameObjectUtil
{
    public static Bounds FindGameObjectBounds(GameObject go)
    {
        // With no renderer anywhere, the result is a zero-size box at the origin.
        Bounds totalBounds = new Bounds(Vector3.zero, Vector3.zero);

        Renderer r = go.GetComponent<Renderer>();
        if (r != null)
        {
            totalBounds = r.bounds;
        }

        // This includes the object itself, and enclosing its bounds twice leaves the box
        // unchanged.
        Renderer[] childRenders = go.GetComponentsInChildren<Renderer>();

        if (childRenders != null && childRenders.Length > 0)
        {
            // Without a renderer of its own, the box starts at the first child's bounds, not at the origin.
            if (r == null)
            {
                totalBounds = childRenders[0].bounds;
            }

            for (int i = 0; i < childRenders.Length; i++)
            {
                totalBounds.Encapsulate(childRenders[i].bounds);
            }
        }

        return totalBounds;
    }
}
