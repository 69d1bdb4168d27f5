/*
 * Marks one point a platform can move to, with a read-only HitsWall flag.
 */
using UnityEngine;
using FMODUnity;
using FMOD.Studio;

public class MoveableTarget : MonoBehaviour
{
    [SerializeField]
    private bool hitsWall = true;
    public bool HitsWall { 
        get {  return hitsWall; } 
    }
}
