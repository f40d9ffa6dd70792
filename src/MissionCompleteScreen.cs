/*
 * Runs the end-of-mission results sequence. Show lights one to three stars with staggered sounds,
 * counts up the coin and optional video rewards after two seconds, and starts the XP bar after one
 * second. The XP coroutine moves the bar in small steps through SetupXPValues, which swaps the
 * rank text and badge whenever the computed level changes. Along the way it pops floating
 * XpGainedLabels taken in turn from a pool. At the end either the level-up popup opens or the
 * continue button appears, and the popup's close handler also reveals the button.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MissionCompleteScreen : UIScreen
{
    [SerializeField]
    private AnimatedNumericalText _reward;
    [SerializeField]
    private UIWidget _star1;
    [SerializeField]
    private UIWidget _star2;
    [SerializeField]
    private UIWidget _star3;
    [SerializeField]
    private GameObject _videoReward;
    [SerializeField]
    private AnimatedNumericalText _videoRewardLabel;
    [SerializeField]
    private UITexture _smallBadge;
    [SerializeField]
    private GameObject _badgeHighlight;
    [SerializeField]
    private UILabel _rankLabel;
    [SerializeField]
    private UIProgressBar _xpBar;
    [SerializeField]
    private GameObject _xpGainedLabel;

    [SerializeField]
    private GameObject _blockingPanel;

    [SerializeField]
    private LevelUpPopup _levelUpPopup;

    [SerializeField]
    private GameObject _continueButton;

    [SerializeField]
    private GameObject _xpBackgroundBar;
    [SerializeField]
    private List<XpGainedLabel> _xpGainedLabels;

    int _xpLabelIndex;

    int _currentLevel;

    float _xpBarWidth;

    Transform _rootTransform;

    [SerializeField]
    private AudioClip _victorySound;
    private AudioSource _audio;
    public System.Action EventContinue;

    private void Start()
    {
        // Caches the UIRoot transform and the bar's width, which ShowXpLabel uses to turn the bar
        // position into label coordinates.
        _rootTransform = NGUITools.FindInParents<UIRoot>(transform).transform;
        _xpBarWidth = _xpBackgroundBar.GetComponent<UIWidget>().localSize.x;
    }

    public void Show(bool star1, bool star2, bool star3, int reward, int videoReward, int previousXP, int xpReward)
    {
        base.Show();

        _audio = GetComponent<AudioSource>();
        _audio.Play();

        // Only the count of true flags matters, not which ones, so (false, true, false) still
        // lights the first star; with zero stars no case matches and the stars keep their previous
        // active state.
        int nStars = (star1 ? 1 : 0) + (star2 ? 1 : 0) + (star3 ? 1 : 0);
        switch (nStars)
        {
            case 1:
                _star1.gameObject.SetActive(true);
                _star1.audio.PlayDelayed(0.2f);
                _star2.gameObject.SetActive(false);
                _star3.gameObject.SetActive(false);
                break;
            case 2:
                _star1.gameObject.SetActive(true);
                _star1.audio.PlayDelayed(0.2f); 
                _star2.gameObject.SetActive(true);
                _star2.audio.PlayDelayed(0.3f);
                _star3.gameObject.SetActive(false);
                break;
            case 3:
                _star1.gameObject.SetActive(true);
                _star1.audio.PlayDelayed(0.2f);
                _star2.gameObject.SetActive(true);
                _star2.audio.PlayDelayed(0.3f);
                _star3.gameObject.SetActive(true);
                _star3.audio.PlayDelayed(0.4f);
                break;
        }

        // Reset to zero and hidden so Animate can reveal it and count up after its two-second
        // wait.
        _reward.SetNonAnimatedValue(0);
        _reward.gameObject.SetActive(false);
        StartCoroutine(Animate(reward));

        if (videoReward > 0)
        {
            _videoReward.SetActive(true);
            _videoRewardLabel.SetNonAnimatedValue(0);
            _videoRewardLabel.gameObject.SetActive(false);
            StartCoroutine(AnimateVideoReward(videoReward));
        }
        else
        {
            _videoReward.SetActive(false);
        }

        // The continue button stays hidden until OnXPAnimationEnd or LevelUpPopupClosed turns it
        // on.
        _blockingPanel.SetActive(false);
        _continueButton.SetActive(false);

        // Zeroing the level makes the next call refresh the rank label and badge, and because
        // _currentLevel is still 0 during that call the badge highlight is not switched on; only
        // later level changes during the animation switch it on.
        _currentLevel = 0;
        SetupXPValues(previousXP);
        StartCoroutine(StartXPAnimation(previousXP, xpReward));
    }

    public void DisableBadgeHighlight()
    {
        _badgeHighlight.SetActive(false);
    }

    /// <summary>
    /// Returns the progress fraction within the current level after pushing it to the bar; level,
    /// rank and badge lookups use the XP truncated to int, while ProgressForXP gets the float.
    /// </summary>
    private float SetupXPValues(float xp)
    {
        int playerLevel = App.User.LevelFromXP((int)xp);
        if (playerLevel != _currentLevel)
        {
            _rankLabel.text = Localization.Get(App.User.RankForXP((int)xp)) + " [FFCC00]" + Localization.Get("LevelUpPopUpLevelLabel") + " " + App.User.LevelFromXP((int)xp) + "[-]";
            _smallBadge.mainTexture = App.User.SmallBadgeForXP((int)xp);
            
            if (_currentLevel != 0)
            {
                _badgeHighlight.SetActive(true);
            }
            _currentLevel = playerLevel;
        }

        float percentage = App.User.ProgressForXP(xp);

        _xpBar.value = percentage;

        return percentage;
    }

    IEnumerator StartXPAnimation(int previousXP, int xpReward)
    {
        yield return new WaitForSeconds(1f);

        _xpLabelIndex = 0;
        // Sixty steps per second, so each step adds a sixtieth of the reward; an xpReward of 300
        // gives 5 XP per step over about 60 waits.
        var resolution = 1f / 60f;
        var increment = xpReward * resolution;

        StartCoroutine(UpdateXpProgress(increment, resolution, previousXP, previousXP + xpReward));
    }

    /// <summary>
    /// Cycles through the pool in order, wrapping at the end, and returns null when the pool is
    /// empty.
    /// </summary>
    XpGainedLabel GetLabel()
    {
        var count = _xpGainedLabels.Count;
        if (count == 0)
            return null;

        return _xpGainedLabels[_xpLabelIndex++ % count];
    }

    void ShowXpLabel(float xpGiven, float percentage)
    {
        var label = GetLabel();
        
        if (label != null)
        {
            // Converts the bar's world x into root-scaled units, then adds the filled width and a
            // 10-unit gap so the label sits just past the fill.
            float screenX = _xpBackgroundBar.transform.position.x / _rootTransform.localScale.x;
            float percentX = _xpBarWidth * percentage;
            float xPositionForLabel = screenX + percentX + 10;
            label.Show(Mathf.RoundToInt(xpGiven), xPositionForLabel);
        }
    }

    IEnumerator UpdateXpProgress(float increment, float timeInterval, float currentXp, float finalXP)
    {
        var xpGiven = 0f;
        var percentage = 0f;
        // A label pops each time about a tenth of the gain has built up; a gain of 300 gives
        // xpSteps 30, so every sixth 5-XP step shows a label reading 30.
        var xpSteps = Mathf.Ceil((finalXP - currentXp) / 10f);
        // Stops once the running XP is within 0.1 of the target; an xpReward of 0 gives no steps
        // at all.
        while (Mathf.Abs(finalXP - currentXp) > 0.1f)
        {
            currentXp += increment;

            percentage = SetupXPValues(currentXp);

            xpGiven += increment;
            if (xpGiven >= xpSteps)
            {
                ShowXpLabel(xpGiven, percentage);
                xpGiven = 0f;
            }
            yield return new WaitForSeconds(timeInterval);
        }

        // Shows any leftover that never reached a full step, so the labels add up to the whole
        // gain.
        if (Mathf.RoundToInt(xpGiven) > 0)
            ShowXpLabel(xpGiven, percentage);

        OnXPAnimationEnd();
    }

    void OnXPAnimationEnd()
    {
        // LeveledUp is cleared right after the popup opens, so the popup appears once per
        // level-up; the continue button then waits for LevelUpPopupClosed.
        if (App.User.LeveledUp)
        {
            _levelUpPopup.EventPopUpClosed += LevelUpPopupClosed;
            _levelUpPopup.Show();
            App.User.LeveledUp = false;
        }
        else
        {
            _continueButton.SetActive(true);
        }
    }

    private void LevelUpPopupClosed()
    {
        // Unsubscribes so the handler does not build up across repeated results screens.
        _levelUpPopup.EventPopUpClosed -= LevelUpPopupClosed;
        _continueButton.SetActive(true);
    }

    IEnumerator Animate(int reward)
    {
        yield return new WaitForSeconds(2);
        _reward.gameObject.SetActive(true);

        _reward.SetValue(reward, 1f);
    }

    IEnumerator AnimateVideoReward(int reward)
    {
        yield return new WaitForSeconds(2);
        _videoRewardLabel.gameObject.SetActive(true);

        _videoRewardLabel.SetValue(reward, 1f);
    }

    private void Awake()
    {
        UIKeyBinding keyBinding = gameObject.AddComponent<UIKeyBinding>();
        if(keyBinding != null)
            keyBinding.keyCode = KeyCode.Escape;
    }

    /// <summary>
    /// Handles clicks, including the Escape binding added in Awake: if the level-up popup is open
    /// it is closed, otherwise EventContinue is raised.
    /// </summary>
    void OnClick()
    {
        if (_levelUpPopup.gameObject.activeInHierarchy)
        {
            _levelUpPopup.Close();
        }
        else
        {
            Continue();
        }
    }
    public void Continue()
    {
        if (EventContinue != null)
            EventContinue();
    }
}
