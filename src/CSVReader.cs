/*
 * Turns CSV text into a dictionary of Item configs keyed by path. SplitCsvGrid cuts the text into
 * lines and each line into cells, stored as grid[column, row]. GetConfig reads row 0 as headers to
 * find the column of each known field and of each column named after a GAME_STAGE, then builds one
 * Item per later row. Rows missing a name or path are dropped, as are rows whose path already
 * appeared, so the first row for a path wins. All members are static and share no state.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

public class CSVReader : MonoBehaviour {
    public static void DebugOutputGrid(string[,] grid) {
        string textOutput = "";
        for (int y = 0; y<grid.GetUpperBound(1); y++)
        {
            for (int x = 0; x< grid.GetUpperBound(0); x++) {

                textOutput += grid[x, y];
                textOutput += "|";
            }
            textOutput += "\n";
        }
    }

    public static Dictionary<string, Item> GetConfig(string csvText) {
        string[,] grid = SplitCsvGrid(csvText, true);

        Dictionary<string, Item> dicConfigs = new Dictionary<string, Item>();

        // Maps a column index to the stage its header names.
        Dictionary<int, GAME_STAGE> stages = new Dictionary<int, GAME_STAGE>();
        // An empty text yields an empty dictionary.
        if (!string.IsNullOrEmpty(csvText)) {
            // -1 marks a header that is absent; it never equals a column index, so that field
            // keeps its default.
            int colPath = -1, colName = -1, colBmp = -1, colStartTime = -1, colDiamonds = -1, colType = -1;
            // The grid has width + 1 columns, so GetUpperBound(0) equals width and the loop covers
            // every real column; the extra column is always null.
            for (int i = 0; i < grid.GetUpperBound(0); i++) {
                // Get field by header
                if (grid[i, 0] != null) {
                    string header = grid[i, 0].Trim();
                    if (header != "") {
                        // Headers match exactly and case-sensitively after Trim; if a header
                        // repeats, the later column wins.
                        switch (header) {
                            case "Path":
                                colPath = i;
                                break;
                            case "Name":
                                colName = i;
                                break;
                            case "BMP":
                                colBmp = i;
                                break;
                            case "StartTime":
                                colStartTime = i;
                                break;
                            case "Diamonds":
                                colDiamonds = i;
                                break;
                            case "Type":
                                colType = i;
                                break;
                            default:
                                try {
                                    // Headers that are not stage names make Parse throw and are
                                    // skipped.
                                    GAME_STAGE gst = (GAME_STAGE)System.Enum.Parse(typeof(GAME_STAGE), header);
                                    stages[i] = gst;
                                } catch {
                                }
                                break;
                        }
                    }
                }
            }
                // Add configs
            for (int y = 1; y < grid.GetUpperBound(1); y++) {
                Item conf = new Item();

                for (int x = 0; x < grid.GetUpperBound(0); x++) {
                    // Null cells lie past the end of a row shorter than the widest one.
                    if (grid[x, y] != null) {
                        string str = grid[x, y].Trim();
                        if (x == colPath) {
                            conf.path = str;
                        } else if (x == colName) {
                            conf.name = str;
                        } else if (x == colBmp) {
                            // Default used when the cell does not parse, because TryParse writes
                            // its own value even on failure. Numbers are written with a dot on any
                            // locale.
                            if (!float.TryParse(str, NumberStyles.Float, CultureInfo.InvariantCulture, out conf.bmp)) {
                                conf.bmp = 100;
                            }
                        } else if (x == colStartTime) {
                            // TryParse writes 0 on failure anyway, so an unparsable start time
                            // gives 0.
                            conf.startTime = 0f;
                            float.TryParse(str, NumberStyles.Float, CultureInfo.InvariantCulture, out conf.startTime);
                        } else if (x == colDiamonds) {
                            // An unparsable or empty diamond count falls back to 50.
                            if (!int.TryParse(str, out conf.diamonds)) {
                                conf.diamonds = 50;
                            }
                        } else if (x == colType) {
                            conf.type = str;
                        } else {
                            // A stage counts only when its cell is exactly "1"; "0", an empty cell
                            // or any other text leaves it out.
                            if (stages.ContainsKey(x) && str.Trim() == "1") {
                                conf.stages.Add(stages[x]);
                            }
                        }

                        conf.version = 0;
                    }
                }

                // For example, if two rows share the path "a", the first is kept and the second is
                // ignored.
                if (!string.IsNullOrEmpty(conf.name) && !string.IsNullOrEmpty(conf.path) && !dicConfigs.ContainsKey(conf.path)) {
                    dicConfigs.Add(conf.path, conf);
                }
            }
        }

        return dicConfigs;
    }

    public static string[/*x*/ , /*y*/ ] SplitCsvGrid(string csvText, bool useCommas = false) {
        // Splits on '\n' only; a '\r' from CRLF endings is left out by the regex character classes
        // and by Trim in GetConfig.
        string[] lines = csvText.Split("\n"[0]);
        // finds the max width of row
        int width = 0;
        // Empty lines are skipped when finding the widest row.
        for (int i = 0; i < lines.Length; i++) {
            if (lines[i].Length > 0) {
                string[] row = SplitCsvLine(lines[i], useCommas);
                width = Mathf.Max(width, row.Length);
            }
        }

        // creates new 2D string grid to output to
        string[,] outputGrid = new string[width + 1, lines.Length + 1];
        for (int y = 0; y < lines.Length; y++) {
            string[] row = SplitCsvLine(lines[y], useCommas);
            for (int x = 0; x < row.Length; x++) {
                outputGrid[x, y] = row[x];
                // Turns the CSV escape of a doubled quote into a single quote.
                outputGrid[x, y] = outputGrid[x, y].Replace("\"\"", "\"");
            }
        }

        return outputGrid;
    }

    /// <summary>
    /// In comma mode, each regex match is one field plus an optional comma. The field is an empty
    /// match when a comma or line end follows at once, a quoted run that may contain commas and
    /// doubled quotes, or an unquoted run without commas. The named group x, which is Groups[1]
    /// under ExplicitCapture, is the field without its outer quotes. For example, a,"b,c",,d gives
    /// a, b,c, an empty cell and d.
    /// </summary>
    public static string[] SplitCsvLine(string line, bool useCommas) {
        if (!useCommas) {
            // Splits on space, tab and comma and drops empty pieces, so quotes are not respected
            // and empty cells vanish, shifting later columns left.
            return line.Split(new char[] { ' ', '\t', ',' },
                System.StringSplitOptions.RemoveEmptyEntries);
        } else {
            // when using commas, we want to handle inline commas encased by quotes
            // Regex is the quick and easy way to do this
            return (from Match m in Regex.Matches(line,
                        @"(((?<x>(?=[,\r\n]+))|""(?<x>([^""]|"""")+)""|(?<x>[^,\r\n]+)),?)",
                        RegexOptions.ExplicitCapture) select m.Groups[1].Value).ToArray();
        }
    }
}
