using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

// What `tree` prints: the active objects under a path (every scene root when none), each with its texts
// and world position.
public static class Tree
{
    public static IEnumerable<string> Rows(string path)
    {
        IEnumerable<Transform> tops;
        if (path == null)
        {
            tops = Roots();
        }
        else
        {
            GameObject go = Host.Find(path);
            tops = go == null ? Enumerable.Empty<Transform>() : new[] { go.transform };
        }
        List<string> rows = new List<string>();
        foreach (Transform t in tops.Where(t => t.gameObject.activeInHierarchy))
        {
            Add(rows, t, 0, "");
        }
        return rows;
    }

    public static IEnumerable<Transform> Roots()
    {
        return Host.RootObjects.Select(go => go.transform);
    }

    static void Add(List<string> rows, Transform t, int depth, string suffix)
    {
        string row = new string(' ', depth * 2) + t.name + suffix;
        Text text = t.GetComponent<Text>();
        TextMesh mesh = t.GetComponent<TextMesh>();
        string shown = text != null ? text.text : (mesh != null ? mesh.text : null);
        if (!string.IsNullOrEmpty(shown))
        {
            row += " \"" + shown.Replace("\n", "\\n") + "\"";
        }
        if (!(t is RectTransform))
        {
            row += " " + t.position;
        }
        rows.Add(row);
        // Active siblings of one name are told apart as Host.Find reads them: Name, Name#1, Name#2...
        Dictionary<string, int> seen = new Dictionary<string, int>();
        foreach (Transform child in t)
        {
            if (child.gameObject.activeInHierarchy)
            {
                seen.TryGetValue(child.name, out int count);
                seen[child.name] = count + 1;
                Add(rows, child, depth + 1, count == 0 ? "" : "#" + count);
            }
        }
    }
}
