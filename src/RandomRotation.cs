/*
 * Gives the object a one-time random rotation at start. Each axis draws degrees from its vector's
 * x..y range, or stays 0 when that vector is zero.
 */
using UnityEngine;

public class RandomRotation : MonoBehaviour
{
    public Vector2 Rx;
    public Vector2 Ry;
    public Vector2 Rz;

    // Use this for initialization
    void Start()
    {
        float rx, ry, rz;

        if (Rx.Equals(Vector2.zero))
        {
            rx = 0;
        }
        else
        {
            rx = Random.Range(Rx.x, Rx.y);
        }

        if (Ry.Equals(Vector2.zero))
        {
            ry = 0;
        }
        else
        {
            ry = Random.Range(Ry.x, Ry.y);
        }

        if(Rz.Equals(Vector2.zero))
        {
            rz = 0;
        }
        else
        {
            rz = Random.Range(Rz.x, Rz.y);
        }

        // Rotate adds this offset to the current rotation, in local space.
        transform.Rotate(new Vector3(rx, ry, rz));
    }

    // Update is called once per frame
    void Update()
    {

    }
}
