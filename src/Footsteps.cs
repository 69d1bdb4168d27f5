/*
 * Plays a footstep event at this object's position, with the Wood and Stone parameters set one-hot
 * from the surface of the player's current waypoint: Stone gives Stone 1, any other surface gives
 * Wood 1. Start reseeds UnityEngine.Random, the generator shared by the rest of the game.
 */
using FMODUnity;
using System;
using UnityEngine;

public class Footsteps : MonoBehaviour
{
    public Player myPlayer;

    [EventRef]
    public string m_EventPath;
    public float m_Wood = 0f;
    public float m_Stone = 0f;

    void Start()
    {
        // The seed is the current second, so only 60 distinct seeds are possible.
        UnityEngine.Random.InitState(DateTime.Now.Second);
    }

    public void PlayFootstepSound()
    {
        m_Stone = 0f;
        m_Wood = 0f;

        if (myPlayer.currentWaypoint.globals.SurfaceType == WaypointGlobals.SurfaceTypes.Stone)
        {
            m_Stone = 1f;
            m_Wood = 0f;
        }
        else
        {
            m_Stone = 0f;
            m_Wood = 1f;
        }

        // Only a null path is skipped here.
        if (m_EventPath != null) 
        {
            var sound = FMODUnity.RuntimeManager.CreateInstance(m_EventPath);
            sound.set3DAttributes(RuntimeUtils.To3DAttributes(transform.position));

            sound.setParameterByName("Wood", m_Wood);
            sound.setParameterByName("Stone", m_Stone);
            sound.start();
            sound.release();
        }
    }
}
