/*
 * Each arrow in a chain colors its texts and lines for the player who may claim its target
 * waypoint, and sets the Animator "Target" flag when the one or two arrows before it are complete.
 * Each frame, Update sets that flag, then GetTargetColor recomputes completion and the chosen
 * player, and UpdateColors applies the result. A player who holds the previous arrow cannot hold
 * this one.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BoostChainArrow : MonoBehaviour
{
    /// <summary>
    /// Null marks the first arrow of the chain, which is targeted until it is complete.
    /// </summary>
    public BoostChainArrow previousArrow;
    public bool complete;
    [Range(0.0f, 1.0f)]
    public float alpha;
    public TextMeshPro[] texts;
    public LineRenderer[] lines;
    public Color startingColor = Color.white;
    /// <summary>
    /// Zero means no player; the next arrow reads this to exclude that player.
    /// </summary>
    public int CurrentPlayerColor;
    Animator anim;
    public WaypointGlobals targetWaypoint;
    public List<int> playerRequired;
    public List<int>  allowablePlayers;
    void Start()
    {
        anim = GetComponent<Animator>();
        // Start applies a fully transparent color and then hides the object.
        Color _newColor = startingColor;
        _newColor.a = 0;
        UpdateColors(_newColor);
        gameObject.SetActive(false);

    }

    void Update()
    {
        // This reads the value from the last GetTargetColor call, so the flag trails completion by
        // one frame.
        if(complete)
        {
            anim.SetBool("Target", false);
        }
        else
        {
            
            if(previousArrow != null)
            {
                if(previousArrow.previousArrow != null)
                {
                    if(previousArrow.complete && previousArrow.previousArrow.complete)
                    {
                         anim.SetBool("Target", true);
                    }
                    else
                    {
                        anim.SetBool("Target", false);
                    }
                }
                else if(previousArrow.complete)
                {
                    anim.SetBool("Target", true);
                }
                else
                {
                    anim.SetBool("Target", false);
                }
            }
            else
            {
                anim.SetBool("Target", true);
            }
            
        }

        UpdateColors(GetTargetColor());
    }

    Color GetTargetColor()
    {
        Color _newColor = startingColor;
        // Completion, the chosen player and the allowed list are rebuilt from scratch each call.
        complete = false;
        CurrentPlayerColor = 0;
        allowablePlayers = new List<int>();
        // For example, if playerRequired is {1,2} and the previous arrow holds player 1, only 2 is
        // allowed.
        foreach(int colorID in playerRequired)
        {
            if(previousArrow == null)
            {
                allowablePlayers.Add(colorID);
            }
            else if(colorID != previousArrow.CurrentPlayerColor)
            {
                allowablePlayers.Add(colorID);
            }
        }

        // Zero means no player is on the waypoint; the arrow is complete only when an allowed
        // player is on it.
        if(targetWaypoint.PlayerUsing != 0)
        {
            foreach(int colorID in allowablePlayers)
            {
                if(colorID == targetWaypoint.PlayerUsing)
                {
                    CurrentPlayerColor = colorID;
                    complete = true;
                    break;
                    
                }
            }
            // The fallback picks the active player if allowed, else the last allowed ID: allowable
            // {2,3} with active player 1 gives 3.
            if(CurrentPlayerColor == 0 )
            {
                foreach(int colorID in allowablePlayers)
                {
                    
                    if(colorID == PlayerManager.Instance.activePlayer)
                    {
                        CurrentPlayerColor = colorID;
                        break;
                    }
                    else
                    {
                       CurrentPlayerColor = colorID;
                    }
                }
            }
        }
        else
        {
           
            foreach(int colorID in allowablePlayers)
            {
                if(colorID == PlayerManager.Instance.activePlayer)
                {
                    CurrentPlayerColor = colorID;
                    break;
                }
                else
                {
                    CurrentPlayerColor = colorID;
                }
            }
        }

       

        if(CurrentPlayerColor != 0)
        {
            // The player ID is used directly as the index into playerColors.
            _newColor = ColorManager.Instance.playerColors[CurrentPlayerColor].CurrentProfile.accent;
            
        }
        // Alpha is applied even when no player is chosen and startingColor is kept.
        _newColor.a = alpha;
        return _newColor;
    }

    void UpdateColors(Color targetColor)
    {
        foreach (TextMeshPro text in texts)
        {
            text.color = targetColor;
        }

        foreach (LineRenderer lr in lines)
        {
            lr.startColor = targetColor;
            lr.endColor = targetColor;
        }

    }

    public void Dismiss()
    {
        anim.SetBool("Dismiss", true);
    }
    
    public void TurnOff()
    {
        gameObject.SetActive(false);
    }
}
