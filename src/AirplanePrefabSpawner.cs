/*
 * Spawns an airplane AI prefab from AirplaneData at the spawner's pose and links it to a track. If
 * this is an objective, it also shows the plane on the mission radar and hides it again on
 * completion. It can add coloured smoke. The spawner becomes a child of the plane, and destroying
 * the spawner destroys the plane.
 */
using System;
using UnityEngine;

public class AirplanePrefabSpawner : MonoBehaviour
{
    [SerializeField]
    private Track _track;

    [SerializeField]
    private bool _loop;

    [SerializeField]
    private int _initialNode;

    [SerializeField]
    private bool _isObjective;

    [SerializeField]
    private bool _currentPositionAsInitial;

    [SerializeField]
    private float _startDelay;

    [SerializeField]
    private AirplaneData _airplaneData;

    [SerializeField]
    private GameObject _smokePowerUp;

    [SerializeField]
    private Color _smokeColor;

    protected GameObject _instance;

    private void Start()
    {
        // Spawns only when no instance exists yet.
        if (!_instance)
        {
            SpawnInstance();
        }
    }

    private void OnDestroy()
    {
        DestroyInstance();
    }

    private void DestroyInstance()
    {
        if (_instance)
        {
            Destroy(_instance);
        }

        _instance = null;
    }

    protected void SpawnInstance()
    {
        if (_airplaneData == null)
        {
            throw new ArgumentNullException("AirplaneData not set for AirplanePrefabSpawn");
        }
        // If the data is not ready, it is requested and nothing spawns, so _instance stays null
        // until a derived class calls SpawnInstance again.
        if(!_airplaneData.IsReady)
        {
            _airplaneData.Request();
            return;
        }
        _instance                = Instantiate(_airplaneData.AirplaneAI, transform.position, transform.rotation) as GameObject;
        _instance.name           = _airplaneData.AirplaneAI.name;
        // Parenting under the spawner first makes the prefab's local scale apply relative to it,
        // and reparenting later keeps that world scale.
        _instance.transform.parent = this.gameObject.transform;
        _instance.transform.localScale = _airplaneData.AirplaneAI.transform.localScale;

        // The plane takes the spawner's place in the hierarchy and the spawner rides along as its
        // child, together with components such as MissionObjective.
        _instance.transform.parent = transform.parent;
        transform.parent = _instance.transform;

        FollowTrackAI followTrack = _instance.GetComponent<FollowTrackAI>();
        if (_isObjective)
        {
            // An objective plane must carry VisibleOnRadar.
            _instance.GetComponent<VisibleOnRadar>().State = MissionRadar.ItemState.Active;
            MissionObjective mObjective = GetComponent<MissionObjective>();
            if(mObjective != null)
            {
                mObjective.EventCompleted += ObjectiveCompleted;
            }
        }

        if (followTrack != null)
        {
            // A prefab without FollowTrackAI simply stays where it spawned.
            followTrack.Init(_track, _loop, _currentPositionAsInitial, _startDelay, _initialNode);
        }
        if (_smokePowerUp != null)
        {
            GameObject smoke = Instantiate(_smokePowerUp) as GameObject;
            ParticleSystem ps = smoke.GetComponent<ParticleSystem>();
            ps.startColor = new Color(_smokeColor.r, _smokeColor.g, _smokeColor.b, _smokeColor.a);
            // The smoke follows the plane from its origin.
            smoke.transform.SetParent(_instance.transform);
            smoke.transform.localPosition = Vector3.zero;
        }
    }

    /// <summary>
    /// Hides the plane from the radar and unsubscribes, so completion is handled once.
    /// </summary>
    void ObjectiveCompleted()
    {
        _instance.GetComponent<VisibleOnRadar>().State = MissionRadar.ItemState.Deactive;
        MissionObjective mObjective = GetComponent<MissionObjective>();
        if (mObjective != null)
        {
            mObjective.EventCompleted -= ObjectiveCompleted;
        }
    }

}
