/*
 * Load is a coroutine that reads a Key,Value grid and writes each row's value into the public
 * static field of the same name, found by reflection. Its callers can poll loaded to see when it
 * is done. loaded turns true on all three ways out: no variable set, a failed read, or a finished
 * parse. Later rows with the same key overwrite earlier ones.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Tuning values and server addresses. The defaults are used until a Key,Value file read from
/// GAME_REMOTE_VARIABLES replaces some of them.
/// </summary>
public static class RemoteVariables
{
    public static bool loaded = false;

    public static string DataVersion = "1.0.0";
    public static string LanguageVersion = "1.0.0";
    public static string DefaultDataVersion = "1.0.0";
    public static string DefaultLanguageVersion = "1.0.0";
    public static string ConfigPath = "http://127.0.0.1:8765/songconfig.csv";
    public static string DataPath = "http://127.0.0.1:8765/songs/";

    // JumpHeight must stay above Block_Span, or the landing speed in Physics2.Jump has no root.
    public static float Block_Span = 2f;
    public static float Block_SpanZ = 0f;
    public static float JumpHeight = 3.5f;
    public static int Block_Total = 10;
    public static int BoosterInterval = 30;
    public static float Block_MaxSize = 1f;
    public static float Block_MovingTime = 1.5f;
    public static float Block_Sag = 0.3f;

    public static float FingerSpeed = 20f;
    public static float FingerSensitivity = 5f;
    public static float CammeraFollowSpeed = 0.1f;
    public static float FixLatency = 0f;

    public static int MaxContinue = 2;
    public static int BallPrice = 300;
    public static int UnlockAllSongs = 0;
    public static int DefaultTheme = 0;
    public static int Video_LocalSong = 2;

    public static IEnumerator Load()
    {
        // Reset first, so a second run reads as unfinished until it ends.
        loaded = false;
        string address = Environment.GetEnvironmentVariable("GAME_REMOTE_VARIABLES");
        if (string.IsNullOrEmpty(address))
        {
            loaded = true;
            yield break;
        }

        // A bare path is made absolute from the working directory and read as a file URL.
        if (!address.Contains("://"))
        {
            address = "file://" + System.IO.Path.GetFullPath(address);
        }

        WWW www = new WWW(address);
        yield return www;

        if (www.error == null)
        {
            string[,] grid = CSVReader.SplitCsvGrid(www.text, true);
            for (int y = 0; y < grid.GetLength(1); y++)
            {
                // The grid is indexed [column, row], so these are the key and value cells of row
                // y.
                if (grid[0, y] == null || grid[1, y] == null)
                {
                    continue;
                }
                // Rows naming no field, such as the Key,Value header, are skipped.
                FieldInfo field = typeof(RemoteVariables).GetField(grid[0, y].Trim(), BindingFlags.Public | BindingFlags.Static);
                // Keeps the file from setting the completion flag itself.
                if (field != null && field.Name != "loaded")
                {
                    try
                    {
                        // InvariantCulture makes "0.3" parse as 0.3 on any device locale. A value
                        // that cannot be converted, such as "2.5" for an int field, throws.
                        field.SetValue(null, Convert.ChangeType(grid[1, y].Trim(), field.FieldType, CultureInfo.InvariantCulture));
                    }
                    catch
                    {
                        // The field keeps its previous value and the remaining rows are still
                        // read.
                        Debug.Log("RemoteVariables: bad value for " + field.Name);
                    }
                }
            }
        }
        else
        {
            // On a failed read every field keeps its default.
            Debug.Log("RemoteVariables: " + www.error);
        }

        loaded = true;
    }
}
