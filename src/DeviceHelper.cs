/*
 * Facts about the device the game runs on.
 */
using UnityEngine;

public static class DeviceHelper
{
    // The iPhone X has a notch, so edge views move inwards.
    public static bool IsIphoneX
    {
        get { return SystemInfo.deviceModel == "iPhone10,3" || SystemInfo.deviceModel == "iPhone10,6"; }
    }
}
