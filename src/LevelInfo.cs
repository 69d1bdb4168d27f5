/*
 * Holds a list of level names, reachable through a static reference that Awake sets.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelInfo : MonoBehaviour
{
    public static LevelInfo levelInfo;
    
    public List<string> levelName;

    void Awake()
    {
        levelInfo = this;
    }
    
}
