/*
 * Popup offering free coins for watching a rewarded video or for a cross-promotion reward. Start
 * sets the fixed titles once. Show re-reads both availabilities each time it is called, then
 * enables or greys out the buttons, darkens unavailable entries and writes the reward amounts and
 * status texts. A finished video credits coins and opens the shared info popup. When another video
 * is ready, that popup offers one more view, and its temporary handlers remove themselves after
 * either button is pressed.
 */
using UnityEngine;

public class FreeCoinsPopUp : UIScreen
{
[SerializeField] private UILabel _title;

[Header("Headers")]
[SerializeField] private UISprite _videoAdSprite;
[SerializeField] private UISprite _crossRewardSprite;
[SerializeField] private Color _spriteColorIfEnabled;
[SerializeField] private Color _spriteColorIfDisabled;
[SerializeField] private UILabel _videoAdLabel;
[SerializeField] private UILabel _crossRewardLabel;

[Header("Costs")]
[SerializeField] private UILabel _videoAdCost;
[SerializeField] private UILabel _crossRewardCost;

[SerializeField] private UISprite _videoAdDarken;
[SerializeField] private UISprite _crossRewardDarken;

[Header("Buttons")]
[SerializeField] private UIButton _videoAdBtn;
[SerializeField] private UIButton _crossRewardBtn;
[SerializeField] private UILabel _videoAdBtnText;
[SerializeField] private UILabel _crossRewardBtnText;


void Start()
{
_title.text = Localization.Get("ButtonFreeCoinsFree") + " " + Localization.Get("ButtonFreeCoinsCoins");
_videoAdBtnText.text = Localization.Get("RewardWatchVideo");
_crossRewardBtnText.text = Localization.Get("RewardPlayWarMachines");
}

public override void Show()
{
// The n0 format adds digit grouping with no decimals, following the current culture, for example
// 5000 as 5,000.
_videoAdCost.text = string.Format("{0:n0}", FreeCoinsConfig.coinsPerVideo);
_crossRewardCost.text = string.Format("{0:n0}", FreeCoinsConfig.coinsPerCrossReward);

bool rewardVideoAdAvailable = CanShowVideoAd();
bool crossRewardAvailable = CrossRewards.IsAvailable();

// Buttons
_videoAdBtn.isEnabled = rewardVideoAdAvailable;
_crossRewardBtn.isEnabled = crossRewardAvailable;

// Sprites
_videoAdSprite.color = rewardVideoAdAvailable ? _spriteColorIfEnabled : _spriteColorIfDisabled;
_crossRewardSprite.color = crossRewardAvailable ? _spriteColorIfEnabled : _spriteColorIfDisabled;
_videoAdLabel.text = rewardVideoAdAvailable ? Localization.Get("RewardAvailable") : Localization.Get("RewardNotAvailable");

// CD
_videoAdDarken.alpha = rewardVideoAdAvailable ? 0f : 0.5f;
_crossRewardDarken.alpha = crossRewardAvailable ? 0f : 0.5f;

// cross rewards label
if (crossRewardAvailable)
{
_crossRewardLabel.text = Localization.Get("RewardAvailable");
}
else
{
// Remaining time is rounded up to whole hours. For example, 1.2 hours becomes 2 and uses the
// plural text, while 0.4 hours becomes 1 and uses the singular text.
int hoursUntilAvailable = Mathf.CeilToInt((float)CrossRewards.TimeUntilAvailable().TotalHours);
	
if (hoursUntilAvailable <= 1)
{
	_crossRewardLabel.text = string.Format(Localization.Get("RewardAvailableLaterSingular"), hoursUntilAvailable);
}
	else
{
	_crossRewardLabel.text = string.Format(Localization.Get("RewardAvailableLaterPlural"), hoursUntilAvailable);
}
}

// The base Show runs only after all labels are filled.
base.Show();
}

public void PlayWarMachines()
{
CrossRewards.plugin.AdvertiseApp(CrossRewards.advertisedGame);
Analytics.LogAskCrossRewards();
}

public void PlayVideoAd()
{
// Availability is checked again because it can change after Show, and this is also called from the
// info popup.
if (CanShowVideoAd())
{
App.Ads.ShowIncentivizedVideo(OnVideoAdFinished);
}
}

private void OnVideoAdFinished(bool hasWatched)
{
if (hasWatched)
{
// Coins are credited only when the video was watched to the end.
App.User.SoftCurrency += FreeCoinsConfig.coinsPerVideo;
PopupVideoWatched();
Analytics.LogWatchedVideoAd();
}
else
{
PopupVideoFailed();
}
}

/// <summary>
/// Removes all three handlers added in PopupVideoWatched, so repeated success popups do not stack
/// subscriptions.
/// </summary>
private void ClearInfoPopupActions()
{
InfoPopupScreen popUp = FindObjectOfType<ScreenController>().GetScreen<InfoPopupScreen>();
popUp.EventButtonPressed -= PlayVideoAd;
popUp.EventButtonPressed -= ClearInfoPopupActions;
popUp.EventCancelPressed -= ClearInfoPopupActions;
}

private void PopupVideoFailed()
{
InfoPopupScreen popUp = FindObjectOfType<ScreenController>().GetScreen<InfoPopupScreen>();
popUp.Show();
popUp.Setup(Localization.Get("PopupFreeCoinsFailureTitle"), Localization.Get("PopupFreeCoinsFailureMessage"), Localization.Get("PopupButtonOK"));
}

private void PopupVideoWatched()
{
InfoPopupScreen popUp = FindObjectOfType<ScreenController>().GetScreen<InfoPopupScreen>();
popUp.Show();
string message = string.Format(Localization.Get("PopupFreeCoinsSuccessMessage"), FreeCoinsConfig.coinsPerVideo);

if (CanShowVideoAd())
{
	popUp.Setup(Localization.Get("PopupFreeCoinsSuccessTitle"),
	message,
	Localization.Get("PopupButtonOK"),
	Localization.Get("PopupFreeCoinsSuccessWatchOneMore"));
	// The popup button plays another video and then clears the handlers. Cancel only clears them.
	popUp.EventButtonPressed += PlayVideoAd;
	popUp.EventButtonPressed += ClearInfoPopupActions;
	popUp.EventCancelPressed += ClearInfoPopupActions;
}
else
{
popUp.Setup(Localization.Get("PopupFreeCoinsSuccessTitle"), message, Localization.Get("PopupButtonOK"));
}
}

private bool CanShowVideoAd()
{
return App.Ads.CanShowIncentivizedVideo && App.Ads.HasAvailableIncentivizedVideos();
}

/// <summary>
/// A click on the popup closes it.
/// </summary>
private void OnClick()
{
Hide();
}
}
