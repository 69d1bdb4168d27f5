// Stand-in for Steamworks.NET's SteamManager helper script: Steam counts as initialized while an awoken instance lives.
using UnityEngine;

public class SteamManager : MonoBehaviour
{
    static SteamManager instance;

    /// <summary>True once an instance has woken, false again when that instance is destroyed.</summary>
    public static bool Initialized { get { return instance != null; } }

    void Awake()
    {
        if (instance == null)
            instance = this;
    }

    void OnDestroy()
    {
        if (ReferenceEquals(instance, this))
            instance = null;
    }
}
