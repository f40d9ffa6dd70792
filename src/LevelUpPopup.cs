/*
 * Fills a level-up popup with the current user's badge, rank, level and rewards, then runs a
 * staged reveal driven by animation callbacks. Show writes the labels, clears the closing flag,
 * activates the popup, plays the level-up sound and hides the badge. AnimationEnded serves both
 * fades: after the opening one it schedules flare, ring, badge and particle shutdown with Invoke,
 * and after Close's reverse fade it deactivates the popup and raises EventPopUpClosed.
 * BadgeAnimationEnded and Glow1AnimationEnded chain the two glow tweens, one after the other.
 */
using UnityEngine;

public class LevelUpPopup : MonoBehaviour {

	[SerializeField] private GameObject _badge;
	[SerializeField] private UILabel _rankLabel;
	[SerializeField] private UILabel _levelLabel;
	[SerializeField] private TweenScale _glow1Tween;
	[SerializeField] private UILabel _lotteryRewardLabel;
	[SerializeField] private TweenScale _glow2Tween;
	[SerializeField] private UILabel _goldRewardLabel;
	[SerializeField] private GameObject _particleFlare;
	[SerializeField] private GameObject _particleRing;
	[SerializeField] private GameObject _badgeParticles;
	[SerializeField] private AudioClip _levelUpSound;
	[SerializeField] private AudioClip _badgeSound;

	private AudioSource _audio;

	public System.Action EventPopUpClosed;

	public void Show() {
		// The audio source is fetched here, so Show must run before BadgeAnimationEnded plays the
		// badge sound.
		_audio = GetComponent<AudioSource>();
		_badge.GetComponent<UITexture>().mainTexture = App.User.BigBadge;
		_rankLabel.text = App.User.Rank;
		// The level number is wrapped in colour markup, and "[-]" ends that colour.
		_levelLabel.text = Localization.Get("LevelUpPopUpLevelLabel") + " [FFCC00]" + App.User.Level + "[-]";
		_lotteryRewardLabel.text = "+ " + App.User.LotteryTicketsReward;
		_goldRewardLabel.text = "+ " + App.User.GoldReward;
		// Reset so the next AnimationEnded treats the fade as the opening one.
		isClosing = false;
		gameObject.SetActive(true);
		_audio.PlayOneShot(_levelUpSound);
		// The badge stays hidden until ShowBadge runs one second after the opening animation ends.
		_badge.SetActive(false);
	}

    private bool isClosing = false;
	public void Close() {
		// AnimationEnded reads this flag once the reverse fade finishes.
		isClosing = true;
		gameObject.GetComponent<TweenAlpha>().PlayReverse();
	}

	public void AnimationEnded() {
		if(isClosing) {
			gameObject.SetActive(false);
            if(EventPopUpClosed != null) {
                EventPopUpClosed();
            }
		}
		else {
			// Delays count from the end of the opening animation: flare at 0.5 s, ring and badge
			// at 1 s, all particles off at 3 s. Methods are found by name string, so renaming them
			// stops the calls without a compile error.
			Invoke("ShowParticleFlare", 0.5f);
			Invoke("ShowParticleRing", 1f);
			Invoke("ShowBadge", 1f);
			Invoke("DisableParticles", 3f);
		}
	}

	private void DisableParticles() {
		_particleRing.SetActive(false);
		_particleFlare.SetActive(false);
		_badgeParticles.SetActive(false);
	}

	private void ShowParticleFlare() {
		_particleFlare.SetActive(true);
	}

	private void ShowParticleRing() {
		_particleRing.SetActive(true);
	}

	private void ShowBadge() {
		_badge.SetActive(true);
		_badgeParticles.SetActive(true);
	}

	public void BadgeAnimationEnded() {
		_audio.PlayOneShot(_badgeSound);
		_glow1Tween.ResetToBeginning();
		_glow1Tween.PlayForward();
	}

	public void Glow1AnimationEnded() {
		// Glow 2 restarts from its beginning only after glow 1 ends, so each glow replays in
		// sequence.
		_glow2Tween.ResetToBeginning();
		_glow2Tween.PlayForward();
	}
}
