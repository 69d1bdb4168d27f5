/*
 * Holds a bridge's start and end waypoints and an inspector-hidden stop target.
 */
using UnityEngine;

public class CollapseBridge : MonoBehaviour
{
    public Waypoint waypointStart;
    public Waypoint waypointEnd;
    [HideInInspector]
    public Waypoint stopTarget;    
}
