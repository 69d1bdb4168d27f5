using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Moveable that slides a platform between target transforms indexed by position.
/// </summary>
public class MoveableSlider : Moveable {

    public Transform targetContainer;
    public Transform platform;
    Vector3 startPos;
    Vector3 endPos;
    public int startingPosition;
    public List<MoveableTarget> myTargets;
    public GameObject moveableTargetPrefab; // Used to reference reciprocal pool for SFX

    [Header("Slider Specific")]
    public Transform laserStart;
    public Transform laserLookAt;
    public ParticleSystem laserDust;
    ParticleSystem.ShapeModule laserDustShape;
    ParticleSystem.EmissionModule laserDustEmission;
        
    public override void ApplyOffset(int offset)
    {
        // Offsets count from startingPosition.
        base.ApplyOffset(offset + startingPosition);        
    }

    public override void Start()
    {
        base.Start();

        currentMoveablePosition = startingPosition;
        currentTargetMoveablePosition = startingPosition;
        targetMoveablePosition = startingPosition;

        // startingPosition must be a valid index into myTargets.
        startPos = myTargets[startingPosition].transform.position;
        platform.position = startPos;

        if (laserStart != null && laserLookAt != null)
        {
            laserDust.gameObject.SetActive(true);

            float dist = Vector3.Distance(laserStart.position, laserLookAt.position);          

            laserStart.rotation = Quaternion.LookRotation(laserStart.position - laserLookAt.position);
            laserStart.localScale = new Vector3(1, 1, Vector3.Distance(laserStart.position, laserLookAt.position));

            laserDustShape = laserDust.shape;
            laserDustEmission = laserDust.emission;

            laserStart.localScale = new Vector3(1, 1, dist);
            laserDustShape.length = dist;
            // Dust emission scales with beam length: 3 particles per unit, so 5 units gives 15 per
            // second.
            laserDustEmission.rateOverTime = dist * 3;
        }

        if (animator != null)
        {
            animator.Play("Hover", -1, Random.Range(0f, 1f));
        }
    }

    public override void Update()
    {
        base.Update();

        if (laserStart != null && laserLookAt != null)
        {
            float dist = Vector3.Distance(laserStart.position, laserLookAt.position);

            laserStart.rotation = Quaternion.LookRotation(laserStart.position - laserLookAt.position);
            laserStart.localScale = new Vector3(1, 1, dist);
            laserDustShape.length = dist;
            laserDustEmission.rateOverTime = dist * 3;
        }
    }

    protected override void LerpActions()
    {
        platform.position = Vector3.Lerp(startPos, endPos, lerpPercent);
    }

    public override void StartLerp(bool moveStopped, bool reset) //Novel adjusting lerps for distance.  Good for platforms that travel longer distances.
    {
        //step 8 use on/off method to allow movement of lerp once moveSpeed has landed and lerped up
        canTriggerLerp = true;

        // Any target outside myTargets blocks the lerp.
        if (targetMoveablePosition > myTargets.Count - 1)
        {
            canTriggerLerp = false;
        }
        else if (targetMoveablePosition < 0)
        {
            canTriggerLerp = false;
        }

        if (canTriggerLerp)
        {
            startPos = platform.position;
            endPos = myTargets[targetMoveablePosition].transform.position;
            hitWall = myTargets[targetMoveablePosition].HitsWall;
            // Lerp time grows with distance: 4 units at moveSpeed 0.5 take 2 seconds, and a
            // restore takes a fifth of that.
            lerpTime = Vector3.Distance(startPos, endPos) * moveSpeed; // Increase lerp time when the distance between start and end pos is further
        }

        if (canTriggerLerp && reset) 
        {
            lerpTime = Vector3.Distance(myTargets[targetMoveablePosition].transform.position, platform.transform.position) * moveSpeed * 0.2f; // Same as above but reducing the time significantly to speed up the lerp during a restore
        }
        else if (canTriggerLerp) // added this so air moveables wouldn't take so long in restores
        {
            lerpTime = Vector3.Distance(myTargets[targetMoveablePosition].transform.position, platform.transform.position) * moveSpeed;
        }

        base.StartLerp(moveStopped, reset);
    }
}
