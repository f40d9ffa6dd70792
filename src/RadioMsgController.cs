/*
 * Shows queued radio messages one at a time, each for its DisplayTime, and raises
 * DisplayMessageEvent every time one is shown. Next takes the head of the list and starts
 * WaitForNext, which then either advances or repeats the current message.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RadioMsgController : MonoBehaviour
{
    public Action<RadioMsg> DisplayMessageEvent;

    private LinkedList<RadioMsg> _list;
    /// <summary>
    /// True while a message is on show; when it is false, a new message is shown at once.
    /// </summary>
    private bool _waiting;
    private RadioMsg _currMsg;
    private int _timesRepeated;

    private void Awake()
    {
        _list = new LinkedList<RadioMsg>();
    }

    public void EnqueueMsg(RadioMsg msg)
    {
        _list.AddLast(msg);
        // A repeating message that has already been shown twice is cut short so the new message
        // appears now.
        if (_currMsg && _currMsg.Repeat && _timesRepeated >= 1)
        {
            StopAllCoroutines();
            _waiting = false;
        }
        if (!_waiting)
            Next();
    }

    public void Clear()
    {
        StopAllCoroutines();
        _list.Clear();
        _currMsg = null;
        _timesRepeated = 0;
        _waiting = false;
    }
    
    /// <summary>
    /// Puts the message at the front without interrupting the one on show.
    /// </summary>
    public void Override(RadioMsg msg)
    {
        _list.AddFirst(msg);
        if (!_waiting)
            Next();
    }

    private void Next()
    {
        if (_list.Count > 0)
        {
            _waiting = true;
            _currMsg = _list.First.Value;
            _timesRepeated = 0;
            _list.RemoveFirst();
            StartCoroutine(WaitForNext(_currMsg.DisplayTime));
            if (DisplayMessageEvent != null)
                DisplayMessageEvent(_currMsg);
        }
        else
        {
            _waiting = false;
        }
    }

    private IEnumerator WaitForNext(float time)
    {
        yield return new WaitForSeconds(time);
        // A repeating message plays twice when others are waiting, but keeps repeating while the
        // list stays empty. Example: with DisplayTime 3 and another message queued at 1 s, the
        // repeat comes at 3 s and the next message at 6 s.
        if (_currMsg.Repeat)
        {
            if (_list.Count > 0)
            {
                if (_timesRepeated < 1)
                {
                    RepeatMessage();
                }
                else
                {
                    Next();
                }
            }
            else
            {
                RepeatMessage();
            }
        }
        else
        {
            Next();
        }
    }

    private void RepeatMessage()
    {
        _timesRepeated += 1;
        StartCoroutine(WaitForNext(_currMsg.DisplayTime));
        if (DisplayMessageEvent != null)
            DisplayMessageEvent(_currMsg);
    }
}
