/*
 * Throws an exception from Update to exercise error reporting: first on frame one, then once every
 * 61 frames, because the counter is reset to 60 before the throw and drops by one each frame.
 */
using UnityEngine;

public class CrashlyticsTester : MonoBehaviour
{ 
    private int updatesBeforeException;

    void Start()
    {
        updatesBeforeException = 0;
    }

    void Update()
    {
        throwExceptionEvery60Updates();
    }

    void throwExceptionEvery60Updates()
    {
        if (updatesBeforeException > 0)
        {
            updatesBeforeException--;
        }
        else
        {
            updatesBeforeException = 60;
            throw new System.Exception("test exception please ignore");
        }
    }
}
