using UnityEngine;

// Shows a serialized field greyed out in the inspector; no effect at run time.
public class ReadOnlyAttribute : PropertyAttribute
{
}
