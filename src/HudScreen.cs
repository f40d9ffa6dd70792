/*
 * Drives the in-flight HUD. Flight code pushes speed, altitude, objective, radar, race and reward
 * data in through the Set, Show and Update methods. HUD widgets call back through the button
 * handlers, which forward to the public Action events that flight code subscribes to. Setup must
 * run before any radar call, because it creates the MissionRadar and loads the distance templates;
 * Start measures the UI root against the screen so UpdateTargetFocus can map world points into HUD
 * space. Update runs two per-frame behaviours: easing the rudder back to centre after a drag, and
 * fading instruments when the altitude stored by SetHudInfo passes a threshold.
 */
using UnityEngine;
using System.Collections.Generic;


public class HudScreen : UIScreen
{
    [SerializeField]
    private UILabel _speed;

    [SerializeField]
    private UILabel _altitude;

    [SerializeField]
    private UILabel _rateofClimb;

    [SerializeField]
    private UILabel _currentObjective;

    [SerializeField]
    private UITweener _radioSpeaker;

    [SerializeField]
    private UILabel _objectiveTime;

    [SerializeField]
    private UILabel _targetDistance;

    [SerializeField]
    private UIProgressBar _throttleBar;

    [SerializeField]
    private UIProgressBar _rudderBar;

    [SerializeField]
    private UIButton _dropButton;

    [SerializeField]
    private GameObject _landingGearGroup;

    [SerializeField]
    private UILabel _timeScaleLabel;

    /// <summary>
    /// Multiplied by Time.deltaTime to give the Lerp fraction used each frame to pull the rudder
    /// back to 0.5; larger values recentre faster.
    /// </summary>
    [SerializeField]
    private float _rudderResetFactor = 0.1f;

    [SerializeField]
    private HudInstrumentNeedle _airSpeedKnotsNeedle;

    [SerializeField]
    private HudInstrumentNeedle _altitudeFeedsNeedle;

    [SerializeField]
    private RadarUIController _radarUIController;

    [SerializeField]
    private AltitudeUIController _altitudeUIController;

    [SerializeField]
    private RelativeAltitudeUIController _relativeAltitudeUIController;

    /// <summary>
    /// Radar radius in HUD units; UpdateRadar divides it by the visible range to get the
    /// world-to-radar scale.
    /// </summary>
    [SerializeField]
    private float _radarSize = 80f;

    /// <summary>
    /// World distance covered by the radar at scale 1; each radar scale step divides it, so scale 3
    /// shows 4000 / 3 ≈ 1333 units with the default.
    /// </summary>
    [SerializeField]
    private float _viewDistance = 4000f;

    /// <summary>
    /// Played forward when altitude rises above _altitudeToHideInstruments and played in reverse
    /// once it drops more than 10 below it.
    /// </summary>
    [SerializeField]
    private UITweener[] _fadeAfterAltitude;

    [SerializeField]
    private float _altitudeToHideInstruments;

    [SerializeField]
    private UITweener _checkpointFeedback;

    [SerializeField]
    private UITweener _tryAgainFeedback;

    [SerializeField]
    private UITweener _missionCompletedFeedback;

    [SerializeField]
    private UILabel _missionCompletedPrizeLabel;

    [SerializeField]
    private UILabel _missionCompletedXpLabel;

    [SerializeField]
    private UITweener _passengerFluxFeedback;

    [SerializeField]
    private UILabel _passengerFluxLabel;

    [SerializeField]
    private UILabel _passengerFluxBoardLabel;

    [SerializeField]
    private UISprite _targetFocus;

    [SerializeField]
    private UIRoot _UIRoot;

    [SerializeField]
    private GameObject _breakAlert;

    [SerializeField]
    private GameObject _landingGearAlert;

    [SerializeField]
    private UISprite _breaksButton;

    [SerializeField]
    private GameObject _breaksGroup;

    [SerializeField]
    private UISprite _landingGeardButton;

    /// <summary>
    /// Only the names of these textures are used, as sprite names for the brake and landing gear
    /// buttons.
    /// </summary>
    [SerializeField]
    private Texture _deactivatedButton;

    [SerializeField]
    private Texture _activatedButton;

    [SerializeField]
    private UILabel _passengerCounterLabel;

    [SerializeField]
    private GameObject _cashGained;
   
    [SerializeField]
    private UILabel _cashGainedLabel;
   
    [SerializeField]
    private TweenPosition _cashGainedTweenPos;
   
    [SerializeField]
    private TweenAlpha _cashGainedTweenAlpha;
   
    [SerializeField]
    private GameObject _xpGained;
   
    [SerializeField]
    private UILabel _xpGainedLabel;
   
    [SerializeField]
    private TweenPosition _xpGainedTweenPos;
   
    [SerializeField]
    private TweenAlpha _xpGainedTweenAlpha;

    [SerializeField]
    private GameObject _missionSpot;

    [SerializeField]
    private UILabel _racePositionLabel;

    [SerializeField]
    private UITweener _collectStarFeedback;

    [SerializeField]
    private GameObject _missionProgress;

    [SerializeField]
    private UIProgressBar _progressBar;

    [SerializeField]
    private UILabel _percentageLabel;

    [SerializeField]
    private UILabel _engineFailLabel;

    [SerializeField]
    private GameObject _wingAngle;
    
    [SerializeField]
    private UISprite _greenLabel;
    
    [SerializeField]
    private UISprite _yellowLabel;
    
    [SerializeField]
    private UISprite _redLabel;
    
    [SerializeField]
    private UISprite _wingNeedle;
   
    [SerializeField]
    private GameObject _gliderWind;

    [SerializeField]
    private GameObject _gliderFlyAgain;

    [SerializeField]
    private GameObject _raceCountdown;

    [SerializeField]
    private GameObject _powerUpButton;
   
    /// <summary>
    /// Radar zoom step, cycled 1, 2, 3 by ChangeRadarSize; it divides _viewDistance, so higher
    /// steps show a smaller area.
    /// </summary>
    private int _currentRadarViewScale = 1;

    /// <summary>
    /// Listeners for HUD input; each handler below checks for null before invoking, so an event
    /// with no subscriber simply drops the input.
    /// </summary>
    public System.Action<bool> EventToggleEngines;

    public System.Action<bool> EventToggleBrakes;

    public System.Action<bool> EventToggleLandingGear;

    public System.Action<float> EventThrottleChanged;

    public System.Action<float> EventRudderChanged;

    public System.Action EventTogglePause;

    public System.Action EventDropPressed;

    public System.Action EventToggleTimeScale;
   
    public System.Action EventGliderFlyAgainPressed;
   
    public System.Action EventPowerUpButtonPressed;
        
    /// <summary>
    /// Set when a rudder drag ends and cleared when the next drag begins or the bar reaches centre;
    /// Update only recentres while it is true.
    /// </summary>
    private bool _resetRudder;

    private MissionRadar _missionRadar;

    private bool _InstrumentsFaded = false;

    /// <summary>
    /// Last altitude passed to SetHudInfo, read by Update for the instrument fade.
    /// </summary>
    private float _relativeAltitude; 

    private UIRoot _mRoot;

    /// <summary>
    /// UI units per screen pixel, computed in Start; together with _width and _height it converts
    /// screen points into the UI root's centred space.
    /// </summary>
    private float _ratio;

    private float _width;

    private float _height;

    /// <summary>
    /// Local copies of brake and gear state, flipped only when ToggleBrakes or ToggleLandingGear
    /// has a listener; gear starts true, so the first gear toggle sends false.
    /// </summary>
    private bool _breaking = false;

    private bool _landing = true;

    private Transform _targetFocusTransform;

    private bool _showProgress = false; 

    /// <summary>
    /// Localized format templates filled by Setup; SetTargetDistance passes the floored distance as
    /// argument {0}.
    /// </summary>
    private string _distanceTextClose;

    private string _distanceTextFar;  

    private string _distanceTextGood; 
   
    private bool _useRelativeAltitude;

    private float _maxAltitude;

    public void SetMaxRelativeAltitude(float altitude)
    {
        // A positive maximum switches to the relative altitude gauge, and zero or negative shows
        // the absolute one; exactly one of the two controllers is left active.
        _useRelativeAltitude = altitude > 0 ;
        _maxAltitude = altitude;
        _altitudeUIController.gameObject.SetActive(!_useRelativeAltitude);
        _relativeAltitudeUIController.gameObject.SetActive(_useRelativeAltitude);
    }

    private void Start()
    {
        // 0.5 is the centre of the 0–1 bar, which RudderChanged maps to 0.
        _rudderBar.value = 0.5f;

        SetDropButtonActive(false);

        _mRoot = NGUITools.FindInParents<UIRoot>(this.gameObject);

        // Example: activeHeight 720 on a 1080-pixel-high screen gives a ratio of 0.667, so a 1920
        // x 1080 screen becomes 1280 x 720 UI units.
        _ratio = _mRoot.activeHeight/(float)Screen.height;

        _width = Mathf.Ceil(Screen.width * _ratio);

        _height = Mathf.Ceil(Screen.height * _ratio);

        _targetFocusTransform = _targetFocus.transform;

        // Kept hidden until ShowCollectStar activates it.
        _collectStarFeedback.gameObject.SetActive(false);
    }

    public void Setup(List<MissionObjective> objectives, List<VisibleOnRadar> visibleOnRadar, int initialRadaScale)
    {
        // The radar is created here, so AddFreeFlightObjective and ClearRadarObjectives need Setup
        // to have run first; UpdateRadar skips while the radar is null.
        _missionRadar = new MissionRadar(objectives,visibleOnRadar);

        _currentRadarViewScale = initialRadaScale;

        _radarUIController.UpdateScaleLabel(_currentRadarViewScale);

        if (_airSpeedKnotsNeedle != null)
        {
            _airSpeedKnotsNeedle.Init();
        }

        if (_altitudeFeedsNeedle != null)
        {
            _altitudeFeedsNeedle.Init();
        }

        // Templates are fetched once here rather than on every SetTargetDistance call.
        _distanceTextClose = Localization.Get("HudDistanceTargetClose");
        _distanceTextFar = Localization.Get("HudDistanceTargetFar");
        _distanceTextGood = Localization.Get("HudDistanceTargetGood");
    }

    public void AddFreeFlightObjective(FreeFlightObjective objective)
    {
        _missionRadar.AddFreeFlightObjective(objective);
    }

    public void ClearRadarObjectives()
    {
        _missionRadar.ClearObjectives();
    }
   
    private void OnEnable()
    {
        // Subscribed here and removed in OnDisable, so the handler is registered once per enable
        // and never stacks across re-enables.
        _rudderBar.onDragFinished += RudderDragFinished;

        AMenu.mInstance.showBanner(AMenu.BANNER.REDBAR, AMenu.BANNER_PEAK.REDBAR);
    }

    private void OnDisable()
    {
        _rudderBar.onDragFinished -= RudderDragFinished;
        
        AMenu.mInstance.hideBanner();
    }

    public void SetHudInfo(float speed, float altitude, float rateofClimb)
    {
        if (_airSpeedKnotsNeedle != null)
        {
            _airSpeedKnotsNeedle.SetNeedleValue(speed,altitude);
        }

        if (_altitudeFeedsNeedle != null)
        {
            // The altitude needle receives thousands of units, so 2500 becomes 2.5; both needles
            // also get the raw altitude as their second argument.
            _altitudeFeedsNeedle.SetNeedleValue(altitude/1000f,altitude);
        }

        _relativeAltitude = altitude;

        // Floored and zero-padded to four digits, so 87.9 shows as 0087; values of 10000 or more
        // print all their digits.
        _speed.text = string.Format("{0:0000}", Mathf.FloorToInt(speed));

        if (_useRelativeAltitude)
        {
            _relativeAltitudeUIController.SetInfo(altitude,_maxAltitude);
        }
        else
        {
            // The absolute gauge is given twice the altitude, so 300 is sent as 600.
            _altitudeUIController.SetInfo(altitude * 2);
        }

        if (_rateofClimb != null)
        {
            _rateofClimb.text = string.Format("{0:0000}", Mathf.FloorToInt(rateofClimb));
        }
    }

    public void ShowCheckPoint()
    {
        // ResetToBeginning before PlayForward restarts the tween from its first frame even if an
        // earlier run is still playing; the other feedback methods use the same pair.
        _checkpointFeedback.ResetToBeginning();
        _checkpointFeedback.PlayForward();
    }

    public void ShowMissionCompleted(int prize,int xp)
    {
        _missionCompletedFeedback.ResetToBeginning();
        _missionCompletedFeedback.PlayForward();
        // N0 adds group separators and no decimals, so 12500 shows as 12,500 in cultures that use
        // commas.
        _missionCompletedPrizeLabel.text = string.Format("{0:N0}",prize);
        
        // The XP line is hidden when no XP was earned (zero or negative); the bracketed part is
        // NGUI colour markup around the XP suffix.
        if(xp>0)
        {
            _missionCompletedXpLabel.text = "+ "+xp.ToString() + "[2CAAD4]XP[-]";
            _missionCompletedXpLabel.gameObject.SetActive(true);
        }
        else
        {
            _missionCompletedXpLabel.gameObject.SetActive(false);

        }
    }

    public void ShowPassengerFlux(int passenger, bool boarding)
    {
        if (boarding)
        {
            _passengerFluxBoardLabel.text = Localization.Get("HudPasengersOnBoard");
        }
        else
        {
            _passengerFluxBoardLabel.text = Localization.Get("HudPasengersDelivered");
        }

        _passengerFluxFeedback.ResetToBeginning();
        _passengerFluxFeedback.PlayForward();
        _passengerFluxLabel.text = string.Format("{0:N0}", passenger);
    }

    public void ShowCollectStar()
    {
        _collectStarFeedback.gameObject.SetActive(true);

        // Removing before adding keeps exactly one CollectStarTweenFinished callback on the tween
        // however often a star is collected, so the star hides once per finish.
        EventDelegate.Remove(_collectStarFeedback.onFinished,CollectStarTweenFinished);

        _collectStarFeedback.ResetToBeginning();
        _collectStarFeedback.PlayForward();

        EventDelegate.Add(_collectStarFeedback.onFinished, CollectStarTweenFinished);
    }

    public void CollectStarTweenFinished()
    {
        _collectStarFeedback.gameObject.SetActive(false);
    }

    public void ShowTryAgain()
    {
        _tryAgainFeedback.ResetToBeginning();
        _tryAgainFeedback.PlayForward();
    }

    public void SetDropButtonActive(bool active)
    {
        _dropButton.gameObject.SetActive(active);
    }

    public void SetLandingGearButtonActive(bool active)
    {
        _landingGearGroup.SetActive(active);
    }

    public void SetCurrentObjectiveDescription(string description, bool radarAlert)
    {
        // The label is first allowed to grow freely so CalculateBounds yields the text's natural
        // width. If that width exceeds 580, the label is clamped to 580 and set to grow in height
        // instead, which wraps the text, and its left anchor offset is set to 60.
        _currentObjective.overflowMethod = UILabel.Overflow.ResizeFreely;
        _currentObjective.text = description;
        _currentObjective.CalculateBounds();
        if(_currentObjective.width>580)
        {
            _currentObjective.overflowMethod = UILabel.Overflow.ResizeHeight;
            _currentObjective.width = 580;
            _currentObjective.leftAnchor.absolute = 60;
        }
        // The radio speaker animation restarts for every new objective, whether or not the radar
        // alert plays.
        _radioSpeaker.ResetToBeginning();
        _radioSpeaker.PlayForward();
      
        if (radarAlert)
        {
            _radarUIController.PlayRadarAlert();
        }
    }

    public void SetTargetDistanceVisible(bool visible)
    {
        // SetActive is only called when the state actually changes.
        if (visible && !_targetDistance.gameObject.activeSelf)
        {
            _targetDistance.gameObject.SetActive(true);
        }

        if (!visible && _targetDistance.gameObject.activeSelf)
        {
            _targetDistance.gameObject.SetActive(false);
        }
    }

    public void SetTargetDistance(float distance, bool tooClose, bool tooFar)
    {
        // tooClose is checked first, so when both flags are true the close template wins.
        if (tooClose)
        {
            _targetDistance.text = string.Format(_distanceTextClose, Mathf.FloorToInt(distance));
        }
        else if (tooFar)
        {
            _targetDistance.text = string.Format(_distanceTextFar, Mathf.FloorToInt(distance));
        }
        else
        {
            _targetDistance.text = string.Format(_distanceTextGood, Mathf.FloorToInt(distance));
        }
    }

    public void SetMissionProgressVisible(bool visible)
    {
        if (visible && !_missionProgress.gameObject.activeSelf)
        {
            _missionProgress.gameObject.SetActive(true);
        }

        if (!visible && _missionProgress.gameObject.activeSelf)
        {
            _missionProgress.gameObject.SetActive(false);
        }
    }

    public void SetMissionProgress(float progress)
    {
        _progressBar.value = progress;
        // Progress is a 0–1 fraction: 0.456 fills the bar to 0.456 and shows 46%.
        _percentageLabel.text = (Mathf.RoundToInt(progress * 100.0f)).ToString() + "%";
    }

    public void SetTargetTimeVisible(bool visible)
    {
        _objectiveTime.gameObject.SetActive(visible);
    }

    public void SetTargetTime(float time)
    {
        // The minutes and seconds components fill the localized template as {0} and {1}; for
        // example, 75.4 seconds gives 1 and 15.
        System.TimeSpan t = System.TimeSpan.FromSeconds(time);

        // Below 11 seconds the hurry template is used, so 10.9 picks it and 11 does not.
        if (time < 11)
        {
            _objectiveTime.text = string.Format(Localization.Get("HudRemaningTimeHurry"), t.Minutes, t.Seconds);
        }
        else
        {
       	 _objectiveTime.text = string.Format(Localization.Get("HudRemaningTime"), t.Minutes, t.Seconds);
        }
    }

    public void SetThrottle(float value)
    {
        _throttleBar.value = value;
    }

    public void SetThrottleState(bool state)
    {
        _throttleBar.gameObject.SetActive(state);
    }
    
    public void EnableThrottle(bool state)
    {
        // Turning off every BoxCollider2D under the bar blocks touch input, and the sprite drops
        // to half alpha so the disabled state is visible.
        BoxCollider2D[] boxColliders = _throttleBar.gameObject.GetComponentsInChildren<BoxCollider2D>();
        
        foreach (BoxCollider2D boxCollider in boxColliders)
        {
            boxCollider.enabled = state;
        }
        _throttleBar.gameObject.GetComponent<UISprite>().alpha = (!state) ? 0.5f : 1f;
    }

    public void ShowRudder(bool visible)
    {
        _rudderBar.gameObject.SetActive(visible);
    }

    public void ToggleEngines()
    {
        if (EventToggleEngines != null)
        {
            // NGUI sets UIToggle.current only while a toggle's change callback runs, so this
            // handler must be wired to a UIToggle.
            EventToggleEngines(UIToggle.current.value);
        }
    }

    public void ToggleBrakes()
    {
        if (EventToggleBrakes != null)
        {
            // The listener receives the requested new state before the local flag flips; the
            // button sprite is then swapped to the activated or deactivated texture name to match.
            EventToggleBrakes(!_breaking);
            if (!_breaking)
            {
                _breaksButton.spriteName = _activatedButton.name;
                _breaking = true;
            }
            else
            {
                _breaksButton.spriteName = _deactivatedButton.name;
                _breaking = false;
            }
        }
    }

    public void ToggleLandingGear()
    {
        if (EventToggleLandingGear != null)
        {
            EventToggleLandingGear(!_landing);
            if (!_landing)
            {
                _landingGeardButton.spriteName = _activatedButton.name;
                _landing = true;
            }
            else
            {
                _landingGeardButton.spriteName = _deactivatedButton.name;
                _landing = false;
            }
        }
    }

    public void SetupPowerup(PowerupData powerupData)
    {
        // A null entry or a locked power-up hides the button; otherwise the power-up's thumbnail
        // is shown on the button's UITexture.
        if (powerupData != null && powerupData.HasUnlocked)
        {
            _powerUpButton.GetComponent<UITexture>().mainTexture = powerupData.Thumbnail;
            _powerUpButton.SetActive(true);
        }
        else
        {
            _powerUpButton.SetActive(false);
        }
    }

    public void PowerUpButtonPressed()
    {
        if(EventPowerUpButtonPressed != null)
        {
            EventPowerUpButtonPressed();
        }
    }

    public void ThrottleChanged()
    {
        if (EventThrottleChanged != null)
        {
            EventThrottleChanged(_throttleBar.value);
        }
    }

    public void RudderChanged()
    {
        if (EventRudderChanged != null)
        {
            // Maps the 0–1 bar to -1..1, so 0 gives -1, 0.5 gives 0 and 0.75 gives 0.5.
            EventRudderChanged((_rudderBar.value*2) - 1);
        }
    }

    public void RudderDragStarted()
    {
        // Stops the recentring in Update so it does not pull against the player's drag.
        _resetRudder = false;
    }

    public void RudderDragFinished()
    {
        _resetRudder = true;
    }

    public void TogglePause()
    {
        if (EventTogglePause != null)
        {
            EventTogglePause();
        }
    }

    public void ToggleTimeScale()
    {
        if (EventToggleTimeScale != null)
        {
            EventToggleTimeScale();

            // Written after the listener runs so it shows the Time.timeScale the listener set; the
            // int cast truncates, so 1.5 shows x1.
            _timeScaleLabel.text = "x"+ (int)Time.timeScale;
        }
    }

    public void Drop()
    {
        if (EventDropPressed != null)
        {
            EventDropPressed();
        }
    }

    public void UpdateRadar(Vector2 radarCenter, float headingDegrees)
    {
        if (_missionRadar != null)
        {
            // Range is _viewDistance / scale and the radar scale is _radarSize / range; with the
            // defaults, scale 1 gives 4000 and 0.02, and scale 2 gives 2000 and 0.04.
            _radarUIController.UpdateRadar(_missionRadar.GetRadarItems(radarCenter, _viewDistance / _currentRadarViewScale, _radarSize / (_viewDistance / _currentRadarViewScale)), headingDegrees);
        }
    }

    public void ChangeRadarSize()
    {
        // Pre-increment then wrap: 1 goes to 2, 2 goes to 3, and 3 goes to 4, which resets to 1.
        if (++_currentRadarViewScale > 3)
        {
            _currentRadarViewScale = 1;
        }

        _radarUIController.UpdateScaleLabel(_currentRadarViewScale);
    }

    private void Update()
    {
        if (_resetRudder)
        {
            // The Lerp fraction is deltaTime times the factor, for example 0.02 × 0.1 = 0.002, so
            // the bar closes 0.2% of its remaining gap each frame. Lerp never lands exactly on
            // 0.5, which is why the band check below snaps it there.
            _rudderBar.value = Mathf.Lerp(_rudderBar.value, 0.5f,Time.deltaTime * _rudderResetFactor);

            if (_rudderBar.value < 0.505f && _rudderBar.value > 0.495f)
            {
                _rudderBar.value = 0.5f;
                _resetRudder = false;
            }
        }

        // Hysteresis: instruments fade once altitude exceeds the threshold and return only when it
        // drops more than 10 below it. With a threshold of 500, they fade above 500 and reappear
        // below 490, so hovering near the limit does not flicker. _InstrumentsFaded makes each
        // direction play only once.
        if (_relativeAltitude > _altitudeToHideInstruments)
        {
            if(!_InstrumentsFaded)
            {
                _InstrumentsFaded = true;

                foreach (UITweener child in _fadeAfterAltitude)
                {
                    child.Play(true);
                }
            }
        }
        else if(_relativeAltitude < _altitudeToHideInstruments-10 && _InstrumentsFaded)
        {
            _InstrumentsFaded = false;
            foreach (UITweener child in _fadeAfterAltitude)
            {
                child.Play(false);
            }
        }
    }

    public void UpdateTargetFocus(Vector3 targetPos)
    {
        // Skips while the marker is inactive or its transform is not yet cached, which is the case
        // before Start runs.
        if (!_targetFocus.gameObject.activeSelf || !_targetFocusTransform) return;

        Vector3 tempVector = Camera.main.WorldToScreenPoint(targetPos);

        // Screen pixels are scaled into UI units and shifted so the screen centre becomes the
        // origin; with a 1280-wide UI and a ratio of 0.667, pixel x 960 becomes 640 − 640 = 0.
        tempVector.y = (tempVector.y * _ratio) - _height * .5f;
        tempVector.x = (tempVector.x * _ratio) - _width * .5f;

        // A negative z means the point is behind the camera, so the sprite is disabled while its
        // position keeps updating.
        if (tempVector.z < 0f)
        {
            _targetFocus.enabled = false;
        }
        else
        {
            _targetFocus.enabled = true;
        }
           
        tempVector.z = 1f;

        // Each call moves 80% of the way to the new position, which smooths jitter.
        _targetFocusTransform.localPosition = Vector3.Lerp(_targetFocusTransform.localPosition, tempVector, 0.8f);
    }

    public void SetTargetFocusState(bool active)
    {
        _targetFocus.gameObject.SetActive(active);
    }

    public void SetBreakAlertState(bool state)
    {
        if(_breakAlert.activeSelf!=state)
        {
            _breakAlert.SetActive(state);
        }
    }

    public void SetLandingGearAlertState(bool state)
    {
        if (_landingGearAlert.activeSelf != state)
        {
            _landingGearAlert.SetActive(state);
        }
    }

    public void SetPassengerCounterState(bool state)
    {
        if (_passengerCounterLabel.gameObject.activeSelf != state)
        {
            _passengerCounterLabel.gameObject.SetActive(state);
        }
    }

    public void UpdatePassengerCounter(int partial, int total)
    {
        _passengerCounterLabel.text = total.ToString();
    }

    public void SetEngineFailLabelState(bool state)
    {

        _engineFailLabel.gameObject.SetActive(state);

    }
    
    public void SetWingAngleState(bool state, float maxAngle = 0f)
    {
       
       _wingAngle.gameObject.SetActive(state);
       
       // Fill amounts come from maxAngle over a range of 180: maxAngle 70 gives green (70 −
       // 34)/180 = 0.2 and yellow (70 − 16)/180 = 0.3, while red stays fixed at 0.5.
       _greenLabel.fillAmount = ((maxAngle) - 34f)/180f ;
       _yellowLabel.fillAmount = ((maxAngle) - 16f)/180f ;
       _redLabel.fillAmount = 0.5f ;

    }
    public void SetGliderWindState(bool state)
    {
       
        _gliderWind.SetActive(state);
        
    }
   
    public void UpdateWingAngle(float angle)
    {
        // Sets the absolute world rotation around z, replacing any previous angle.
        _wingNeedle.transform.eulerAngles = new Vector3(0.0f,0.0f, angle);
    }
   
    public void GainedCash(float cashGained)
    {
        _cashGained.SetActive(true);
        _cashGainedLabel.text = "+" + cashGained;
      
        // Both tweens are reset before either plays, so alpha and position restart together;
        // GainedXp follows the same order.
        _cashGainedTweenAlpha.ResetToBeginning();
        _cashGainedTweenPos.ResetToBeginning();
      
        _cashGainedTweenAlpha.PlayForward();
        _cashGainedTweenPos.PlayForward();
    }
   
    public void FinishedGainedCash()
    {
        _cashGained.SetActive(false);
    }
   
    public void GainedXp(int xpGained)
    {
        _xpGained.SetActive(true);
        _xpGainedLabel.text = "+" + xpGained.ToString() + " [2CAAD4]XP[-]";
       
        _xpGainedTweenAlpha.ResetToBeginning();
        _xpGainedTweenPos.ResetToBeginning();
      
        _xpGainedTweenAlpha.PlayForward();
        _xpGainedTweenPos.PlayForward();
    }

    public void FinishedGainedXp()
    {
        _xpGained.SetActive(false);
    }
    
    public void CreateHudIcon(Transform target)
    {
        // Each call clones the _missionSpot template and activates the copy, so the template
        // itself can stay inactive.
        GameObject instance = Instantiate(_missionSpot) as GameObject;
        instance.SetActive(true);
        // Assigning transform.parent keeps the world transform, so local position and scale are
        // reset afterwards to put the clone at the HUD origin at unit scale.
        instance.transform.parent = this.transform;
        instance.transform.localPosition = Vector3.zero;
        instance.transform.localScale = Vector3.one;
        instance.GetComponent<WorldToScreenIcon>().SetTarget(target);
    }
    
    public void ChangePosition(int position)
    {
        if (!(_racePositionLabel.gameObject.activeSelf))
        {
            _racePositionLabel.gameObject.SetActive(true);
        }
        // Positions 1, 2 and 3 get their own suffix keys; every other value, including 0 or
        // anything above 3, uses the fourth key, so 7 shows 7 followed by that suffix.
        if (position == 1)
        {
            _racePositionLabel.text = position.ToString() + Localization.Get("HudRaceAbreviationFirst");
        }
        else if (position == 2)
        {
            _racePositionLabel.text = position.ToString() + Localization.Get("HudRaceAbreviationSecond");
        }
        else if (position == 3)
        {
            _racePositionLabel.text = position.ToString() + Localization.Get("HudRaceAbreviationThird");
        }
        else
        {
            _racePositionLabel.text = position.ToString() + Localization.Get("HudRaceAbreviationForth");
        }
    }
    
    public void GliderFlyAgainState(bool state)
    {
        _gliderFlyAgain.SetActive(state);

        if (state)
        {
            // Both tweens restart only when the prompt is shown; hiding just deactivates the
            // object.
            _gliderFlyAgain.GetComponent<TweenAlpha>().ResetToBeginning();
            _gliderFlyAgain.GetComponent<TweenScale>().ResetToBeginning();

            _gliderFlyAgain.GetComponent<TweenAlpha>().PlayForward();
            _gliderFlyAgain.GetComponent<TweenScale>().PlayForward();
        }
    }
    
    public void GliderFlyAgainPressed()
    {
        if (EventGliderFlyAgainPressed != null)
        {
            EventGliderFlyAgainPressed();
        }

        // The prompt is hidden after listeners are notified, even when none are subscribed.
        GliderFlyAgainState(false);
    }
    
    public void SetBreaksGroupState(bool state)
    {
        _breaksGroup.SetActive(state);
    }
   
    public void StartRaceCountdown(uint from, uint to)
    {
        EnableThrottle(false);
        _raceCountdown.SetActive(true);
        _raceCountdown.GetComponent<RaceCountdown>().StartCountdown(from, to);
        // The throttle stays locked during the countdown; EndRaceCountDown unlocks it and removes
        // this subscription, so each start leaves one handler registered.
        _raceCountdown.GetComponent<RaceCountdown>().CountdownEnded += EndRaceCountDown;
    }

    private void EndRaceCountDown()
    {
        // Combines the region and level numbers into one value, so region 0 with level 2 gives 2;
        // only that value shows the acceleration tip.
        int localMissionNumber = 10 * App.User.Regions.Selected.Number + App.User.Regions.SelectedLevel.Number;

        if (localMissionNumber == 2)
        {
            TipSystemManager.ShowTip("Accelerate", 0f);
            // ThrottleChange stays subscribed until the throttle reaches 0.8, then hides the tip
            // and unsubscribes itself.
            EventThrottleChanged += ThrottleChange;
        }

        EnableThrottle(true);
        _raceCountdown.GetComponent<RaceCountdown>().CountdownEnded -= EndRaceCountDown;
    }

    private void ThrottleChange(float value)
    {
        if (value >= 0.8)
        {
            TipSystemManager.Hide("Accelerate", 0f);
            EventThrottleChanged -= ThrottleChange;
        }
    }
}
