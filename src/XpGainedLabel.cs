/*
 * Shows a "+N" XP label at horizontal position x by restarting every tweener on the object, and
 * OnAnimationEnd hides it again.
 */
using UnityEngine;

public class XpGainedLabel : MonoBehaviour 
{
    [SerializeField]
    private TweenPosition _tweenPosition;

	public void Show(int xp, float x)
	{
        // A non-finite x would break the tween, so the label is left untouched.
        if (float.IsNaN(x) || float.IsInfinity(x))
        {
            return;
        }

        gameObject.GetComponent<UILabel>().text = "+ " + xp.ToString();

		gameObject.SetActive(true);

        // Equal from and to x pin the label horizontally, so only the other axes animate.
        _tweenPosition.from.x = x;
        _tweenPosition.to.x = x;

        UITweener[] tweeners =  gameObject.GetComponents<UITweener>();

		foreach (var item in tweeners) 
		{
			item.ResetToBeginning();
			item.PlayForward();
		}
	}

	public void OnAnimationEnd()
	{
		gameObject.SetActive(false);
	}
}
