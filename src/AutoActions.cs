/*
 * Plays a list of AutoAction steps in order, one at a time, each after its own delay counted from
 * the moment the previous step fired. Awake can copy this component's presentation flags onto the
 * GameManager and marks the first step active. Start scales the shared player speed. Update times
 * the current step, fires it and moves on, and does nothing once the index passes the end.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class AutoActions : MonoBehaviour
{    
    [Range(0.25f, 2)]
    [SerializeField]
    float changeWalkSpeed = 1;

    [SerializeField]
    bool overrideGameManagerSettings;

    [ShowIf("overrideGameManagerSettings", true)]
    [Indent(1)]
    [SerializeField]
    bool useWalkTargets = true;

    [ShowIf("overrideGameManagerSettings", true)]
    [Indent(1)]
    [SerializeField]
    bool useLevelFadeIn = true;

    [ShowIf("overrideGameManagerSettings", true)]
    [Indent(1)]
    [SerializeField]
    bool useCharacterHighlighting = true;

    [ShowIf("overrideGameManagerSettings", true)]
    [Indent(1)]
    [SerializeField]
    bool useCharacterFakeLighting = true;

    [ShowIf("overrideGameManagerSettings", true)]
    [Indent(1)]
    [SerializeField]
    bool buttonsAlwaysOn;

    [ShowIf("overrideGameManagerSettings", true)]
    [Indent(1)]
    [SerializeField]
    bool turnPlayersOffInstantly;

    /// <summary>
    /// Array order is play order, and each delay is relative to the step before it.
    /// </summary>
    public AutoAction[] Actions;

    /// <summary>
    /// Index of the next step to fire; it equals Actions.Length when the list is done.
    /// </summary>
    int currentAction;
    
    private void Awake()
    {
        // The override flags are ignored when no GameManager exists at Awake.
        if (GameManager.Instance != null && overrideGameManagerSettings)
        {
            GameManager GM = GameManager.Instance;
            GM.useWalkTargets = useWalkTargets;
            GM.useLevelFadeIn = useLevelFadeIn;
            GM.useCharacterHighlighting = useCharacterHighlighting;
            GM.useCharacterFakeLighting = useCharacterFakeLighting;

            GM.ButtonsAlwaysOn = buttonsAlwaysOn;
            GM.TurnPlayersOffInstantly = turnPlayersOffInstantly;
        }

        if (Actions.Length > 0)
        {
            Actions[0].active = true;
        }
    }

    void Start()
    {
        // This multiplies PlayerManager's shared speed, e.g. 0.5 turns a playerSpeed of 4 into 2,
        // and it compounds with any other change to that value.
        if (changeWalkSpeed != 1)
        {
            PlayerManager.Instance.playerSpeed *= changeWalkSpeed;
        }
    }

    void Update()
    {
        if (currentAction < Actions.Length)
        {
            // At most one step fires per frame, so a following step with zero delay fires on the
            // next frame, and time left over past zero is not carried into it.
            Actions[currentAction].waitBeforeAction -= Time.deltaTime;
            if (Actions[currentAction].waitBeforeAction <= 0)
            {
                Actions[currentAction].PerformAction();
                Actions[currentAction].active = false;
                currentAction += 1;
                if (currentAction < Actions.Length)
                {
                    Actions[currentAction].active = true;
                }
            }
        }
    }

}
