/*
 * Links local achievements to Steam: one scene-persistent instance unlocks, clears and queries
 * Steam achievements by ID, and copies Steam-side unlocks into AchievementManager. Each query goes
 * through TestSteamAchievement, which fills the shared unlockTest field that the caller then
 * reads.
 */
using Steamworks;
using UnityEngine;

public class SteamAchievements : MonoBehaviour {
    public static SteamAchievements Instance;

    bool unlockTest;

    const int maxAchievements = 15;

    /// <summary>
    /// Keeps one instance only if SteamManager reports initialized; duplicates, or objects created
    /// before Steam is ready, destroy themselves.
    /// </summary>
    void Awake() {
        if (Instance == null) {
            if (!SteamManager.Initialized) {
                Destroy(this.gameObject);
            } else {
                Instance = this;
                DontDestroyOnLoad(this.gameObject);
            }
        } else {
            Destroy(this.gameObject);
        }
    }

    public void UnlockSteamAchievement(string ID) {
        TestSteamAchievement(ID);
        if (!unlockTest) { // If not already unlocked...
            SteamUserStats.SetAchievement(ID);
            SteamUserStats.StoreStats();
        }
    }

    public void DEBUG_LockSteamAchievement(string ID) {
        TestSteamAchievement(ID);
        if (unlockTest) { // If already unlocked...
            SteamUserStats.ClearAchievement(ID);
        }
    }

    public bool GetSteamAchievementStatus(string ID) {
        TestSteamAchievement(ID);
        return unlockTest;
    }

    public void ReconcileWithSavedProfile() {
        for (int i = 0; i < maxAchievements; i++) { // Going through current list of achievements
            // Single digits get a zero pad: i = 3 gives "achievement_03", i = 12 gives
            // "achievement_12".
            string ID = "achievement_" + (i < 10 ? "0" : "") + i;
            // Only copies Steam unlocks to the local list; index i must match the same
            // AchievementManager entry.
            if (GetSteamAchievementStatus(ID) && !AchievementManager.Instance.Achievements[i].Unlocked) {
                AchievementManager.Instance.UnlockAchievement(i, true);
            }
        }
    }

    void TestSteamAchievement(string ID) {
        SteamUserStats.GetAchievement(ID, out unlockTest);
    }
}
