/*
 * Counts on a label from one number to another, one step per tween cycle. StartCountdown shows the
 * first number, fades the panel in and starts the label tweens. Each OnTweenEnd, expected to be
 * hooked to a tween's finish, replays the tweens, schedules a beep and steps toward _to. At _to
 * the label shows a localized start text in green and CountdownEnded fires. The next OnTweenEnd
 * then fades out and deactivates the object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Framework;

public class RaceCountdown : MonoBehaviour
{
    [SerializeField]
    private UILabel _label;

    [SerializeField]
    private AudioClipInfo beep1;

    [SerializeField]
    private AudioClipInfo beep2;

    private uint _from;
    private uint _to;
    private uint _currentNumber;
    private List<UITweener> _tweens;
    private UITweener _mainAlpha;

    private bool _end;

    public event Action CountdownEnded;

    public void StartCountdown(uint from, uint to)
    {
        _label.color = Color.white;
        _tweens = new List<UITweener>(_label.gameObject.GetComponents<UITweener>());
        _mainAlpha = GetComponent<UITweener>();
        _to = to;
        _from = from;
        _currentNumber = _from;
        _end = false;
        _mainAlpha.PlayForward();

        UpdateLabel();
        PlayTweens();
        // The beep is scheduled 0.4 s after each step's tweens start.
        Invoke("PlayBeep", 0.4f);
    }

    private void UpdateLabel()
    {		
        if (_currentNumber == _to)
		{
            _label.text = Localization.Get("RaceStartLabel");
            // Green start colour, given as 0–255 channels divided down to Unity's 0–1 range.
            _label.color = new Color(65f/255, 206f/255, 102f/255);
        }
        else
        {
            _label.text = _currentNumber.ToString();
        }

    }

    public void OnTweenEnd()
    {
        if(_end)
        {
            _mainAlpha.PlayReverse();
            gameObject.SetActive(false);
        }
        else
        { 
            PlayTweens();
            Invoke("PlayBeep", 0.4f);
        }

        // The direction follows from and to. For example, from 3 to 0 shows 3, 2, 1 and then the
        // start text.
        if (_from > _to)
        {
            _currentNumber--;
        }
        else
        {
            _currentNumber++;
        }
        UpdateLabel();

        if (_currentNumber == _to)
        {
            _end = true;
            if (CountdownEnded != null)
            {
                CountdownEnded();
            }
        }


    }

    private void PlayTweens()
    {
   
        foreach (var tween in _tweens)
        {
            tween.ResetToBeginning();
            tween.PlayForward();
        }
    }


    private void PlayBeep()
    {
        // _end is read when the delayed beep fires. By then the last step has set it, so the start
        // text gets beep1 and each number gets beep2.
        if (_end)
        {
            audio.PlayOneShot(beep1);
        }
        else
        {
            audio.PlayOneShot(beep2);
        }
    }
}
