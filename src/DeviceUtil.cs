/*
 * Reports whether the device is a phone; the getter returns true on every platform.
 */
using UnityEngine;

public class DeviceUtil  
{
    public static bool IsPhone
    {
        get
        {
            return true;
        }
    }
}
