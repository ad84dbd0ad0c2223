/*
 * Coroutine that waits in real time, so it still finishes while Time.timeScale is zero.
 */
using UnityEngine;
using System.Collections;

public class CoroutineUtil
{
    public static IEnumerator WaitForRealSeconds(float seconds)
    {
        float endTime = Time.realtimeSinceStartup + seconds;
        while (Time.realtimeSinceStartup < endTime) yield return 0;
    }
}
