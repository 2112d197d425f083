/*
 * Builds a winding trail forward along z, one step per calculationIncrement, as the world
 * populator's furthest reached z grows. Each step's x comes from Perlin noise and sinusoids,
 * smoothed against the last five steps, and its width comes from noise; both are then projected
 * onto the ground by raycasts and marked with a center dot and two side dots. Side dots are
 * rotated and given box colliders that stretch back to the previous step, and pooled wall objects
 * are placed outside them. Steps live in a ring buffer indexed by nextIndex, and the finish line
 * is placed once z reaches finalReach.
 */
using System;
using UnityEngine;

/// <summary>
/// One trail sample: center.x is the lateral offset, center.y the half width rather than a height,
/// and center.z the forward position; the markers are the dots placed for it.
/// </summary>
public class TrailStep{
    public Vector3 center;
    public Transform centerMarker;
    public Transform leftMarker;
    public Transform rightMarker;
}

public class WallPopulator : MonoBehaviour
{
    public float startZ;
    public float lastReachedZ;

    public float minWallX = -50f;
    public float maxWallX = 50f;

    public float minWidth = 100f;
    public float maxWidth = 300f;

    public float reachUntil = 1000f;
    public float finalReach = 3000f;
    public float calculationIncrement = 10f;
    public float maxXShiftPerIncrement = 20f;

    /// <summary>
    /// Ring buffer of steps; nextIndex is the slot the next step is written to, wrapping to 0 at
    /// the end.
    /// </summary>
    public TrailStep[] steps;
    public int nextIndex = 0;

    public Transform frondContainer;
    public Transform dotContainer;

    public Transform centerDotPrefab;
    public Transform sideDotPrefab;

    public Transform wallPrefab;
    public Transform[] wallPrefabPool;
    private int nextWallPrefabIndex = 0;
    public WorldPopulator worldPopulator;
    /// <summary>
    /// Wall instances are created once in Start and reused round-robin by GenerateWallsBetween, so
    /// after 1024 placements the oldest walls are moved.
    /// </summary>
    private int wallPrefabPoolSize = 1024;

    public Transform startLine;
    public Transform finishLine;
    public bool finishLineMade = false;

    public LayerMask groundLayerMask;

    private float perlinSeed;
    public int wallsInBetween = 2;
    public float sideMargin = 50f;
    /// <summary>
    /// Stays false until the first step is generated; that step sits at startZ with x 0 and the
    /// middle width.
    /// </summary>
    private bool firstHappened = false;

    private void Start()
    {
        finalReach = 6000f;
        perlinSeed = UnityEngine.Random.value * 1024f;
        // Sized for every step from lastReachedZ to finalReach plus slack: from 0 to 6000 in
        // increments of 10 gives 600 + 8 = 608 slots.
        steps = new TrailStep[Mathf.CeilToInt((finalReach-lastReachedZ)/calculationIncrement)+8];
        wallPrefabPool = new Transform[wallPrefabPoolSize];
        for(int i=0;i<wallPrefabPoolSize; i++){
            Transform wall = UnityEngine.Object.Instantiate( this.wallPrefab, frondContainer );
            wall.gameObject.SetActive(false);
            wallPrefabPool[i] = wall;
        }
        Generate();
        
    }
    private void Update()
    {
        // The trail follows the world populator's furthest z, and Generate is only called while
        // the trail has not yet reached finalReach.
        reachUntil = worldPopulator.maxZReached;
        if(lastReachedZ<reachUntil&&lastReachedZ<finalReach){
            Generate();
        }
    }

    /// <summary>
    /// Returns the slot count steps before nextIndex, wrapping around: with nextIndex 2 and 608
    /// slots, StepsBefore(3) gives 607.
    /// </summary>
    private int StepsBefore(int count){
        int index = this.nextIndex - count;
        if(index<0){
            index += steps.Length;
        }
        return index;
    }

    /// <summary>
    /// Maps z to a step index by dividing its distance from startZ by the increment, clamped to the
    /// steps written so far; the x and y of target are ignored.
    /// </summary>
    public Vector3 StepNearestTo(Vector3 target){
        int index = Mathf.FloorToInt((target.z-startZ)/calculationIncrement);
        if(index>=this.nextIndex){
            index = this.nextIndex-1;
        }
        if(index<0){
            index = 0;
        }
        return steps[index].center;
    }

    [ContextMenu("Generate")]
    private void Generate()
    {
        // The first call starts at startZ; each later call continues from the previous step.
        if(!firstHappened){
            lastReachedZ = startZ;
        }
        while (lastReachedZ<reachUntil)
        {
            Vector3 center = Vector3.zero;
            if(!firstHappened){
                center = Vector3.zero;
                center.z = startZ;
                center.x = 0;
                center.y = Mathf.Lerp(minWidth,maxWidth,.5f);
                firstHappened = true;
            } else {
                center = steps[StepsBefore(1)].center;
                center.z += calculationIncrement;

                // Ramps from 0 to 1 between 100 and 300 past startZ and back to 0 between 300 and
                // 100 before finalReach, so x drift fades out near start and finish; at 200 past
                // startZ it is 0.5.
                float offsetFactor = Mathf.Clamp01((center.z-startZ-100f)/200f);
                offsetFactor *= Mathf.Clamp01((finalReach-center.z-100f)/200f);

                // Two Perlin samples at different frequencies shift x by up to
                // maxXShiftPerIncrement and up to half that; noise of 0.5 gives no shift.
                float newOffset = Mathf.PerlinNoise( 10000f+lastReachedZ*.01f, perlinSeed);
                center.x += offsetFactor * Mathf.Lerp(-maxXShiftPerIncrement,maxXShiftPerIncrement,newOffset);
                newOffset = .5f * offsetFactor * Mathf.Lerp(-maxXShiftPerIncrement,maxXShiftPerIncrement,Mathf.PerlinNoise( 20000f+lastReachedZ*.005f, perlinSeed));
                center.x += newOffset;

                // Width is taken straight from noise rather than accumulated, so it stays between
                // minWidth and maxWidth before smoothing.
                float newWidth = Mathf.PerlinNoise( 15000f+lastReachedZ*.005f, perlinSeed);
                center.y = Mathf.Lerp(minWidth,maxWidth,newWidth);

                // Weighted average with up to five previous steps, weighted 0.5, 0.25, 0.167,
                // 0.125 and 0.1 against 1 for the new value; empty slots are skipped.
                float avgX = center.x;
                float avgWidth = center.y;
                float totalWeight = 1f;
                for(int i=nextIndex-1; i>=nextIndex-5; i--){
                    int offset = nextIndex-i;
                    float weight = .5f/offset;
                    int step_i = StepsBefore(offset);
                    if(steps[step_i]!=null){
                        avgX += steps[step_i].center.x * weight;
                        avgWidth += steps[step_i].center.y * weight;
                        totalWeight += weight;
                    }
                }
                center.x = avgX/totalWeight;
                center.y = avgWidth/totalWeight;

                // Three sine waves with periods of 600, 875 and 123 units add winding, also scaled
                // by offsetFactor; the seed shifts their phase.
                center.x += offsetFactor*30f*Mathf.Sin( center.z/600f*Mathf.PI*2f + perlinSeed );
                center.x += offsetFactor*20f*Mathf.Cos( center.z/875f*Mathf.PI*2f + perlinSeed );
                center.x += offsetFactor*10f*Mathf.Sin( center.z/123f*Mathf.PI*2f + perlinSeed );
            }

            if(steps[nextIndex]==null){
                steps[nextIndex] = new TrailStep();
            }
            steps[nextIndex].center = center;
            lastReachedZ = center.z;

            // center.y held the half width; it is cleared so the raycasts start from height 0.
            float halfWidth = center.y;
            center.y = 0;
            
            Vector3 yOffset = Vector3.up * 0f;
            Vector3 leftMargin = RaycastGround(center+Vector3.left*halfWidth)+yOffset;
            Vector3 rightMargin = RaycastGround(center+Vector3.right*halfWidth)+yOffset;
            Vector3 centerCorrected = RaycastGround( center )+yOffset;
            // Fallback for the first step is a point one increment behind; later steps use the
            // previous step's markers as the back reference.
            Vector3 nextLeft = leftMargin + Vector3.back*calculationIncrement;
            Vector3 nextRight = rightMargin + Vector3.back*calculationIncrement;
            if(nextIndex>0){
                nextLeft = steps[nextIndex-1].leftMarker.position;
                nextRight = steps[nextIndex-1].rightMarker.position;
            }

            // Markers are created only the first time a slot is used; when the ring buffer wraps,
            // the existing markers are moved instead and no walls are added.
            if(steps[nextIndex].centerMarker==null){
                steps[nextIndex].centerMarker = UnityEngine.Object.Instantiate( this.centerDotPrefab, centerCorrected, Quaternion.Euler(UnityEngine.Random.Range(-15f,15f),UnityEngine.Random.Range(0f,360f),UnityEngine.Random.Range(-15f,15f)), dotContainer );
                steps[nextIndex].leftMarker = UnityEngine.Object.Instantiate( this.sideDotPrefab, leftMargin, Quaternion.identity, dotContainer );
                steps[nextIndex].centerMarker.localScale = Vector3.one*UnityEngine.Random.Range( .5f, 1f );
                steps[nextIndex].rightMarker = UnityEngine.Object.Instantiate( this.sideDotPrefab, rightMargin, Quaternion.identity, dotContainer );
                if(nextIndex>0){
                    Vector3 p1 = steps[nextIndex-1].leftMarker.position;
                    Vector3 p2 = steps[nextIndex].leftMarker.position;
                    // Walls go sideMargin outside the side markers, between this step and the
                    // previous one, sunk 20 to 40 units with up to 20 units of x jitter and 10 of
                    // z jitter.
                    GenerateWallsBetween( p1+Vector3.left*sideMargin, p2+Vector3.left*sideMargin, wallsInBetween, new Vector3( 20f, 0, 10f ), Vector3.down*UnityEngine.Random.Range(20f,40f) );
                    p1 = steps[nextIndex-1].rightMarker.position;
                    p2 = steps[nextIndex].rightMarker.position;
                    GenerateWallsBetween( p1+Vector3.right*sideMargin, p2+Vector3.right*sideMargin, wallsInBetween, new Vector3( 20f, 0, 10f ), Vector3.down*UnityEngine.Random.Range(20f,40f) );
                }
            } else {
                steps[nextIndex].centerMarker.position = RaycastGround( center )+yOffset;
                steps[nextIndex].leftMarker.position = leftMargin;
                steps[nextIndex].rightMarker.position = rightMargin;
            }

            // Each side marker is turned to face back toward the previous step's marker, with
            // height ignored.
            steps[nextIndex].leftMarker.rotation = FlatLookRot(nextLeft, leftMargin);
            steps[nextIndex].rightMarker.rotation = FlatLookRot(nextRight, rightMargin);

            BoxCollider col = steps[nextIndex].leftMarker.GetComponent<BoxCollider>();
            Vector3 size = col.size;
            Vector3 colliderCenter = col.center;
            // The collider is stretched along local z over the flat distance to the previous
            // marker and recentred at half that length, so it spans the gap between steps.
            size.z = FlatDist(nextLeft, leftMargin);
            colliderCenter.z = size.z*.5f;
            col.size = size;
            col.center = colliderCenter;

            col = steps[nextIndex].rightMarker.GetComponent<BoxCollider>();
            size = col.size;
            colliderCenter = col.center;
            size.z = FlatDist(nextRight, rightMargin);
            colliderCenter.z = size.z*.5f;
            col.size = size;
            col.center = colliderCenter;

            // Placed once, at the first step whose z reaches finalReach.
            if(center.z>=finalReach&&(!finishLineMade)){
                finishLine.position = centerCorrected;
                finishLine.gameObject.SetActive(true);
                finishLineMade = true;
                Debug.Log( "Finish line planted at: "+centerCorrected );
            }

            nextIndex = (nextIndex+1)%steps.Length;
        }

    }

    /// <summary>
    /// Heading in the horizontal plane from currentPos to targetPos; y is zeroed so slopes don't
    /// tilt the result.
    /// </summary>
    public Quaternion FlatLookRot( Vector3 targetPos, Vector3 currentPos ){
        targetPos.y = 0f;
        currentPos.y = 0f;
        return Quaternion.LookRotation( (targetPos-currentPos).normalized );
    }

     public float FlatDist( Vector3 targetPos, Vector3 currentPos ){
        targetPos.y = 0f;
        currentPos.y = 0f;
        return(targetPos-currentPos).magnitude;
    }

    /// <summary>
    /// Spaces walls evenly from p1 to p2 inclusive as i/(walls-1) runs from 0 to 1; noise scales a
    /// random point in the unit sphere per axis, and offset is added to each wall.
    /// </summary>
    public void GenerateWallsBetween(Vector3 p1, Vector3 p2, int walls, Vector3 noise, Vector3 offset)
    {
        for(int i=0; i<walls; i++){
            Transform w = wallPrefabPool[nextWallPrefabIndex];
            nextWallPrefabIndex = (nextWallPrefabIndex+1)%wallPrefabPoolSize;
            w.position = Vector3.Lerp(p1,p2,(float)i/(walls-1)) + Vector3.Scale(UnityEngine.Random.insideUnitSphere,noise) + offset;
            w.rotation = Quaternion.Euler( RandomDiff(0,30), UnityEngine.Random.Range(0f,360f), RandomDiff(0f,30f) );
            w.localScale = Vector3.one * UnityEngine.Random.Range(2f,10f);
            w.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Uniform random value within offset on either side of baseValue.
    /// </summary>
    public float RandomDiff(float baseValue, float offset){
        return baseValue + UnityEngine.Random.Range(-offset,offset);
    }

    /// <summary>
    /// Casts down from 50 units above pos for 100 units against groundLayerMask; returns the hit
    /// point, or pos unchanged on a miss.
    /// </summary>
    public Vector3 RaycastGround(Vector3 pos){
        Vector3 start = pos+Vector3.up*50f;
        RaycastHit hit;
        if (Physics.Raycast(
            start,
            Vector3.down,
            out hit,
            100f,
            groundLayerMask
        ))
        {
            return hit.point;
        }
        return pos;
    }

}
