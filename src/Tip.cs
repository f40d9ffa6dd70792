/*
 * A named tip that registers with TipSystemManager on Awake and unregisters on OnDestroy. When
 * _once is set, completion is stored in PlayerPrefs under the name id and survives restarts;
 * otherwise it is kept in a field that Reset clears. Delayed show and hide use Invoke by method
 * name.
 */
using UnityEngine;

public class Tip : MonoBehaviour
{
	[SerializeField]
	private string _nameId;

	[SerializeField]
	private bool _once;

	private bool _tipDone;

	public string NameId { get { return _nameId; } }

	public void Awake()
	{
		TipSystemManager.RegisterListener(this);
	}

	public void OnDestroy()
	{
		TipSystemManager.UnRegisterListener(this);
	}

	public void TipDone()
	{
		if (_once)
		{
			// Reset clears only the in-memory flag, so a once-tip marked here stays done.
			PlayerPrefs.SetInt(this.NameId, 1);
		}
		else
		{
			_tipDone = true;
		}
		HideTip();
	}

	public bool IsTipDone()
	{
		if (_once)
		{
			return PlayerPrefs.GetInt(this.NameId,0) == 1;
		}
		else
		{
			return _tipDone;
		}
	}

	public void ShowTip(float time)
	{
		Invoke("ShowTip", time);
	}

	public void HideTip(float time)
	{
		// The delayed hide runs through TipDone, so the tip is also marked done.
		Invoke("TipDone", time);
	}

	public virtual void ShowTip()
	{
			
	}

	public void Reset()
	{
		_tipDone = false;
	}

	public virtual void HideTip()
	{
		CancelInvoke("ShowTip");
	}
}
