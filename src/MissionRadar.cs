/*
 * Builds the radar's icon list from three sources: mission objectives, free-flight objectives and
 * VisibleOnRadar components. Each call to GetRadarItems walks all three lists and turns each world
 * position into an offset from the radar center. It pins far positions to the rim, scales the
 * result and writes it into a RadarItem cached by number. Items are reused across calls, so
 * callers keep the same objects, and the clear methods empty the shared lists and the cache.
 */
using UnityEngine;
using System.Collections.Generic;

public class MissionRadar
{
    public enum ItemShape
    {
        Circle,
        Square,
        Cross,
        None
    }

    public enum ItemState
    {
        Active,
        Deactive,
        Completed,
        Passengers,
        Rescue,
        Drop,
        Coin,
    }

    public class RadarItem
    {
        public int Number;
        public Vector2 Position;
        public ItemState State;
        public ItemShape Shape;
        public bool OutOfView;
        public bool VisibleOutOfView;
        public float Angle;
    }
    
    private List<MissionObjective> _objectives;
    private List<VisibleOnRadar> _visbleOnRadar;
    private List<FreeFlightObjective> _freeFlightObjectives;
    /// <summary>
    /// Cache keyed by objective Number or VisibleOnRadar Id. All three sources share this key
    /// space, so when two keys clash, the later loop overwrites the earlier one's fields.
    /// </summary>
    private Dictionary<int, RadarItem> _items;

    public MissionRadar(List<MissionObjective> objectives, List<VisibleOnRadar> visbleOnRadar)
    {
        _objectives = objectives;
        _visbleOnRadar = visbleOnRadar;
        _items = new Dictionary<int, RadarItem>();
        _freeFlightObjectives = new List<FreeFlightObjective>();
    }

    public void AddFreeFlightObjective(FreeFlightObjective objective)
    {
        _freeFlightObjectives.Add(objective);
    }
    
    /// <summary>
    /// The objectives and VisibleOnRadar lists are the caller's own list objects, so Clear empties
    /// them for the caller too.
    /// </summary>
    public void ClearAll()
    {
        if(_objectives != null)
            _objectives.Clear();
        if(_visbleOnRadar != null)
            _visbleOnRadar.Clear();
        if(_freeFlightObjectives != null)
            _freeFlightObjectives.Clear();
        _items.Clear();
    }

    /// <summary>
    /// Keeps the VisibleOnRadar list but still drops every cached item. Those items are rebuilt on
    /// the next GetRadarItems call, and their VisibleOutOfView is read afresh.
    /// </summary>
    public void ClearObjectives()
    {
        if(_objectives != null)
            _objectives.Clear();
        if(_freeFlightObjectives != null)
            _freeFlightObjectives.Clear();
        _items.Clear();
    }

    /// <summary>
    /// Updates cached items in place and returns the dictionary's live value view. Items whose
    /// source has left a list stay in it until a clear.
    /// </summary>
    public ICollection<RadarItem> GetRadarItems(Vector2 radarCenter, float viewRatio, float scale)
    {
        if (_objectives != null)
        {
            foreach (var objective in _objectives)
            {
                RadarItem item = null;
                if (!_items.TryGetValue(objective.Number, out item))
                {
                    item = new RadarItem();
                    _items[objective.Number] = item;
                    item.Number = objective.Number;
                    // Set only when the item is created; later calls do not change it.
                    item.VisibleOutOfView = true;
                }
                float angle = 0;
                // Uses the map's horizontal plane: world x and z become radar x and y.
                var position = new Vector2(objective.MapPosition().x, objective.MapPosition().z);
                var outOfView = LimitPosition(radarCenter, ref position, viewRatio, out angle);
                // Scaling comes after clamping, so the rim sits at viewRatio * scale.
                ConvertScale(ref position, scale);
                item.OutOfView = outOfView;
                item.Position = position;
                item.State = ConvertState(objective);
                item.Angle = angle;
                item.Shape = ConvertShape(objective.Type);
            }
        }

        if (_freeFlightObjectives != null)
        {
            foreach (var objective in _freeFlightObjectives)
            {
                RadarItem item = null;
                if (!_items.TryGetValue(objective.Number, out item))
                {
                    item = new RadarItem();
                    _items[objective.Number] = item;
                    item.Number = objective.Number;
                    item.VisibleOutOfView = true;
                }
                float angle = 0;
                var position = new Vector2(objective.MapPosition().x, objective.MapPosition().z);
                var outOfView = LimitPosition(radarCenter, ref position, viewRatio, out angle);
                ConvertScale(ref position, scale);
                item.OutOfView = outOfView;
                item.Position = position;
                item.State = ItemState.Active;
                item.Angle = angle;
                item.Shape = ItemShape.Circle;
            }
        }
        
        if (_visbleOnRadar != null)
        {
            foreach (var visibleOnRadar in _visbleOnRadar)
            {
                RadarItem item = null;
                if (!_items.TryGetValue(visibleOnRadar.Id, out item))
                {
                    item = new RadarItem();
                    _items[visibleOnRadar.Id] = item;
                    item.Number = visibleOnRadar.Id;
                    item.VisibleOutOfView = visibleOnRadar.VisibleOutOfRadarView;
                }
                float angle = 0;
                var position = new Vector2(visibleOnRadar.MapPosition().x, visibleOnRadar.MapPosition().z);
                var outOfView = LimitPosition(radarCenter, ref position, viewRatio, out angle);
                ConvertScale(ref position, scale);
                item.OutOfView = outOfView;
                item.Position = position;
                item.State = visibleOnRadar.State;
                item.Angle = angle;
                // Inactive or disabled components stay in the result, but with shape None.
                item.Shape = visibleOnRadar.gameObject.activeInHierarchy && visibleOnRadar.enabled 
                    ? visibleOnRadar.Shape : ItemShape.None;
            }
        }

        return _items.Values;
    }

    /// <summary>
    /// Makes position relative to radarCenter. If it lies farther than viewRatio, moves it onto the
    /// circle of that radius and returns true with its bearing. Example: offset (30, 40) with
    /// viewRatio 25 gives distance 50, normal (0.6, 0.8), angle about 0.6435 rad and result (15,
    /// 20). Inside the circle, angle stays 0.
    /// </summary>
    private bool LimitPosition(Vector2 radarCenter, ref Vector2 position, float viewRatio, out float angle)
    {
        position -= radarCenter;
        float dist = position.magnitude;
        // calculate angle
        angle = 0;
        if(dist > viewRatio)
        {
            position.Normalize();
            // Takes the unsigned degrees from up, makes them negative when x < 0, then converts to
            // radians, so bearings run clockwise from up.
            angle = Vector2.Angle(position, Vector2.up) * Mathf.Sign(Vector2.Dot(position, Vector2.right)) * Mathf.Deg2Rad; 

            position.x = viewRatio * Mathf.Sin(angle);
            position.y = viewRatio * Mathf.Cos(angle);
            return true;
        }
        return false;
    }

    private void ConvertScale(ref Vector2 pos, float scale)
    {
        pos.x = pos.x * scale;
        pos.y = pos.y * scale;
    }

    /// <summary>
    /// Active wins over Completed when both are set.
    /// </summary>
    private ItemState ConvertState(MissionObjective mo)
    {
        if(mo.Active)
        {
            return ItemState.Active;
        }
        else if(mo.Completed)
        {
            return ItemState.Completed;
        }
        return ItemState.Deactive;
    }

    /// <summary>
    /// Airport, Moving and Hidden objectives get their own shapes; every other type falls back to a
    /// circle.
    /// </summary>
    private ItemShape ConvertShape(MissionObjective.ObjectiveType ot)
    {
        switch(ot)
        {
            case MissionObjective.ObjectiveType.Airport:
                return ItemShape.Square;
            case MissionObjective.ObjectiveType.Moving:
                return ItemShape.Cross;
            case MissionObjective.ObjectiveType.Hidden:
                return ItemShape.None;
            default:
                return ItemShape.Circle;
        }
    }
}
