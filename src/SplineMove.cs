/*
 * Moves the object along a precomputed Hermite curve from the local origin to TargetP. Start
 * samples precision points, taking a start tangent chosen at random from StartDir. Update then
 * advances one sample per frame, so the trip lasts precision frames whatever the frame rate. Init
 * restarts the trip from the first point.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SplineMove : MonoBehaviour
{
    Vector3[] v;
    int idx = 0;
    public int precision;
    public List<Vector3> StartDir;
    public Vector3 TargetDir;
    public Vector3 TargetP;

    // Use this for initialization
    void Start()
    {
        v = new Vector3[precision];
        int dirIdx = 0;
        if (StartDir.Count >= 2)
        {
            // The integer Random.Range excludes the upper bound, so every StartDir entry can be
            // chosen.
            dirIdx = UnityEngine.Random.Range(0, StartDir.Count);
        }
        UIStripSprite.SplineHermite(v, StartDir[dirIdx], TargetDir, new Vector3(0, 0, 0), TargetP);
    }

    void Update()
    {
        // Stops at v[precision - 1], the end point of the curve.
        if (idx < precision)
        {
            transform.localPosition = v[idx];
            idx++;
                
        }
    }

    public void Init()
    {
        idx = 0;
    }
}
