/*
 * Drives one tile of a door puzzle. It picks its channel set from the piece type, spins its child
 * model in 90-degree steps when RotatePiece is called, and, each frame while the owning Door is
 * Active, fills or drains every channel depending on whether FindPower can reach a source through
 * DoorConnector overlaps. Channels are shared between pieces through the connectors' connected
 * lists, so one piece's fullPower flags steer another piece's search. Source pieces also recompute
 * FullPower, which Door polls to decide when the puzzle is solved.
 */
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;

public class DoorPiece : MonoBehaviour
{

    /// <summary>
    /// Used by RotatePiece to find which player's animator plays the press animation.
    /// </summary>
    public Waypoint myWaypoint;
    /// <summary>
    /// Set by FindDoor; supplies the door state, the unlit colour and the move counter.
    /// </summary>
    Door myDoor;

    /// <summary>
    /// Chooses which of the five Piece sets supplies this tile's channels in Start.
    /// </summary>
    public enum Pieces
    {
        Empty,
        Straight,
        Corner,
        EndCap,
        T
    }
    public Pieces piece;
    [Sirenix.OdinInspector.PropertyOrder(6)]
    public bool canRotate;
    [PropertyOrder(7)]
    public bool powerSource;

    /// <summary>
    /// Index into ColorManager.playerColors for the stone and for every channel this source powers.
    /// </summary>
    [OnValueChanged("ChangeStoneColor")]
    [Range(1f, 3f)]
    [PropertyOrder(8), ShowIf("powerSource"), Indent]
    public int stoneColor = 1;
    /// <summary>
    /// One-based: fillChamber 2 makes channels[1] the source channel.
    /// </summary>
    [Range(1f, 3f)]
    [PropertyOrder(9), ShowIf("powerSource"), Indent]
    public int fillChamber = 1;

    /// <summary>
    /// One conduit within a piece; its connectors link it to channels of neighbouring pieces.
    /// </summary>
    [System.Serializable]
    public class Channel
    {
        public DoorPiece doorPiece;
        public ChangeVertexColors[] primaryFillObjects;
        public DoorConnector[] doorConnectors;
        public bool powered;
        public bool fullPower;
        public bool powerSource;
        /// <summary>
        /// Runs from 0 to 1 during a fill or drain, moving from startPower to targetPower over
        /// powerLerp.
        /// </summary>
        public float currentPower;
        public float startPower;
        public float targetPower;
        public Lerp powerLerp;
        /// <summary>
        /// Colour index of the source that last powered this channel, kept through a drain so the
        /// fade-out uses the same hue.
        /// </summary>
        public int targetStoneColor = 1;
    }

    [System.Serializable]
    public class Piece
    {
        public GameObject mainObject;
        public Channel[] channels;
    }

    /// <summary>
    /// True only when every channel of this source piece has fully filled; it is left false on
    /// non-source pieces.
    /// </summary>
    bool fullPower;
    public bool FullPower
    {
        get { return fullPower; }
    }

    [Sirenix.OdinInspector.PropertyOrder(10), FoldoutGroup("Advanced")]
    public Piece emptyPiece;
    [Sirenix.OdinInspector.PropertyOrder(11), FoldoutGroup("Advanced")]
    public Piece cornerPiece;
    [Sirenix.OdinInspector.PropertyOrder(12), FoldoutGroup("Advanced")]
    public Piece straightPiece;
    [Sirenix.OdinInspector.PropertyOrder(13), FoldoutGroup("Advanced")]
    public Piece endCapPiece;
    [Sirenix.OdinInspector.PropertyOrder(14), FoldoutGroup("Advanced")]
    public Piece tPiece;
    [Sirenix.OdinInspector.PropertyOrder(15), FoldoutGroup("Advanced")]
    public MeshRenderer[] mainPowerStoneObjects;
    [Sirenix.OdinInspector.PropertyOrder(16), FoldoutGroup("Advanced")]
    public ChangeVertexColors[] mainPowerStoneCols;
    [Sirenix.OdinInspector.PropertyOrder(17), FoldoutGroup("Advanced")]
    public MeshRenderer[] accentPowerStoneObjects;
    [Sirenix.OdinInspector.PropertyOrder(18), FoldoutGroup("Advanced")]
    public ChangeVertexColors[] accentPowerStoneCols;
    [Sirenix.OdinInspector.PropertyOrder(19), FoldoutGroup("Advanced")]
    public AnimationCurve rotateCurve;
    [Sirenix.OdinInspector.PropertyOrder(20), FoldoutGroup("Advanced")]
    public AnimationCurve translateCurve;
    /// <summary>
    /// Timer for the turn animation; FindPower also treats a running turn as disconnected.
    /// </summary>
    Lerp rotateLerp;
    [Sirenix.OdinInspector.PropertyOrder(21), FoldoutGroup("Advanced")]
    public Vector3 solvedRotation;
    [Sirenix.OdinInspector.PropertyOrder(21), FoldoutGroup("Advanced")]
    public Vector3 startRotation;
    [Sirenix.OdinInspector.PropertyOrder(22), FoldoutGroup("Advanced")]
    public Material vertexLitMaterial;

    Transform rotateObject;
    /// <summary>
    /// Angle applied last frame; a new turn starts from here so presses made mid-turn stay
    /// continuous.
    /// </summary>
    Vector3 currentLerpRotation;
    Vector3 lerpStartRotation;
    Vector3 lerpTargetRotation;

    /// <summary>
    /// The active set chosen from the Piece fields; it is shared by reference with those fields.
    /// </summary>
    Channel[] channels;

    ColorManager colorManager;
    // Start is called before the first frame update
    void Start()
    {
        colorManager = ColorManager.Instance;
        FindDoor();
        
        rotateObject = transform.GetChild(0);
        rotateObject.localRotation = Quaternion.Euler(startRotation);

        
        switch(piece)
        {
            case Pieces.Empty:
                channels = emptyPiece.channels;
                break;
            case Pieces.Straight:
                channels = straightPiece.channels;
                break;
            case Pieces.Corner:
                channels = cornerPiece.channels;
                break;
            case Pieces.EndCap:
                channels = endCapPiece.channels;
                break;
            case Pieces.T:
                channels = tPiece.channels;
                break;
        }

        foreach(Channel cn in channels)
        {
            // Each channel needs its owning piece, used by FindPower to check if that piece is
            // mid-rotation and by Update to read a sender's stone colour, even with no connectors.
            cn.doorPiece = this;
            foreach (DoorConnector dc in cn.doorConnectors)
            {
                // Back-links each connector to its channel so a neighbour's OnTriggerEnter can add
                // this channel to its connected list.
                dc.MyChannel = cn;
            }
            cn.powerLerp = new Lerp();
            // Fills and drains each take 0.1 seconds.
            cn.powerLerp.lerpTime = 0.1f;
        }

        // Indexes channels 0 to 2, so every Piece, Empty included, needs at least three channels.
        for (int i = 0; i < 3; i++)
        {
            if(i == fillChamber -1 && powerSource)
            {
                // The source channel starts full, so FindPower stops on it and neighbours may
                // route through it.
                channels[i].fullPower = true;
                channels[i].powerSource = true;
                UpdateFillColor(channels[i], colorManager.playerColors[stoneColor].CurrentProfile.primary);
            }
            else
            {
                channels[i].fullPower = false;
                UpdateFillColor(channels[i], myDoor.unlitColor);
            }
        }

        rotateLerp = new Lerp();
        rotateLerp.lerpTime = 0.4f;

        // Start and target both begin at the initial pose, so no turn runs until RotatePiece is
        // called.
        lerpStartRotation = rotateObject.localEulerAngles;
        lerpTargetRotation = lerpStartRotation;
        currentLerpRotation = lerpStartRotation;

        if (powerSource)
        {
            foreach (ChangeVertexColors c in mainPowerStoneCols)
            {
                c.Player = stoneColor;
                c.SetColor(ColorManager.Instance.playerColors[stoneColor].CurrentProfile.primary);
            }
            foreach (ChangeVertexColors c in accentPowerStoneCols)
            {
                c.Player = stoneColor;
                c.SetColor(ColorManager.Instance.playerColors[stoneColor].CurrentProfile.accent);
            }

        }

        UpdatePowerStoneColors();

    }

    /// <summary>
    /// Called every frame for active source pieces, so a change of colour profile shows on the
    /// stones without a restart.
    /// </summary>
    void UpdatePowerStoneColors()
    {
        foreach (ChangeVertexColors c in mainPowerStoneCols)
        {
            c.SetColor(ColorManager.Instance.playerColors[stoneColor].CurrentProfile.primary);
        }
        foreach (ChangeVertexColors c in accentPowerStoneCols)
        {
            c.SetColor(ColorManager.Instance.playerColors[stoneColor].CurrentProfile.accent);
        }
    }

    void UpdateFillColor(Channel targetChannel, Color targetColor)
    {
        foreach (ChangeVertexColors c in targetChannel.primaryFillObjects)
        {
            c.SetColor(targetColor);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Example: with lerpTime 0.4, after 0.2 seconds percent is 0.5, and the curve's value at
        // 0.5 sets how far the turn has gone.
        if (rotateLerp.useLerp)
        {
            rotateLerp.currentLerpTime += Time.deltaTime;
            if (rotateLerp.currentLerpTime > rotateLerp.lerpTime)
            {
                rotateLerp.currentLerpTime = rotateLerp.lerpTime;
                rotateLerp.useLerp = false;
            }
            rotateLerp.percent = rotateLerp.currentLerpTime / rotateLerp.lerpTime;
            currentLerpRotation = Vector3.Lerp(lerpStartRotation, lerpTargetRotation, rotateCurve.Evaluate(rotateLerp.percent));
            rotateObject.localEulerAngles = currentLerpRotation;
        }

        // Channels only change while the puzzle is being played; before and after that they keep
        // their colours.
        if (myDoor.doorState == Door.DoorStates.Active)
        {
            if (piece != Pieces.Empty)
            {
                for(int i = 0; i < channels.Length; i++)
                {
                    Channel sender = FindPower(i);
                    if (sender != null)
                    {
                        // Starting from currentPower lets an interrupted drain reverse smoothly;
                        // at 0.3 the fill runs from 0.3 to 1 over 0.1 seconds.
                        if (!channels[i].powered)
                        {
                            channels[i].powered = true;
                            channels[i].startPower = channels[i].currentPower;
                            channels[i].targetPower = 1;
                            channels[i].powerLerp.currentLerpTime = 0;
                            channels[i].powerLerp.useLerp = true;
                            channels[i].targetStoneColor = sender.doorPiece.stoneColor;
                        }
                    }
                    else
                    {
                        // fullPower clears at once, not at the end of the drain, so other pieces
                        // stop routing power through this channel on the same frame.
                        if (channels[i].powered)
                        {
                            channels[i].powered = false;
                            channels[i].fullPower = false;
                            channels[i].startPower = channels[i].currentPower;
                            channels[i].targetPower = 0;
                            channels[i].powerLerp.currentLerpTime = 0;
                            channels[i].powerLerp.useLerp = true;
                        }
                    }
                    if (channels[i].powerLerp.useLerp)
                    {
                        channels[i].powerLerp.currentLerpTime += Time.deltaTime;
                        if (channels[i].powerLerp.currentLerpTime > channels[i].powerLerp.lerpTime)
                        {
                            channels[i].powerLerp.currentLerpTime = channels[i].powerLerp.lerpTime;
                            // fullPower is set only once a rising fade completes, so power spreads
                            // outward one channel about every 0.1 seconds.
                            if (channels[i].targetPower == 1)
                            {
                                channels[i].fullPower = true;
                            }
                        }
                        channels[i].powerLerp.percent = channels[i].powerLerp.currentLerpTime / channels[i].powerLerp.lerpTime;
                        channels[i].currentPower = Mathf.Lerp(channels[i].startPower, channels[i].targetPower, channels[i].powerLerp.percent);
                    }
                    // The exact 1 and 0 ends use plain colours; in between, a currentPower of 0.5
                    // gives a colour halfway from unlit to the player's primary.
                    if (channels[i].currentPower == 1)
                    {
                        UpdateFillColor(channels[i], colorManager.playerColors[channels[i].targetStoneColor].CurrentProfile.primary);
                    }
                    else if (channels[i].currentPower == 0)
                    {
                        UpdateFillColor(channels[i], myDoor.unlitColor);
                    }
                    else
                    {
                        UpdateFillColor(channels[i], Color.Lerp(myDoor.unlitColor, colorManager.playerColors[channels[i].targetStoneColor].CurrentProfile.primary, channels[i].currentPower));
                    }
                }

                // Every channel must be full, not only the source channel, before this source
                // reports FullPower to the Door.
                if (powerSource)
                {
                    UpdatePowerStoneColors();
                    fullPower = true;
                    for (int i = 0; i < channels.Length; i++)
                    {
                        if (!channels[i].fullPower)
                        {
                            fullPower = false;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Walks up from this transform to the root and keeps the first Door found; if none is found,
    /// myDoor stays null.
    /// </summary>
    void FindDoor()
    {
        Transform t = transform;
        while (t != null)
        {
            if (t.transform.GetComponent<Door>() != null)
            {
                myDoor = t.transform.GetComponent<Door>();
                t = null;
            }
            else if (t.transform.parent != null)
                t = t.transform.parent;
            else
                t = null;
        }
    }

    /// <summary>
    /// Breadth-first search from one of this piece's channels through connector overlaps, returning
    /// the first source channel reached. Only neighbours that are fully powered, not yet visited
    /// and not on a turning piece are queued, so power passes only through settled, lit paths. The
    /// starting channel itself does not need to be full. Example: A touches a full B, which touches
    /// a source S; A queues B, then B queues S, and S is returned.
    /// </summary>
    public Channel FindPower(int channelIndex)
    {
        // While this piece turns, every one of its channels reports no source, so they drain
        // during the turn.
        if (rotateLerp.useLerp)
            return null;
        List<Channel> openList = new List<Channel>();
        List<Channel> closedList = new List<Channel>();

        openList.Add(channels[channelIndex]);

        while (openList.Count > 0)
        {
            Channel current = openList[0];
            openList.Remove(current);
            closedList.Add(current);
            if (current.powerSource)
                return current;

            foreach(DoorConnector dc in current.doorConnectors)
            {
                foreach(Channel c in dc.connected)
                {
                    if (c.fullPower && !closedList.Contains(c) && !c.doorPiece.rotateLerp.useLerp && !openList.Contains(c))
                    {
                        openList.Add(c);
                    }
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Each call queues another 90-degree turn about Y (forward subtracts, backward adds), chaining
    /// from the current angle.
    /// </summary>
    public void RotatePiece(bool forward)
    {
        if(canRotate)
        {
            myDoor.IncrementMoveCounter();
            Animator anim = PlayerManager.Instance.player[myWaypoint.globals.PlayerUsing].anim;
            // Random.Range with ints excludes the upper bound, so an idle player gets press
            // variant 1 or 2.
            if (anim.GetCurrentAnimatorStateInfo(0).IsName("DoorIdle"))
                anim.SetInteger("DoorPress", Random.Range(1, 3));
            else
                anim.SetInteger("DoorPress", 3);
            if (rotateLerp.useLerp)
            {
                // Example: pressed 0.1 seconds into a 0.4-second turn gives 0.3 + 0.4 = 0.7
                // seconds to cover both turns; the total is capped at 1.5, and no sound plays when
                // the cap applies.
                rotateLerp.lerpTime = rotateLerp.lerpTime - rotateLerp.currentLerpTime + 0.4f;
                if (rotateLerp.lerpTime > 1.5f)
                {
                    rotateLerp.lerpTime = 1.5f;
                }
                else
                {
                    AudioManager.Instance.PlaySoundEffect("event:/SFX/InGame/Stone Rotate");
                }
            }
            else
            {
                rotateLerp.lerpTime = 0.4f;
                AudioManager.Instance.PlaySoundEffect("event:/SFX/InGame/Stone Rotate");
            }
            lerpStartRotation = currentLerpRotation;
            
            if (forward)
            {
                lerpTargetRotation -= new Vector3(0f, 90f, 0);
            }
            else
            {
                lerpTargetRotation += new Vector3(0f, 90f, 0);
            }
            rotateLerp.currentLerpTime = 0;
            rotateLerp.useLerp = true;
        }
    }

    /// <summary>
    /// Draws a translucent 0.4-unit marker cube so the piece can be seen in the editor.
    /// </summary>
    private void OnDrawGizmos()
    {
        Vector3 size = new Vector3(0.4f, 0.4f, 0.4f);
        Gizmos.color = new Color(0, 0, 0, 0.1f);
        Gizmos.DrawCube(transform.position, size);

        Gizmos.color = new Color(0f, 0f, 0f, 0.3f);
        Gizmos.DrawWireCube(transform.position, size);
    }
}
