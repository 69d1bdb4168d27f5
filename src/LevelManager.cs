/*
 * Keeps the game's world and level progress, stores it in a binary save file in the persistent
 * data folder, and works out which world and level are unlocked. A single LevelManager survives
 * scene loads. Its Awake sets up the formatter with a type-checking binder, loads the file unless
 * the game is in Exhibitor mode, and then rebuilds the collectable counters. LoadData copies saved
 * values onto the inspector-authored World and Level objects by list position. SaveData flattens
 * those objects back into SavedData, SavedWorldData and SavedLevelData before writing them. The
 * achievement checks read the same level data, so they depend on loading having already run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using FMODUnity;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.SceneManagement;

/* LevelManager includes any data on the game itself that we need access to anywhere*/

/*
 * SaveData is a class that is only used for saving and loading data. It has no methods.
 * All values that are serialized need to be declared here to be picked up by Binary Formatter
 * It only has the data types that need to be serialized to be stored in the savefile.
 */

#region Savedata

[Serializable]
public class SavedData
{
    public int LastLevelOpened;
    public int LastWorldOpened;
    /// <summary>
    /// Worlds and levels are stored in the same order as LevelManager.WorldList, because loading
    /// matches them by index alone.
    /// </summary>
    public List<SavedWorldData> WorldList;
}

/*
 * SavedLevelData is kept separate from the Level class used in the game, so only the values that
 * need to be stored end up in the save file, and new data can be added to it later.
 */

[Serializable]
public class SavedLevelData
{
    public bool complete;
    /// <summary>
    /// Stored as a raw number and restored through Level.CheckpointReached, whose setter never
    /// lowers the value.
    /// </summary>
    public int checkpointReached;
    public bool[] collectablesFound;
    public float[] bestTime;

    public int[] bestMoveCount;

    public int[] undoCount;
}

[Serializable]
public class SavedWorldData
{
    public List<SavedLevelData> LevelList;
}

/*
 * Only lets the save data types through when reading the save file.
 */
public sealed class SaveDataBinder : SerializationBinder
{
    /// <summary>
    /// Only these types, plus primitives and arrays of either, may be created while reading; arrays
    /// such as bool[] and float[] pass because their element type is what gets checked.
    /// </summary>
    static readonly HashSet<Type> allowedTypes = new HashSet<Type>
    {
        typeof(SavedData),
        typeof(SavedWorldData),
        typeof(SavedLevelData),
        typeof(List<SavedWorldData>),
        typeof(List<SavedLevelData>)
    };

    public override Type BindToType(string assemblyName, string typeName)
    {
        // Builds the type from the stream's assembly and type names; a name that cannot be
        // resolved gives null and ends in the exception, which LoadData catches.
        Type type = Type.GetType(typeName + ", " + assemblyName);
        Type checkedType = type != null && type.IsArray ? type.GetElementType() : type;
        if (checkedType != null && (checkedType.IsPrimitive || allowedTypes.Contains(checkedType)))
            return type;
        throw new SerializationException("Unexpected type in save file: " + typeName);
    }
}

#endregion

public class LevelManager : MonoBehaviour
{
    public static LevelManager Instance;
    [SerializeField]
    private int collectablesFound = 0;
    [SerializeField, ReadOnly]
    private int collectablesInGame = 0;
    public int CollectablesFound => collectablesFound;
    BinaryFormatter bf;
    string filePath;

    /// <summary>
    /// APPRENTICE_ARTIST unlocks only on the exact increment that makes found equal the total, for
    /// example going from 29 to 30 of 30; the unlocked check stops it firing again.
    /// </summary>
    public void IncrementCollectableCount()
    {
        collectablesFound++;
        if (collectablesFound == collectablesInGame && !AchievementManager.Instance.AchievementUnlocked((int)AchievementTypes.APPRENTICE_ARTIST)) {
            AchievementManager.Instance.UnlockAchievement((int)AchievementTypes.APPRENTICE_ARTIST, true, 1f, true);
        }
    }

    /* The level that is currently loaded, taken from the world and level the GameManager has loaded.
     */
    public Level CurrentLevel => WorldList[GameManager.Instance.loadedWorld - 1].LevelList[GameManager.Instance.loadedLevel - 1];

    /// <summary>
    /// Like CurrentLevel, this uses 1-based indexes, here the last opened world and level, so both
    /// must be at least 1.
    /// </summary>
    public Level LastLevel => Instance.WorldList[Instance.LastWorldOpened - 1].LevelList[Instance.LastLevelOpened - 1];
    //Get the current unlocked world
    public int UnlockedWorldInt
    {
        get
        {
            // Returns the 1-based number of the first incomplete world: if worlds 1 and 2 are
            // complete and 3 is not, it returns 3. When every world is complete it falls back to
            // 1.
            for (int world = 0; world < WorldList.Count; world++)
            {
                if (!WorldList[world].Complete)
                {
                    return world + 1;
                }
            }

            return 1;
        }
    }

    public int UnlockedLevelInt
    {
        get
        {
            for (int w = 0; w < WorldList.Count; w++)
            {
                //We can safely assume there will be an unlocked level in this world, because if all levels were completed, Worlds would say we were done
                if (!WorldList[w].Complete)
                {
                    // Scans the whole LevelList, not just MaxLevel, and returns the position
                    // within that world, so together with UnlockedWorldInt it names the level.
                    for (int l = 0; l < WorldList[w].LevelList.Count; l++)
                    {
                        if (!WorldList[w].LevelList[l].complete)
                        {
                            return l + 1;
                        }
                    }
                }
            }

            return 1;
        }
    }

    public Level UnlockedLevel
    {
        get
        {
            // Unlike the two properties above, this ignores World.Complete and MaxLevel. The first
            // level with complete false in any world wins, even one past its world's MaxLevel; if
            // there is none, the very first level is returned.
            for (int w = 0; w < WorldList.Count; w++)
            {
                for (int l = 0; l < WorldList[w].LevelList.Count; l++)
                {
                    if (!WorldList[w].LevelList[l].complete)
                    {
                        return WorldList[w].LevelList[l];
                    }
                }
            }

            return WorldList[0].LevelList[0];
        }
    }

    public void CheckForPathfinderAchievement()
    {
        int levelsCompletedWithoutUndo = 0;
        for (int w = 0; w < WorldList.Count; w++)
        {
            for (int l = 0; l < WorldList[w].LevelList.Count; l++)
            {
                if (WorldList[w].LevelList[l].complete)
                {
                    bool noUndoUsed = true;
                    // An empty undoCount array counts as no undo used.
                    for (int i = 0; i < WorldList[w].LevelList[l].undoCount.Length; i++)
                    {
                        if (WorldList[w].LevelList[l].undoCount[i] != 0)
                        {
                            noUndoUsed = false;
                            break;
                        }
                    }
                    if (noUndoUsed)
                    {
                        levelsCompletedWithoutUndo++;
                    }
                }
            }
        }
        // Twelve or more completed levels whose undo counters are all zero unlock INJUST_ICE once;
        // the achievement manager may be absent here, so it is checked for null.
        if (AchievementManager.Instance != null &&
            levelsCompletedWithoutUndo >= 12 &&
            !AchievementManager.Instance.AchievementUnlocked((int)AchievementTypes.INJUST_ICE))
        {
            AchievementManager.Instance.UnlockAchievement((int)AchievementTypes.INJUST_ICE, true, 0.5f, true);
        }
    }

    public bool GameComplete
    {
        get
        {
            // An empty WorldList counts as complete.
            foreach (var world in WorldList)
            {
                if (!world.Complete)
                    return false;
            }

            return true;
        }
    }

    /*
     * Delete save files for testing, by resetting or deleting the .dat file.
     */

    [ButtonAttribute(ButtonSizes.Medium), PropertyOrder(0)]
    public void DeleteSaveFiles()
    {
        // Removes only the file; the levels held in memory keep their progress until a reset or
        // restart.
        filePath = Application.persistentDataPath + "/SavedProgress.dat";
        Debug.Log("Deleting: " + filePath);
        if (File.Exists(filePath))
            File.Delete(filePath);
        Debug.Log("All Savefiles cleared");
    }

    [ButtonAttribute(ButtonSizes.Medium), PropertyOrder(1)]
    public void ResetProgress()
    {
        // In play mode the singleton's data is cleared and saved, and scene 1 is reloaded so the
        // new state shows. In the editor only this component's serialized lists are cleared and
        // nothing is written.
        if (Application.isPlaying)
        {
            for (int i = 0; i < Instance.WorldList.Count; i++)
            {
                for (int j = 0; j < Instance.WorldList[i].LevelList.Count; j++)
                {
                    // Best times, move counts and undo counts are left as they are.
                    Instance.WorldList[i].LevelList[j].complete = false;
                    for (int k = 0; k < WorldList[i].LevelList[j].collectablesFound.Length; k++)
                    {
                        Instance.WorldList[i].LevelList[j].collectablesFound[k] = false;
                    }

                    // -1 is the setter's reset signal and stores 0; passing 0 would not work,
                    // because the setter never lowers the value.
                    Instance.WorldList[i].LevelList[j].CheckpointReached = -1;
                }
            }

            Instance.lastLevelOpened = 1;
            Instance.lastWorldOpened = 1;
            Instance.SaveData();
            SceneManager.LoadScene(1);
        }
        else
        {
            for (int i = 0; i < WorldList.Count; i++)
            {
                for (int j = 0; j < WorldList[i].LevelList.Count; j++)
                {
                    WorldList[i].LevelList[j].complete = false;
                    for (int k = 0; k < WorldList[i].LevelList[j].collectablesFound.Length; k++)
                    {
                        WorldList[i].LevelList[j].collectablesFound[k] = false;
                    }

                    WorldList[i].LevelList[j].CheckpointReached =  -1;
                }
            }
        }
    }

    #region Classes

    [Serializable]
    public class Level
    {
        public Sprite LevelSprite;
        public bool complete;

        [SerializeField]
        private int checkpointReached = 0;

        /// <summary>
        /// The inspector limits this to the range 1 to 5.
        /// </summary>
        [RangeAttribute(1, 5)]
        public int totalCheckpoints = 4;
        public int CheckpointReached
        {
            get
            {
                return checkpointReached;
            }
            // Any value other than -1 can only raise the stored checkpoint: at 2, setting 1 keeps
            // 2 and setting 3 stores 3. Negative values other than -1 are ignored.
            set
            {
                //Reset the value to First Checkpoint if level is entered again
                if (value == -1)
                {
                    checkpointReached = 0;
                    return;
                }
                //Only save the highest number
                if (value > checkpointReached)
                {
                    checkpointReached = value;
                }
            }

        }
        /// <summary>
        /// One flag per collectable; the lengths of these arrays, summed over every level, give the
        /// game-wide collectable total.
        /// </summary>
        public bool[] collectablesFound;
        public bool requiresCoins;
        public bool alwaysUnlocked;
        [ShowIf("requiresCoins", true), Indent(1)]
        public int coinsRequired;
        /// <summary>
        /// Sized in the inspector; loading fills only as many slots as both the saved and the
        /// current arrays have.
        /// </summary>
        public float[] bestTime;
        public int[] bestMoveCount;
        public int[] undoCount;

        [FMODUnity.EventRef]
        public string music = "event:/Music/World1_4";

    }

    [Serializable]
    public class World
    {
        [Required]
        public GameObject levelButton;
        [SerializeField]
        bool includeAllLevels = true;
        [SerializeField]
        int maxLevel = 1;

        public int MaxLevel {
            get
            {
                // With includeAllLevels off, maxLevel limits which levels decide completion: with
                // 5 levels and maxLevel 3, only the first three must be complete.
                int max = LevelList.Count;
                if (!includeAllLevels)
                {
                    max = maxLevel;
                }
                return max;
            }
        }

        public List<Level> LevelList;

        public string worldName;

        public bool Complete
        {
            get
            {
                // Only the first MaxLevel levels count; with MaxLevel 0 the world is complete
                // straight away.
                for (int i = 0; i < MaxLevel; i++)
                {
                    if (!LevelList[i].complete)
                        return false;
                }
                return true;
            }
        }
    }

    #endregion

    [SerializeField]
    private int lastLevelOpened;
    [SerializeField]
    private int lastWorldOpened;

    public int LastLevelOpened { get => lastLevelOpened; set => lastLevelOpened = value; }
    public int LastWorldOpened { get => lastWorldOpened; set => lastWorldOpened = value; }
    [PropertyOrder(2)]
    public List<World> WorldList;

    void Awake()
    {
        // The first instance becomes the singleton; later copies that come with reloaded scenes
        // destroy themselves, so progress lives in one object.
        if (Instance == null)
        {
            Instance = this;

            // Unparented because DontDestroyOnLoad only applies to root objects.
            transform.SetParent(null);
            DontDestroyOnLoad(gameObject);

            //Save and load
            bf = new BinaryFormatter();
            // The binder is set before any Deserialize call, so reading the save file can only
            // create the save data types.
            bf.Binder = new SaveDataBinder();
            filePath = Application.persistentDataPath + "/SavedProgress.dat";

            // Exhibitor mode skips loading, so the inspector values are the starting state;
            // GameManager.Instance must already exist at this point.
            if (GameManager.Instance.GameMode != GameManager.GameModes.Exhibitor)
            {
                LoadData();

            }


            // The counts are rebuilt after loading so the APPRENTICE_ARTIST check compares against
            // restored progress.
            CountCollectables();
        }
        else
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Counts the found collectables from the levels' flags. The total is the sum of all
    /// collectablesFound array lengths.
    /// </summary>
    void CountCollectables()
    {
        collectablesInGame = 0;
        collectablesFound = 0;

        // Reads through Instance, which is this object once Awake has assigned it.
        foreach (World world in Instance.WorldList)
        {
            foreach (Level level in world.LevelList)
            {
                collectablesInGame += level.collectablesFound.Length;
                foreach (bool found in level.collectablesFound)
                {

                    if (found)
                    {
                        collectablesFound++;
                    }
                }
            }
        }
    }

    void LoadData()
    {
        if (File.Exists(filePath))
        {
            FileStream file = File.Open(filePath, FileMode.Open);

            SavedData data;
            try
            {
                data = (SavedData)bf.Deserialize(file);
            }
            catch (SerializationException)
            {
                // An unreadable save is closed and the levels keep their inspector values; the next
                // SaveData writes over it.
                Debug.Log("Saved level data could not be read");
                file.Close();
                return;
            }
            // Saved entries are matched by position. Extra saved worlds or levels and null entries
            // are skipped, and current levels with no saved entry keep their values.
            for (int w = 0; w < data.WorldList.Count; w++)
            {
                for (int l = 0; l < data.WorldList[w].LevelList.Count; l++)
                {
                    if (w < WorldList.Count && l < WorldList[w].LevelList.Count
                        && data.WorldList[w].LevelList[l] != null && WorldList[w].LevelList[l] != null)
                    {
                        WorldList[w].LevelList[l].complete = data.WorldList[w].LevelList[l].complete;
                        // Goes through the setter, so a saved checkpoint lower than the current
                        // one does not lower it, and a saved -1 resets it to 0.
                        WorldList[w].LevelList[l].CheckpointReached = data.WorldList[w].LevelList[l].checkpointReached;
                        
                        // Copies only the indexes both arrays have: with 3 current flags and 2
                        // saved ones, two are copied and the third keeps its value.
                        for (int c = 0; c < WorldList[w].LevelList[l].collectablesFound.Length; c++)
                        {
                            if (c < data.WorldList[w].LevelList[l].collectablesFound.Length)
                            {
                                WorldList[w].LevelList[l].collectablesFound[c] = data.WorldList[w].LevelList[l].collectablesFound[c];
                            }
                        }

                        // A save without bestMoveCount also leaves best times and undo counts
                        // untouched, since all three copies sit behind this check.
                        if (data.WorldList[w].LevelList[l].bestMoveCount != null)
                        {
                            for (int m = 0; m < WorldList[w].LevelList[l].bestMoveCount.Length; m++)
                            {
                                if (m < data.WorldList[w].LevelList[l].bestMoveCount.Length)
                                {
                                    WorldList[w].LevelList[l].bestMoveCount[m] = data.WorldList[w].LevelList[l].bestMoveCount[m];
                                }
                            }

                            for (int b = 0; b < WorldList[w].LevelList[l].bestTime.Length; b++)
                            {
                                if (b < data.WorldList[w].LevelList[l].bestTime.Length)
                                {
                                    WorldList[w].LevelList[l].bestTime[b] = data.WorldList[w].LevelList[l].bestTime[b];
                                }
                            }

                            for (int u = 0; u < WorldList[w].LevelList[l].undoCount.Length; u++)
                            {
                                if (u < data.WorldList[w].LevelList[l].undoCount.Length)
                                {
                                    WorldList[w].LevelList[l].undoCount[u] = data.WorldList[w].LevelList[l].undoCount[u];
                                }
                            }
                        }
                    }
                }
            }

            // Restored even when the saved world list is shorter, so these may point at entries
            // that had no saved data.
            lastLevelOpened = data.LastLevelOpened;
            lastWorldOpened = data.LastWorldOpened;

            file.Close();
        }
        else
        {
            //File doesn't exist.

            Debug.Log("No saved level data exists yet");
        }
    }
    public void SaveData()
    {
        // Every change of the found flags is saved, so the counter is rebuilt from them here (a
        // reset clears them all).
        CountCollectables();

        //Creates file or overwrites existing file
        FileStream file = File.Create(filePath);

        //Grabs a save format for data, and turns into file stream

        SavedData data = new SavedData
        {
            WorldList = new List<SavedWorldData>()
        };

        // Every level is written, whatever its world's MaxLevel, so positions line up with what
        // LoadData expects.
        for (int w = 0; w < Instance.WorldList.Count; w++)
        {
            SavedWorldData worldData = new SavedWorldData
            {
                LevelList = new List<SavedLevelData>()
            };

            for (int i = 0; i < Instance.WorldList[w].LevelList.Count; i++)
            {
                // The arrays are passed as references to the live level arrays; the formatter
                // writes whatever they hold when Serialize runs.
                SavedLevelData savedLevelData = new SavedLevelData
                {
                    complete = Instance.WorldList[w].LevelList[i].complete,
                    checkpointReached = Instance.WorldList[w].LevelList[i].CheckpointReached,
                    collectablesFound = Instance.WorldList[w].LevelList[i].collectablesFound,
                    bestTime = Instance.WorldList[w].LevelList[i].bestTime,
                    bestMoveCount = Instance.WorldList[w].LevelList[i].bestMoveCount,
                    undoCount = Instance.WorldList[w].LevelList[i].undoCount
                };

                worldData.LevelList.Add(savedLevelData);
            }
            data.WorldList.Add(worldData);
        }

        data.LastLevelOpened = Instance.lastLevelOpened;
        data.LastWorldOpened = Instance.lastWorldOpened;

        // Writes the whole SavedData graph through the binary formatter; the stream is closed only
        // after this returns.
        bf.Serialize(file, data);
        file.Close();
    }
}
