/*
 * Draws the mission radar. There is one sprite per radar item, keyed by the item's Number and
 * placed at its position, and the icons are rebuilt whenever the item count changes. Each update
 * picks the sprite shape, using a rotated triangle for out-of-view items, along with colour and
 * depth from the item state. It hides items that should not show and eases the anchor's rotation
 * toward the heading. The class also sets the scale label and plays or hides an alert tween.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RadarUIController : MonoBehaviour
{
    [SerializeField]
    private GameObject _radarIcon;
    [SerializeField]
    private Transform _radarAnchor;
    [SerializeField]
    private UILabel _radarScale;
    [SerializeField]
    private UITweener _alertTweener;

    /// <summary>
    /// Numbers must be unique. Duplicates overwrite each other, leaving fewer keys than items, so
    /// the count check would then rebuild the icons on every call.
    /// </summary>
    private Dictionary<int, UISprite> _radarIcons;

    public void UpdateRadar(ICollection<MissionRadar.RadarItem> items, float headingDegrees)
    {
        // Icons are rebuilt only when the count changes. After a rebuild the anchor snaps straight
        // to the heading instead of easing toward it.
        if (_radarIcons == null || items.Count != _radarIcons.Count)
        {
            CreateIcons(items);
            _radarAnchor.rotation = Quaternion.Euler(0, 0, headingDegrees);
        }

        foreach (MissionRadar.RadarItem item in items)
        {
            UISprite icon = null;
            if (_radarIcons.TryGetValue(item.Number, out icon))
            {
                icon.transform.localPosition = new Vector3(item.Position.x, item.Position.y, 0);

                if (item.OutOfView)
                {
                    icon.spriteName = "Triangle";
                    // The item's angle is converted from radians and subtracted from the heading,
                    // which turns the triangle toward the off-screen item.
                    icon.transform.rotation = Quaternion.Euler(0, 0, headingDegrees - (item.Angle * Mathf.Rad2Deg));
                }
                else
                {
                    switch (item.Shape)
                    {
                        case MissionRadar.ItemShape.Square:
                            icon.spriteName = "Square";
                            break;
                        case MissionRadar.ItemShape.Cross:
                            icon.spriteName = "Cross";
                            break;
                        default:
                            icon.spriteName = "Circle";
                            break;
                    }
                    // LookRotation(Vector3.forward) is the identity, which clears any rotation
                    // left over from the triangle state.
                    icon.transform.rotation = Quaternion.LookRotation(Vector3.forward);
                }

                switch (item.State)
                {
                    // Active items are green at depth 2, drawn above depth-1 items. Completed
                    // items become fully transparent.
                    case MissionRadar.ItemState.Active:
                        icon.color = Color.green;
                        icon.depth = 2;
                        break;
                    case MissionRadar.ItemState.Completed:
                        icon.color = Color.clear;
                        icon.depth = 1;
                        break;
                    case MissionRadar.ItemState.Deactive:
                        icon.color = new Color(.8f, .8f, .8f);
                        icon.depth = 1;
                        break;
                    case MissionRadar.ItemState.Drop:
                        icon.color = new Color(.58f, .39f, .89f);
                        icon.depth = 2;
                        break;
                    case MissionRadar.ItemState.Passengers:
                        icon.color = new Color(.52f, .75f, .21f);
                        icon.depth = 2;
                        break;
                    case MissionRadar.ItemState.Rescue:
                        icon.color = new Color(.94f, .39f, .13f);
                        icon.depth = 2;
                        break;
                    case MissionRadar.ItemState.Coin:
                        icon.color = new Color(.94f, .9f, 0);
                        icon.depth = 2;
                        break;
                }
                // These two checks run after the state switch and override it, hiding out-of-view
                // items that should stay hidden and items with no shape.
                if (item.OutOfView && !item.VisibleOutOfView)
                {
                    icon.color = Color.clear;
                    icon.depth = 1;
                }
                if (item.Shape == MissionRadar.ItemShape.None)
                {
                    icon.color = Color.clear;
                    icon.depth = 1;
                }

            }
        }

        // DeltaTime is the Slerp fraction, so the easing depends on frame time. For example, at
        // 0.02 the anchor covers 2% of the remaining angle that frame.
        _radarAnchor.rotation = Quaternion.Slerp(_radarAnchor.rotation, Quaternion.Euler(0, 0, headingDegrees), GameTime.DeltaTime);
    }

    private void CreateIcons(ICollection<MissionRadar.RadarItem> items)
    {
        _radarIcons = new Dictionary<int, UISprite>();

        // Every UISprite under the anchor is destroyed, not only earlier icons. Unity's Destroy
        // takes effect at the end of the frame.
        UISprite[] sprites = _radarAnchor.gameObject.GetComponentsInChildren<UISprite>();
        foreach (UISprite sprite in sprites)
        {
            Destroy(sprite.gameObject);
        }

        foreach (MissionRadar.RadarItem item in items)
        {
            GameObject created = Instantiate(_radarIcon, Vector3.zero, Quaternion.identity) as GameObject;
            created.transform.parent = _radarAnchor;
            created.transform.localPosition = Vector3.zero;
            // The template may be inactive, so each copy is activated explicitly.
            created.SetActive(true);
            UISprite icon = created.GetComponent<UISprite>();
            icon.MakePixelPerfect();
            _radarIcons[item.Number] = icon;
        }
    }

    public void UpdateScaleLabel(int scale)
    {
        // The scale fills the {0} slot of the localized format string.
        _radarScale.text = string.Format(Localization.Get("HudRadarScale"), scale);
    }

    public void PlayRadarAlert()
    {
        // The alert object is activated and its tween restarted on every call. FinishedRadarAlert
        // hides the object again.
        _alertTweener.gameObject.SetActive(true);
        _alertTweener.ResetToBeginning();
        _alertTweener.PlayForward();
    }

    public void FinishedRadarAlert()
    {
        _alertTweener.gameObject.SetActive(false);
    }
}
