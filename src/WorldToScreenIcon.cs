/*
 * Keeps an NGUI icon over a world target. Each LateUpdate projects the target to screen pixels,
 * converts them to UIRoot units centred on the screen, hides the icon when the target is behind
 * the camera and scales it by depth. Nothing moves until SetTarget supplies a target.
 */
using UnityEngine;

public class WorldToScreenIcon : MonoBehaviour
{
    [SerializeField]
    private GameObject _visual;

    [SerializeField]
    private float _minScale = 0.1f;

    [SerializeField]
    private float _maxScale = 1f;

    [SerializeField]
    private float _maxDistance = 1000f;

    [SerializeField]
    private float _minDistance = 10f;

    private float _ratio;
    private float _halfWidth;
    private float _halfHeight;

    private Vector3 _scaleMin;
    private Vector3 _scaleMax;

    private Transform _target;

    private void Start()
    {
        UIRoot ui = NGUITools.FindInParents<UIRoot>(gameObject);

        // Pixels to UI units: activeHeight 720 on a 1440-pixel-high screen gives 0.5.
        _ratio      = (float)ui.activeHeight / Screen.height;
        _halfWidth  = Mathf.Ceil(Screen.width * _ratio) * 0.5f;
        _halfHeight = Mathf.Ceil(Screen.height * _ratio) * 0.5f;

        _scaleMin = new Vector3(_minScale, _minScale, _minScale);
        _scaleMax = new Vector3(_maxScale, _maxScale, _maxScale);
    }

    public void SetTarget(Transform target)
    {
        _target = target;
    }

    private void LateUpdate()
    {
        if(_target == null)
        {
            return;
        }

        Vector3 screenPoint = Camera.main.WorldToScreenPoint(_target.position);

        // Moves the origin from the bottom-left corner to the centre: with the example, pixel y
        // 1440 gives 1440*0.5-360 = 360.
        screenPoint.y = (screenPoint.y * _ratio) - _halfHeight;
        screenPoint.x = (screenPoint.x * _ratio) - _halfWidth;

        // z is depth in front of the camera, so zero or less means the target is behind it.
        _visual.SetActive(screenPoint.z > 0f);  

        // Example: min 10, max 1000, depth 505 gives (505-10)/(1000-10) = 0.5, so the scale sits
        // halfway between max and min.
        float distanceFactor = (Mathf.Clamp(screenPoint.z, _minDistance, _maxDistance) - _minDistance) / (_maxDistance - _minDistance);

        Vector3 scale = Vector3.Lerp(_scaleMin, _scaleMax, 1f - distanceFactor);

        screenPoint.z = 1f;

        transform.localPosition = screenPoint;
        transform.localScale    = scale;
    }
}
