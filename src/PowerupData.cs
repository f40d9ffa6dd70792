/*
 * Asset describing one powerup type. Its thumbnail is loaded from Resources by path, switching
 * between the active and inactive image depending on whether the user has unlocked that type.
 */
using UnityEngine;

public class PowerupData : ScriptableObject, UnityEngine.ISerializationCallbackReceiver
{
    [SerializeField]
    private string _name;

    [SerializeField]
    private User.Profile.PowerupType _type;

    [SerializeField]
    [ReadOnly]
    private string _activeThumbnailPath;

    [SerializeField]
    [ReadOnly]
    private string _inactiveThumbnailPath;

    public bool HasUnlocked { get { return App.User.HasUnlockedPowerup(_type); } }
    public Texture2D Thumbnail {
        get {
            
            // The texture is loaded again on every access; nothing is cached here.
            if(HasUnlocked)
                return Resources.Load(_activeThumbnailPath) as Texture2D;
            else
                return Resources.Load(_inactiveThumbnailPath) as Texture2D;

        }
    }

    public void OnBeforeSerialize()
    {
    }

    public void OnAfterDeserialize()
    {
    }
}
