/*
 * Pushes trees away from this object along x. Update marks the object dirty on enable, whenever it
 * moves, and every quarter second when constantlyCheck is set. While dirty, the root of each tree
 * collider within checkRadius is shoved a random minMoveDist to maxMoveDist further away on x.
 * Dirty is cleared only once a check finds no trees in range.
 */
using UnityEngine;

public class MoveTree : MonoBehaviour
{
    public float checkRadius = 20;
    public LayerMask treeLayerMask;
    public bool dirty = false;
    public float minMoveDist = 5;
    public float maxMoveDist = 10;
    public bool constantlyCheck = false;
    Vector3 lastPosition;
    float checkTime = 0;

    // Use this for initialization
    void Start()
    {
        dirty = true;
    }

    private void OnEnable()
    {
        dirty = true;
    }

    // Update is called once per frame
    void Update()
    {
        if(transform.position != lastPosition)
        {
            dirty = true;
            lastPosition = transform.position;
        }

        if (constantlyCheck)
        {
            if (Time.time > checkTime)
            {
                dirty = true;
                checkTime = Time.time + 0.25f; // 4Hz
            }
        }

        if (dirty)
        {
            // The cheap overlap test runs first, so the buffer is filled only when something is in
            // range.
            if (Physics.CheckSphere(transform.position, checkRadius, treeLayerMask))
            {
                if (overlapResults == null)
                {
                    overlapResults = new Collider[32];
                }
                // At most 32 colliders are handled per frame, and every MoveTree shares this
                // static buffer.
                int found = Physics.OverlapSphereNonAlloc(transform.position, checkRadius, overlapResults, treeLayerMask);
                for (int i = 0; i < found; i++)
                {
                    Collider c = overlapResults[i];
                    Transform root = FindTreeRoot(c.transform, treeLayerMask);
                    Vector3 move = root.position;
                    // A tree at exactly the same x as this object is left in place.
                    if (move.x < transform.position.x)
                    {
                        move.x -= Random.Range(minMoveDist, maxMoveDist);
                    }
                    else if (move.x > transform.position.x)
                    {
                        move.x += Random.Range(minMoveDist, maxMoveDist);
                    }

                    root.position = move;
                }
            }
            else
            {
                dirty = false;
            }
        }
    }

    static Collider[] overlapResults = null;
    /// <summary>
    /// Climbs parents while the parent is on a tree layer and returns the highest such transform,
    /// so the whole tree moves rather than one child collider.
    /// </summary>
    public static Transform FindTreeRoot(Transform t, LayerMask treeLayerMask)
    {
        if (t.parent == null || (1 << t.parent.gameObject.layer & treeLayerMask) == 0)
        {
            return t;
        }
        return FindTreeRoot(t.parent, treeLayerMask);
    }
}
