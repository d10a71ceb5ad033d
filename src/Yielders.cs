using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shared yield instructions, so coroutines do not allocate a new one on every wait.
/// </summary>
public static class Yielders
{
    public static WaitForEndOfFrame EndOfFrame = new WaitForEndOfFrame();

    private static Dictionary<float, WaitForSeconds> waitForSecondsCache = new Dictionary<float, WaitForSeconds>();

    public static WaitForSeconds WaitForSeconds(float seconds)
    {
        WaitForSeconds wait;
        if (!waitForSecondsCache.TryGetValue(seconds, out wait))
        {
            wait = new WaitForSeconds(seconds);
            waitForSecondsCache.Add(seconds, wait);
        }
        return wait;
    }
}
