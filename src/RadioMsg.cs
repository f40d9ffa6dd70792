/*
 * Holds one radio message's text and display settings, either as an asset or as an instance
 * created at runtime that Init fills.
 */
using UnityEngine;

public class RadioMsg : ScriptableObject
{
    [SerializeField]
    private string _message;
    [SerializeField]
    private float _displayTime;
    [SerializeField]
    private bool _alert;
    [SerializeField]
    private bool _radarAlert;
    [SerializeField]
    private bool _repeat;
    /// <summary>
    /// This field is not serialized, so messages loaded from assets have it false and use _message
    /// as a localization key.
    /// </summary>
    private bool _preLocalized;

    /// <summary>
    /// Returns the text as given when preLocalized was passed to Init; otherwise returns the
    /// localized string for _message as a key.
    /// </summary>
    public string Message { get { return _preLocalized ? _message : Localization.Get(_message); } }
    public float DisplayTime { get { return _displayTime; } }
    public bool Alert { get { return _alert; } }
    public bool RadarAlert { get { return _radarAlert; } }
    public bool Repeat { get { return _repeat; } }

    public void Init(string message, float displayTime, bool alert, bool radarAlert, bool repeat, bool preLocalized = false)
    {
        _message = message;
        _displayTime = displayTime;
        _alert = alert;
        _radarAlert = radarAlert;
        _repeat = repeat;
        _preLocalized = preLocalized;
    }
}
