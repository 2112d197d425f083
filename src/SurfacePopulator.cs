/*
 * Scatters a random number of randomly chosen prefabs over vertices supplied by a GroundGenerator,
 * parenting each to this object. Each Generate first destroys the previous batch through Clean, so
 * earlier instances don't pile up, and the children array holds only the latest batch.
 */
using System;
using UnityEngine;

public class SurfacePopulator : MonoBehaviour
{
    public Transform[] prefabs;
    public GroundGenerator groundGenerator;
    
    public int minCount = 1;
    public int maxCount = 5;

    public Vector2 sizeRange = Vector2.one;

    public Transform[] children;

    public void Generate()
    {
        if(groundGenerator==null){
            return;
        }
        Clean();
        if(transform.position.z>5900){
            return;
        }
        // The int overload of Random.Range excludes its upper bound, hence the +1: with 1 and 5 it
        // yields a count from 1 to 5.
        int count = UnityEngine.Random.Range(minCount,maxCount+1);
        children = new Transform[count];
        for(int i=0; i<count; i++){
            Vector3 pos = groundGenerator.RandomVertex();
            Transform prefab = prefabs[UnityEngine.Random.Range(0,prefabs.Length)];
            // Keeps the prefab's own rotation and adds up to 5 degrees of tilt on x and z plus any
            // turn about y.
            Quaternion rot = prefab.transform.rotation * Quaternion.Euler(
                UnityEngine.Random.value * 5f,
                UnityEngine.Random.value * 360f,
                UnityEngine.Random.value * 5f
                );
            Transform child = UnityEngine.Object.Instantiate( prefab, pos, rot, transform );
            child.localScale *= UnityEngine.Random.Range(sizeRange.x, sizeRange.y);
            children[i] = child;
        }
    }

    public void Clean(){
        if(children==null){
            return;
        }
        if(children.Length==0){
            return;
        }
        for(int i=0;i<children.Length;i++){
            if(children[i]!=null){
                UnityEngine.Object.Destroy( children[i].gameObject );
                children[i] = null;
            }
        }
    }
}
