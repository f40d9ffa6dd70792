/*
 * Holds the data shared by every item asset: a localization key, an id, a store link and paths to
 * 2D and 3D thumbnails. Name is localized on every read, and the thumbnails are loaded from
 * Resources on every read rather than cached.
 */
using UnityEngine;

public abstract class ItemData : ScriptableObject, ISerializationCallbackReceiver
{
    [SerializeField]
    private string _name;

    [SerializeField]
    [ReadOnly]
    private string _uniqueId;

    [SerializeField]
    private StoreItem _storeItem;

    [SerializeField]
    [ReadOnly]
    private string _thumbnail2DPath;

    [SerializeField]
    [ReadOnly]
    private string _thumbnail3DPath;

    public string Name
    {
        get
        {
            return Localization.Get(this._name);
        }
    }

    public string BaseName
    {
        get
        {
            return this._name;
        }
    }

    public string UniqueId
    {
        get
        {
            return this._uniqueId;
        }
    }

    public StoreItem StoreItem
    {
        get
        {
            return this._storeItem;
        }
    }

    public Texture2D Thumbnail2D
    {
        get
        {
            // The as cast gives null if the asset at this path is not a Texture2D.
            return Resources.Load(this._thumbnail2DPath) as Texture2D;
        }
    }

    public GameObject Thumbnail3D
    {
        get
        {
            return Resources.Load<GameObject>(this._thumbnail3DPath);
        }
    }

    public virtual void OnBeforeSerialize()
    {
    }

    /// <summary>
    /// These empty serialization hooks can be overridden by subclasses to run code around Unity
    /// serialization.
    /// </summary>
    public virtual void OnAfterDeserialize()
    {
    }
}
