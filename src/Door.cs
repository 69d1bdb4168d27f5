using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Sirenix.OdinInspector;

public class Door : MonoBehaviour
{
    public enum DoorStates
    {
        Passive,
        Active,
        Solved
    }

    public DoorStates doorState;

    [Header("Manual Connections")]
    public GameObject innerDoor;
    public GameObject outerDoor;
    public DoorPiece[] doorPieces;

    [Header("Door Settings")]
    public Color unlitColor = Color.grey;
    public Color litColor = Color.white;
    public Color gemColor = Color.black;

    int powerCount;
    List<DoorPiece> powerSources;
    CameraMaster camscript;

    Animator doorAnim;

    [FMODUnity.EventRef]
    public string doorOpenSound;
    [FMODUnity.EventRef]
    public string doorUnlockSound;
    [FMODUnity.EventRef]
    public string celebratorySound;

    [ReadOnly, SerializeField]
    float timeToSolve;
    [ReadOnly, SerializeField]
    int movesToSolve;

    public bool HasRotatedPieces
    {
        get
        {
            if (movesToSolve > 0)
                return true;
            return false;
        }
    }

    public void IncrementMoveCounter()
    {
        movesToSolve++;
    }

    // Start is called before the first frame update
    void Start()
    {
        doorAnim = GetComponent<Animator>();
        camscript = GameObject.FindGameObjectWithTag("MainCamera").transform.root.GetComponent<CameraMaster>();

        if (GameManager.Instance.CurrentCheckpoint == CheckpointManager.Instance.checkpoints.Length)
        {
            doorAnim.SetBool("Open", true);
            doorAnim.Play("Opened");
            doorState = DoorStates.Active;
        }
        else
        {
            doorState = DoorStates.Passive;
        }

        powerSources = new List<DoorPiece>();
        for (int i = 0; i < doorPieces.Length; i++)
        {
            if (doorPieces[i] != null)
            {
                if (doorPieces[i].powerSource)
                {
                    powerCount++;
                    powerSources.Add(doorPieces[i]);
                }
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        if(doorState == DoorStates.Active)
        {
            if (!GameManager.Instance.Pause)
                timeToSolve += Time.deltaTime;
            bool powerAchieved = true;

            for (int i = 0; i < powerCount; i++)
            {
                if (!powerSources[i].FullPower)
                {
                    powerAchieved = false;
                    break;
                }
            }

            if (powerAchieved)
            {
                StartCoroutine(UnlockDoor());
            }
        }

    }

    public int Shake
    {
        set
        {
            camscript.Shake = value;
        }
    }

    public void Impact()
    {
        camscript.Impact();
    }

    public IEnumerator OpenDoor()
    {
        
        // We need to do all these 'cheats' to get the animation to look correct.

        // First, save the level data
        GetComponent<CheckpointDoor>().CheckpointSolved_SaveStats();

        // We do some cheating here to make the checkpoint animation work properly....
        GameManager.Instance.CurrentCheckpoint++;

        CheckpointManager.Instance.CurrentCheckpoint.StopTimer = true;

        innerDoor.SetActive(true);

        AudioManager.Instance.EndingLayer = 1;
        AudioManager.Instance.PlaySoundEffect(doorOpenSound);

        doorState = DoorStates.Active;

        // Turn inputs off
        PlayerManager.Instance.SwitchInputMode(PlayerManager.InputModes.justBreakables);

        yield return new WaitForSeconds(0.2f);

        // Animate the player boosts.
        for (int i = 1; i < 4; i++)
        {
            yield return new WaitForSeconds(0.1f);

            PlayerManager.Instance.player[i].anim.SetInteger("DoorUnlock", i);
            PlayerManager.Instance.player[i].playerAppearance.ToggleSelectionHighlight(false);
        }

        float waitForAnim = 0.25f; // do not edit
        float waitForGlow = 5.5f; // do not edit

        camscript.NextPosition();
        yield return new WaitForSeconds(waitForAnim);

        doorAnim.SetBool("Open", true);

        yield return new WaitForSeconds(waitForGlow);

        CheckpointManager.Instance.CurrentCheckpoint.SwitchCheckpointState(Checkpoint.CheckpointStates.complete);

        yield return new WaitForSeconds(1f);
        PlayerManager.Instance.SwitchInputMode(PlayerManager.InputModes.door);
    }

    public IEnumerator UnlockDoor()
    {
        CameraMaster.Instance.ResetZoom();

        AudioManager.Instance.EndingLayer = 2;
        AudioManager.Instance.PlaySoundEffect(doorUnlockSound);
        AudioManager.Instance.MarkSongComplete();

        doorState = DoorStates.Solved;
        PlayerManager.Instance.SwitchInputMode(PlayerManager.InputModes.justBreakables);

        doorAnim.SetTrigger("Unlock");

        CheckpointDoor cp = GetComponent<CheckpointDoor>();

        LevelManager.Level level = LevelManager.Instance.CurrentLevel;
        // Save level stats
        if(level.bestTime[cp.CheckpointIndex] <= 0f || timeToSolve < level.bestTime[cp.CheckpointIndex])
        {
            level.bestTime[cp.CheckpointIndex] = timeToSolve;
        }
        if (level.bestMoveCount[cp.CheckpointIndex] <= 0 || movesToSolve < level.bestMoveCount[cp.CheckpointIndex])
        {
            level.bestMoveCount[cp.CheckpointIndex] = movesToSolve;
        }

        // Save all data
        LevelManager.Instance.SaveData();

        yield return new WaitForSeconds(0.7f);

        for (int i = 0; i < 3; i++)
        {
            PlayerManager.Instance.player[i + 1].anim.SetInteger("DoorSolved", cp.waypoints[i].globals.PlayerUsing);
        }
        AudioManager.Instance.PlaySoundEffect(celebratorySound);

        yield return new WaitForSeconds(1.3f);
        
        if (GameManager.Instance.GameMode == GameManager.GameModes.Exhibitor)
        {
            if (GameManager.Instance.loadedLevel < GameManager.Instance.MaxExpoLevel)
                CameraUI.Instance.demoPopUp.SetBool("ConfirmNext", true);
            else
                CameraUI.Instance.demoPopUp.SetBool("NextLevel", true);
        }
        else
            CameraUI.Instance.demoPopUp.SetBool("NextLevel", true);
        CameraUI.Instance.demoPopUp.SetTrigger("FadeOut");
        InputHelper.Instance.FadeAnimator.SetTrigger("FadeOutSlow");
    }
}
