/*
 * Builds a smooth path through the TrackControlPoint objects found under this object, using
 * Catmull-Rom interpolation with a set number of points between each pair of control points. Awake
 * collects the control points and builds the path, and GetPath returns it as an array for movers
 * such as SeekSteer. In the editor, OnDrawGizmos collects the points again on every call, then
 * draws each control point, the centre line and the lane edges. Each edge is rolled by angles
 * blended between neighbouring control points.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class Track : MonoBehaviour 
{
    [SerializeField]
    private int                             _betweenNodeCount;

    /// <summary>
    /// This is a lazy sequence that is enumerated again every time GetPath calls ToArray.
    /// </summary>
    private System.Collections.Generic.IEnumerable<Vector3>
                                            nodes;

    private Transform[]                     _controlPointsTransform;

 
    private TrackControlPoint[]             _controlPoints;
    
    [SerializeField]
    private float                             _controlPointGizmoSize = 10f;

    [SerializeField]
    private float                             _trackLaneGizmoSize = 2f;   
    
   [SerializeField]
    private Transform                           _helper;
    
    public float ControlPointGizmoSize
    {
        get
        {
            return _controlPointGizmoSize;
        }
    }

    private void Awake()
    {
        UpdateControlPoints(ref _controlPoints, ref _controlPointsTransform);   
        nodes = Interpolate.NewCatmullRom(_controlPointsTransform, _betweenNodeCount, false);
    }

    /// <summary>
    /// Builds the sequence here if GetPath is called before Awake has run. Each call returns a new
    /// array.
    /// </summary>
    public Vector3[] GetPath()
    {
        if ( nodes == null )
        {
            nodes = Interpolate.NewCatmullRom(_controlPointsTransform, _betweenNodeCount, false);
        }
        
        return nodes.ToArray();
    }
    
    public TrackControlPoint[] ControlPoints
    {
        get
        {
            return _controlPoints;
        }
    }
    
    public int BetweenNodeCount
    {
        get
        {
            return _betweenNodeCount;
        }
    }
    

    private Transform[] ToTransFormList (TrackControlPoint[] controlPoints)
    {
        Transform[] transforms = new Transform[controlPoints.Length];
        for ( int i = 0; i < controlPoints.Length; ++i )
        {
            transforms[i] = controlPoints[i].transform;
        }
        
        return transforms;
    }
    
    /// <summary>
    /// Collects the control points in hierarchy order and their transforms. It returns false when
    /// there are none, and in that case the transform array is left untouched.
    /// </summary>
    public bool UpdateControlPoints (ref TrackControlPoint[] controlPoints, ref Transform[] controlPointsTransform)
    {
        controlPoints = GetComponentsInChildren<TrackControlPoint>();
        if ( controlPoints == null || controlPoints.Length == 0 )
        {
            return false;
        }   
        
        controlPointsTransform = ToTransFormList(controlPoints);

        return true;
    }
    
    /// ************************
    /// ************************
    /// Editor Gizmos
    private float AngleForPoint (TrackControlPoint[] controlPoints, float pathIndex)
    {
        float angle = 0f;
        
        int itemsPerNode = ( _betweenNodeCount + 1 );
        // Maps a path index to a control-point pair and a fraction along it. For example, with
        // _betweenNodeCount 3 there are 4 steps per pair, so index 6 gives pair 1→2 at fraction
        // 0.5. Indexes at or past the last control point give angle 0.
        int endPointIndex = Mathf.FloorToInt( pathIndex / itemsPerNode );
        float segmentFraction = (pathIndex % itemsPerNode) / itemsPerNode;
        if ( endPointIndex < controlPoints.Length - 1 )
        {
            angle = Mathf.LerpAngle( controlPoints[endPointIndex].Angle, controlPoints[endPointIndex + 1].Angle, segmentFraction);
        }   
        
        return angle;
    }
    
    private Vector3 GetRightVector (Vector3 forward, float zAngle)
    {
        // Uses _helper as a scratch transform: it is turned to face forward, then rolled by zAngle
        // about its own z axis, and its right axis is returned. Its rotation stays changed
        // afterwards. Without a helper, world right is returned and both arguments are ignored.
        if ( _helper != null )
        {
            _helper.LookAt(_helper.position + forward, Vector3.up);
            _helper.Rotate(0f, 0f, zAngle);
            
            return _helper.right;
        }
        
        return Vector3.right;
    }
    
    public void OnDrawGizmos ()
    {
        TrackControlPoint[] controlPoints = null;
        Transform[] controlPointsTransform = null;
        if ( !UpdateControlPoints( ref controlPoints, ref controlPointsTransform) )
        {
            return;
        }   
        
        
        Gizmos.color = Color.blue;
        for ( int i = 0; i < controlPointsTransform.Length; ++i )
        {
            Gizmos.DrawSphere(controlPointsTransform[i].position, _controlPointGizmoSize);
        }

        
        IEnumerable<Vector3> targetNodes = Interpolate.NewCatmullRom(controlPointsTransform, _betweenNodeCount, false);
        Vector3[] render_nodes = targetNodes.ToArray();
        
        Gizmos.color = Color.white;             
        
        for (int i = 0; i < render_nodes.Length - 1; ++i )
        {
            Vector3 nodePos = render_nodes[i];
            Vector3 nextNodePos = render_nodes[ i + 1];
            Gizmos.DrawLine(nodePos, nextNodePos);
            
            float angle = AngleForPoint(controlPoints, i);
            float nextAngle = AngleForPoint(controlPoints, i + 1);
            
            Vector3 forward = (nextNodePos - nodePos);
            Vector3 nextForward = forward;
            // The last segment has no following node, so it reuses its own direction.
            if ( i < render_nodes.Length - 2 )
            {
                nextForward = (render_nodes[ i + 2] - render_nodes[i + 1]);
               
            }
          
            Vector3 right = GetRightVector(forward, angle) * _trackLaneGizmoSize;
            Vector3 nextRight = GetRightVector(nextForward, nextAngle) * _trackLaneGizmoSize; 
             
            // Draws the two lane edges, each offset by the rolled right vector scaled by
            // _trackLaneGizmoSize, plus cross lines at the segment start.
            Gizmos.DrawLine(nodePos + right, nextNodePos + nextRight);
            
            Gizmos.DrawLine(nodePos, nodePos + right);
            
            Gizmos.DrawLine(nodePos - right, nextNodePos - nextRight);
            
            Gizmos.DrawLine(nodePos, nodePos - right);
            
            // Closes the lane at the final node, which no later segment would cap.
            if ( i == render_nodes.Length - 2 )
            {
                Gizmos.DrawLine(nextNodePos, nextNodePos + nextRight);  
                Gizmos.DrawLine(nextNodePos, nextNodePos - nextRight);  
            }
        }   
    }   
}
