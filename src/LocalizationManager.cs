using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Persistent singleton with the texts of the device language, read from a Key,English,... table.
/// </summary>
public class LocalizationManager : MonoBehaviour
{
    public static LocalizationManager instance;

    Dictionary<string, string> localizedText = new Dictionary<string, string>();

    public delegate void LanguageChangeHandler();
    public event LanguageChangeHandler OnLanguageChange;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
            GetDictionary(RemoteFilesData.GetLanguageData());
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Missing keys show the key itself.
    /// </summary>
    public string GetLocalizedValue(string key)
    {
        string value;
        if (localizedText.TryGetValue(key, out value))
        {
            return value;
        }
        return key;
    }

    /// <summary>
    /// The table is taken only when the header starts with Key,English and every row has a cell
    /// for each header column, so a cut-off download leaves the current texts in place.
    /// </summary>
    public bool GetDictionary(string csvText)
    {
        if (string.IsNullOrEmpty(csvText))
        {
            return false;
        }

        string[,] grid = CSVReader.SplitCsvGrid(csvText, true);
        if (grid[0, 0] == null || grid[0, 0].Trim() != "Key" || grid[1, 0] == null || grid[1, 0].Trim() != "English")
        {
            return false;
        }

        int columns = 0;
        int languageColumn = 1;
        string language = Application.systemLanguage.ToString();
        while (columns < grid.GetLength(0) && grid[columns, 0] != null && grid[columns, 0].Trim() != string.Empty)
        {
            if (grid[columns, 0].Trim() == language)
            {
                languageColumn = columns;
            }
            columns++;
        }

        Dictionary<string, string> newText = new Dictionary<string, string>();
        for (int y = 1; y < grid.GetLength(1); y++)
        {
            if (grid[0, y] == null || grid[0, y].Trim() == string.Empty)
            {
                continue;
            }
            for (int x = 1; x < columns; x++)
            {
                if (grid[x, y] == null)
                {
                    return false;
                }
            }

            // An empty cell in the device language falls back to English.
            string value = grid[languageColumn, y].Trim();
            if (value == string.Empty)
            {
                value = grid[1, y].Trim();
            }
            newText[grid[0, y].Trim()] = value;
        }

        localizedText = newText;
        if (OnLanguageChange != null)
        {
            OnLanguageChange();
        }
        return true;
    }
}
