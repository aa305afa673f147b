/*
 * Turns its object in fixed steps: whenever more than 0.1 s has passed, the local z rotation drops
 * by 30 degrees, so twelve steps make a full turn.
 */
using UnityEngine;

public class RotationLoader : MonoBehaviour
{
    #region private methods
    private float lastRotationTime;
    // Update is called once per frame
    void Update()
    {
        if (Time.time - lastRotationTime > 0.1f)
        {
            Vector3 vect3 = transform.localEulerAngles;
            vect3.z -= 30;
            transform.localEulerAngles = vect3;
            lastRotationTime = Time.time;
        }
    }
    #endregion
}
