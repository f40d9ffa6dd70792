using UnityEngine;

/// <summary>
/// Objects enabler which is a way to call "SetActive" from the NGUIs event delegate
/// Since unity doesn't like this method being called (throws an internal exception in Unity 4.0). 
/// </summary>
public class ObjectsEnabler : MonoBehaviour
{
	/// <summary>
	/// The objects.
	/// </summary>
	[SerializeField]
	private GameObject[] _objects;

	/// <summary>
	/// Enables all the specified objects.
	/// </summary>
	public void Enable()
	{
		foreach (GameObject go in _objects)
		{
			go.SetActive(true);
		}
	}

	/// <summary>
	/// Disables all the specified objects.
	/// </summary>
	public void Disable()
	{
		foreach (GameObject go in _objects)
		{
			go.SetActive(false);
		}
	}
}
