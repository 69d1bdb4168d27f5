/*
 * Tracks which achievements are unlocked and a count of weighted platform uses, and keeps them in
 * a JSON file under the persistent data path. One instance survives scene loads and loads the file
 * in Awake unless the game is in Exhibitor mode, then asks the Steam component to reconcile with
 * it. Each unlock sets the local flag at once, then after an optional delay reports to Steam,
 * saves and shows the popup. Saving always rewrites the whole file from the in-memory list.
 */
using Sirenix.OdinInspector;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// JSON shape of the save file: one flag per entry of AchievementManager.Achievements, in list
/// order, plus the platform counter.
/// </summary>
[Serializable]
public class SavedAchievementsData 
{
    public List<bool> Unlocked;

    public int WeightedPlatformsUsed;
}

/// <summary>
/// Achievement IDs named in code; each value indexes AchievementManager.Achievements.
/// </summary>
public enum AchievementTypes
{
    NearSighted = 2,
    UndoPressed = 3,
    Woooo = 4,
    APPRENTICE_ARTIST = 6,
    INJUST_ICE = 7
}

public class AchievementManager : MonoBehaviour
{
    public static AchievementManager Instance;

    [Serializable]
    public class Achievement
    {
        public Sprite Sprite;
        public bool Unlocked;
        public bool Hidden;
    }

    public Sprite LockedSprite;

    string filePath;

    [SerializeField] int weightedPlatformsUsed = 0;
    /// <summary>
    /// Reaching this count unlocks achievement 8; IncrementPlatformsUsed saves the counter on every
    /// call whether or not it unlocks.
    /// </summary>
    [SerializeField] const int weightedPlatformAchievementCount = 30;

    public List<Achievement> Achievements;

    public void IncrementPlatformsUsed()
    {
        weightedPlatformsUsed += 1;

        // Example: the 30th call takes the counter from 29 to 30 and starts the unlock, whose
        // coroutine saves after its 1.5 s delay; calls after that take the else branch and save
        // straight away.
        if (weightedPlatformsUsed >= weightedPlatformAchievementCount)
        {
            if (!AchievementUnlocked(8))
            {
                UnlockAchievement(8, true, 1.5f, true);
            }
            else
            {
                SaveAchievementData();
            }
        }
        else
        {
            SaveAchievementData();
        }
    }

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            transform.SetParent(null);
            DontDestroyOnLoad(gameObject);

            // Set before loading because both LoadAchievementData and SaveAchievementData use this
            // path.
            filePath = Application.persistentDataPath + "/Achievements.dat";

            if(GameManager.Instance.GameMode != GameManager.GameModes.Exhibitor)
            {
                // Loading runs before the Steam reconcile so that it sees the flags restored from
                // disk.
                LoadAchievementData();

                //Reconcile saved local achievement data in steam achievement data
                if (SteamAchievements.Instance != null && SteamAchievements.Instance.gameObject.activeSelf)
                    SteamAchievements.Instance.ReconcileWithSavedProfile();
            }
        }
        else
        {
            // A later copy removes itself so Instance stays the first manager.
            Destroy(gameObject);
        }
    }

    public void UnlockAchievement(int ID, bool SaveData = true, float Delay = 0f, bool ShowUnlock = true)
    {
        // Indexes the list directly, so an ID outside Achievements throws here, unlike
        // AchievementUnlocked.
        if(!Achievements[ID].Unlocked)
        {
            StartCoroutine(UnlockAchievementWithDelay(ID, SaveData, Delay, ShowUnlock));
        }
    }

    IEnumerator UnlockAchievementWithDelay(int ID, bool SaveData, float Delay, bool ShowUnlock)
    {
        // Runs synchronously inside StartCoroutine before the first yield, so the flag is already
        // true when UnlockAchievement returns and a repeat call during the delay starts nothing.
        Achievements[ID].Unlocked = true;

        yield return new WaitForSeconds(Delay);
        
        if(SteamAchievements.Instance)
        {
            // IDs under 10 get a leading zero: 8 becomes "achievement_08", 11 stays
            // "achievement_11".
            SteamAchievements.Instance.UnlockSteamAchievement("achievement_" + (ID < 10 ? "0" : "") + ID);
        }

        if(SaveData)
            SaveAchievementData();

        if(ShowUnlock)
        {
            AudioManager.Instance.PlaySoundEffect("event:/SFX/UI/Achievement");
            InputHelper.Instance.ShowAchievementUnlock(ID);
        }
    }

    public bool AchievementUnlocked(int ID)
    {
        // Out-of-range IDs log and report locked instead of throwing.
        if(ID < Achievements.Count && ID >= 0)
        {
            return Achievements[ID].Unlocked;
        }

        Debug.Log("Achievement not found");
        return false;
    }

    public void DEBUGLockAchievement(int ID)
    {
        Achievements[ID].Unlocked = false;
        if(SteamAchievements.Instance)
        {
            SteamAchievements.Instance.DEBUG_LockSteamAchievement("achievement_" + (ID < 10 ? "0" : "") + ID);
        }
        SaveAchievementData();
    }

    private void LoadAchievementData()
    {
        if(File.Exists(filePath))
        {
            SavedAchievementsData save = null;

            try
            {
                // Unreadable JSON raises ArgumentException, which is logged and leaves save null
                // so nothing is restored.
                save = JsonUtility.FromJson<SavedAchievementsData>(File.ReadAllText(filePath));
            }
            catch(ArgumentException)
            {
                Debug.Log("Saved achievement data could not be read");
            }

            if(save == null || save.Unlocked == null)
                return;

            for(int i = 0; i < save.Unlocked.Count; i++)
            {
                if(save.Unlocked[i])
                {
                    // Saved flags past the current list length are dropped.
                    if(i < Achievements.Count)
                    {
                        // Restores through the unlock path with no save, no delay and no popup, so
                        // Steam is still told about each restored achievement.
                        UnlockAchievement(i, false, 0, false);
                    }
                }
            }

            weightedPlatformsUsed = save.WeightedPlatformsUsed;
        }
        else
        {
            Debug.Log("No saved achievement data exists yet");
        }
    }

    public void SaveAchievementData()
    {
        SavedAchievementsData saveData = new SavedAchievementsData();

        saveData.Unlocked = new List<bool>();

        for(int i = 0; i < Achievements.Count; i++)
        {
            saveData.Unlocked.Add(Achievements[i].Unlocked);
        }
        saveData.WeightedPlatformsUsed = weightedPlatformsUsed;

        File.WriteAllText(filePath, JsonUtility.ToJson(saveData));
    }
}
