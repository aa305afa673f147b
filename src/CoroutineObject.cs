using UnityEngine;

/// <summary>
/// A live object that runs coroutines for objects that may be inactive.
/// </summary>
public class CoroutineObject : MonoBehaviour
{
    private static CoroutineObject mInstance;

    public static CoroutineObject GetInstance()
    {
        if (mInstance == null)
        {
            mInstance = new GameObject("CoroutineObject").AddComponent<CoroutineObject>();
        }
        return mInstance;
    }
}
