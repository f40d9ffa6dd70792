/*
 * Map button for one region. Setup stores the region and fills in the title, the stars needed, the
 * completed and total star counts, the image and the lock overlay. OnClick raises
 * EventRegionSelected only for unlocked regions, and it reads the stored region, so Setup must run
 * first.
 */
using System;
using UnityEngine;

public class RegionButton : MonoBehaviour
{
    [SerializeField]
    private UILabel _titleLabel;
    [SerializeField]
    private UILabel _starsNeededlabel;
    [SerializeField]
    private UILabel _starsCountlabel;
    [SerializeField]
    private UITexture _texture;
    [SerializeField]
    private GameObject _lockedGroup;

    public Action<RegionData> EventRegionSelected;

    private RegionData _region;

    public void Setup(RegionData region)
    {
        _region = region;
        _titleLabel.text = region.Title;
        _starsNeededlabel.text = region.StarsNeeded.ToString();
        _lockedGroup.SetActive(!region.IsUnlocked);

        int total = 0;
        int completed = 0;
        region.CountStars(out total, out completed);

        // Shows completed over total stars, for example "12 / 30".
        _starsCountlabel.text = completed + " / " + total;

        _texture.mainTexture = region.Image;
    }

    public void OnClick()
    {
        if (_region.IsUnlocked && EventRegionSelected != null)
        {
            EventRegionSelected(_region);
        }
    }
}
