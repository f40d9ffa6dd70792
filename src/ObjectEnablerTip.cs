/*
 * A tip that shows and hides by toggling a linked GameObject after the base handling, which
 * cancels any pending delayed show on hide.
 */
using UnityEngine;

public class ObjectEnablerTip : Tip
{
    [SerializeField] private GameObject _tipObject;

	public GameObject TipObject { get { return _tipObject; } }

    public override void ShowTip()
    {
        base.ShowTip();
        _tipObject.SetActive(true);
    }

    public override void HideTip()
    {
        base.HideTip();
        _tipObject.SetActive(false);
    }
}
