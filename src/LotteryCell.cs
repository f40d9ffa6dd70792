/*
 * Shows one lottery reward in the roulette. Setup binds a LotteryRewardData and shows its name and
 * thumbnail in the normal look, Animate switches to the highlight look and replays the glow
 * tweens, StopAnimations returns to the normal look, and Award passes to the bound reward.
 */
using UnityEngine;

public class LotteryCell : MonoBehaviour
{
    [SerializeField] private UILabel _cellTitle;
    [SerializeField] private UITexture _cellTexture;
    [SerializeField] private GameObject _bgTexture;
    [SerializeField] private GameObject _bgTextureHighlight;
    [SerializeField] private GameObject _glow;

    private LotteryRewardData _lotteryData;

    /// <summary>
    /// Null until Setup has been called.
    /// </summary>
    public string Name { 
        get {
            if (_lotteryData != null)
            {
                return _lotteryData.Name;    
            }

            return null;
            
        }
    }

    public void Setup(LotteryRewardData lotteryData)
    {
        _lotteryData = lotteryData;
        _cellTitle.text = _lotteryData.Name;
        _cellTexture.mainTexture = _lotteryData.Thumbnail;

        _glow.SetActive(false);

        _bgTexture.SetActive(true);
        _bgTextureHighlight.SetActive(false);
    }

    /// <summary>
    /// Does nothing while the cell is inactive in the hierarchy; each glow tween is rewound before
    /// it plays, so a repeated win restarts the effect.
    /// </summary>
    public void Animate()
    {
        if (gameObject.activeInHierarchy)
        {
            _bgTexture.SetActive(false);
            _bgTextureHighlight.SetActive(true);
            _glow.SetActive(true);

            var tweens = _glow.GetComponents<UITweener>();

            foreach (var tween in tweens )
            {
                tween.ResetToBeginning();
                tween.PlayForward();
            }
        }
    }

    public void StopAnimations()
    {
        StopAllCoroutines();

        _glow.SetActive(false);

        _bgTexture.SetActive(true);
        _bgTextureHighlight.SetActive(false);
    }

    /// <summary>
    /// Needs a prior Setup, because it calls the bound reward directly.
    /// </summary>
    public void Award()
    {
        _lotteryData.Award();
    }
}
