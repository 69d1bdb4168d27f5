/*
 * Holds the scene's list of camera positions and reports how long the CameraMaster's current
 * position lasts before the next; each Awake overwrites Instance, so the last one awakened is
 * used.
 */
using Sirenix.OdinInspector;
using System.Collections.Generic;
using UnityEngine;

public class CameraPositionsManager : MonoBehaviour
{
    public static CameraPositionsManager Instance;

    public List<CameraPosition> cameraPositions;

    [HideInInspector]
    public GameObject camPositionPrefab;

    public float TimeToNext
    {
        get
        {
            return cameraPositions[CameraMaster.Instance.currentPosition].timeToNext;
        }
    }

    void Awake()
    {
        Instance = this;
    }
}
