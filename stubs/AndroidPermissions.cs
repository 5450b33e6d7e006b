// Stand-in for the Android runtime permissions plug-in: every requested permission is granted.
using System;
using System.Collections.Generic;
using UnityEngine;

public class AndroidPermissionCallback
{
    internal Action<string> onGranted;
    internal Action<string> onDenied;

    public AndroidPermissionCallback(Action<string> onGrantedCallback, Action<string> onDeniedCallback)
    {
        onGranted = onGrantedCallback;
        onDenied = onDeniedCallback;
    }
}

public static class AndroidPermissionsManager
{
    static HashSet<string> granted = new HashSet<string>();

    public static bool IsPermissionGranted(string permissionName)
    {
        return granted.Contains(permissionName);
    }

    public static void RequestPermission(string[] permissionNames, AndroidPermissionCallback callback)
    {
        foreach (string permission in permissionNames)
        {
            // Nothing is asked of the user and onDenied is never called, whereas Android lets the
            // user refuse a permission.
            granted.Add(permission);
            Host.Record("AndroidPermissions", "granted " + permission);
            if (callback.onGranted != null)
            {
                callback.onGranted(permission);
            }
        }
    }
}
