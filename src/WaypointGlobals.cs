/*
 * Holds per-tile settings for a waypoint: movement rules, owner and surface type, A* pathfinding
 * costs, the occupying player and an optional achievement trigger. Awake resets the path owner and
 * gathers the Waypoint components on the same GameObject. Writing a positive player number to
 * PlayerUsing can unlock the configured achievement.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class WaypointGlobals : MonoBehaviour {

	[Tooltip("If false, you can't use a booster to get onto the tile")]
   public bool canBoostIn = true;
   [Tooltip("If false, you can't hop on a booster to get onto the tile")]
   public bool canBoostOut = true;
   [Tooltip("Used by players to restrict other players movment when performing specific actions")]
   public bool walkable = true;
   [Header("Waypoint Options")]
   [Tooltip("Who does this tile belong to")]
   [Range(0,3)]
   public int playerSpecificTile;
   [Tooltip("Specify which animation clip to play when a custom event happens")]
   [Range(0,3)]
   public int animClip;
   [Tooltip("Override what transform the ground target is created on")]
   public Transform groundTarget;

   public GroundButton myButton;
   public Moveable myMoveable;

   public enum SurfaceTypes {
      Stone,
      Wood,
      Snow,
      Laser
   }

   public SurfaceTypes SurfaceType;

   // Pathfinds settings
   [HideInInspector]
   public int gCost;
   [HideInInspector]
   public int hCost;
   [HideInInspector]
   public Waypoint parent;
   /// <summary>
   /// Derived on each read rather than stored, so it follows any later change to gCost or hCost;
   /// for example, gCost 4 and hCost 6 give 10.
   /// </summary>
   [HideInInspector]
   public int fCost{
      get{return gCost + hCost;}
   }

   [Header("Automatically Set")]
   // automatically set when moving on to a tile using the pathfinding system
   public Player.PlayerStates moveMethod;

   [Header("Pathfinding Attributes")]
   public int playerPathUsing;

   [SerializeField]
   [ReadOnly]
   private int playerUsing;

   public int PlayerUsing {
      get{return playerUsing;}
      set{
         playerUsing = value;
         // Unlocks only when a player number above 0 is written, the tile is flagged, and the
         // achievement is not already unlocked; writing 0 just clears occupancy.
         if (playerUsing > 0 && triggersAchievement && !AchievementManager.Instance.AchievementUnlocked((int)achievement)){
            // A required player of 0 matches anyone; a value of 2 unlocks only when PlayerUsing is
            // set to 2.
            if (playerRequiredForAchievement == 0 || playerUsing == playerRequiredForAchievement){
               AchievementManager.Instance.UnlockAchievement((int)achievement, true, collectionDelay, true);
            }
         }
      }
   }

   [HideInInspector]
   public Waypoint[] waypointOptions;


   [Header("Achievement Attributes")]
   [SerializeField]
   private bool triggersAchievement;
   [ShowIf("triggersAchievement",true)][Indent][SerializeField]
   private AchievementTypes achievement; // which achievement is triggered when the player stops on this tile
   [ShowIf("triggersAchievement",true)][Indent][Tooltip("Use 0 for any player")][SerializeField]
   private int playerRequiredForAchievement; // if 0, any player will trigger the achievement
   [ShowIf("triggersAchievement",true)][Indent][Tooltip("Use 0 for any player")][SerializeField]
   private float collectionDelay;

   void Awake(){
      playerPathUsing = 0;
      // Collected once at Awake, so Waypoint components added to this GameObject later are not in
      // the array.
      waypointOptions = gameObject.GetComponents<Waypoint>();

   }
}
