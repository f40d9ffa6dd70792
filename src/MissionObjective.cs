/*
 * Base for a single mission step: it switches among default, active and completed visual objects,
 * runs an optional countdown while active, and reports completion, timeout and end-cutscene
 * placement through events that the mission controller subscribes to. Subclasses decide when the
 * step is met and call NotifyCompleted. They may also override the map position and the progress
 * value. Activate must run before PositionCameras, because Activate is what finds the airplane.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public abstract class MissionObjective : MonoBehaviour {
	[SerializeField]
	private string _description;
	[SerializeField]
	private List<RadioMsg> _radioMessages;
	[SerializeField]
	private float _timeSeconds=0;
	[SerializeField]
	private GameObject _default;
	[SerializeField]
	private GameObject _active;
	[SerializeField]
	private GameObject _completed;
	[SerializeField]
	private ObjectiveType _objectiveType = ObjectiveType.Static;

	public enum ObjectiveType
	{
		Static,
		Moving,
		Airport,
		Hidden
	}


	[SerializeField]
	private bool _isProgressMission=false;
	[SerializeField]
	private bool _isEngineFail=false;
	[SerializeField]
	private bool _shouldRepositionCutscene;

	

	public Action<List<Vector3>> EventPositionCutscene;
	protected Airplane _airplane;
	
	public Action EventCompleted;
	public Action<MissionObjective> EventTimeOut;
	
	protected float _remaningTime=0;
	protected bool _countDown = false;
	
	public string Description 
	{ 
		get { return _description;}
	} 
	
	public List<RadioMsg> RadioMessages 
	{
		get { return _radioMessages;}
	}
	
	public bool IsTimedObjective
	{
		get {return !Mathf.Approximately(_timeSeconds,0);}
	}
	public float TimeSeconds
	{
		get{return _timeSeconds;}
	}
	public float RemaningTime
	{
		get{return _remaningTime;}
		set
		{
			_remaningTime=value;
		}
	}
	
	public bool Active
	{
		get;
		private set;
	}
	
	public bool Completed
	{
		get;
		private set;
	}
	public int Number{get;set;}

	public bool IsProgressMission
	{ 
		get { return _isProgressMission;}
	} 
	public bool IsEngineFail
	{ 
		get { return _isEngineFail;}
	} 

	public ObjectiveType Type
	{
		get {return _objectiveType;}
	}

	void Awake()
	{
		// Preloads the remaining time so the objective shows its full duration before activation.
		_remaningTime=_timeSeconds;
	}
	
	public virtual void Activate()
	{
		// Takes whichever Airplane is in the scene at activation time.
		_airplane = FindObjectOfType<Airplane>();
		SetGameObjectActive(_default, false);
		SetGameObjectActive(_completed, false);
		SetGameObjectActive(_active, true);
		Active = true;
		Completed = false;
		if (IsTimedObjective)
		{
			StartCountDown(_timeSeconds);
		}
	}
	
	public virtual void Deactivate()
	{
		SetGameObjectActive(_active, false);
		SetGameObjectActive(_completed, false);
		SetGameObjectActive(_default, true);
		Active = false;
		Completed = false;
	}
	
	private void SetGameObjectActive(GameObject gameObject, bool active)
	{
		if (gameObject != null)
		{
			gameObject.SetActive(active);
		}
	}
	private IEnumerator SetGameObjectActiveDelay(GameObject gameObject, bool active, float delay)
	{
		yield return new WaitForSeconds(delay);
		if (gameObject != null)
		{
			gameObject.SetActive(active);
		}
	}
	protected void NotifyCompleted(float visualDelay = 0f)
	{
		// Ignores the call when the objective is not active or is already completed, so
		// EventCompleted fires at most once per activation.
		if (!Active || Completed) return;
		Active = false;
		Completed = true;
		// A delay above a tiny threshold defers only the visual swap; the state flags and the
		// event change at once.
		if (visualDelay > 0.0001f)
		{
			StartCoroutine(SetGameObjectActiveDelay(_active, false, visualDelay));
			StartCoroutine(SetGameObjectActiveDelay(_default, false, visualDelay));
			StartCoroutine(SetGameObjectActiveDelay(_completed, true, visualDelay));
		}
		else
		{
			SetGameObjectActive(_active, false);
			SetGameObjectActive(_default, false);
			SetGameObjectActive(_completed, true);
		}
		if(EventCompleted!=null)
			EventCompleted();
	}
	
	private void StartCountDown(float time)
	{
		_countDown = true;
		_remaningTime = time;
	}
	
	public virtual Vector3 MapPosition()
	{
		return transform.position;
	}
	protected virtual void Update()
	{
		// Nothing ticks once the objective is inactive or complete, so a completed objective never
		// times out.
		if (!Active || Completed)
			return;
		
		if (_countDown)
		{
			_remaningTime -= GameTime.DeltaTime;
			if (_remaningTime <= 0)
			{
				_remaningTime = 0;
				_countDown = false;
				if(EventTimeOut!=null)
					EventTimeOut(this);
			}
		}
	}

	/// <summary>
	/// Default progress is 0 for objectives that do not track any.
	/// </summary>
	public virtual float GetProgress()
	{
		return 0;
	}

	protected void PositionCameras()
	{
		if(_shouldRepositionCutscene==false)
			return;
		Vector3 startPos=_airplane.transform.position;
		Vector3 startRot=_airplane.transform.eulerAngles;

		// The end point lies 700 units ahead along the airplane's facing and 50 below it, and the
		// camera sits midway looking back toward the start. Example: a plane at the origin facing
		// +z gives an end point of (0,-50,700) and a camera position of (0,-25,350).
		Vector3 endPos=_airplane.transform.position + _airplane.transform.forward*700+Vector3.up*-50;
		Vector3 endRot=startRot;

		Vector3 cameraPos=(endPos+startPos)/2;
		Vector3 cameraRot = (startPos-endPos).normalized;

		var list = new List<Vector3>();
		list.Add(startPos);
		list.Add(startRot);
		list.Add(endPos);
		list.Add(endRot);
		list.Add(cameraPos);
		list.Add(cameraRot);
		if(EventPositionCutscene!=null)
			EventPositionCutscene(list);
	}
}
