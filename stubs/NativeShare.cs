// Stand-in for the native share plug-in: records what would go to the system share sheet.
using System.IO;
using UnityEngine;

public static class NativeShare
{
    public static void Share(string body, string filePath = null)
    {
        string file = string.IsNullOrEmpty(filePath) ? "none" : filePath + (File.Exists(filePath) ? " (exists)" : " (missing)");
        Host.Record("NativeShare", "share text=\"" + body + "\" file=" + file);
    }
}
