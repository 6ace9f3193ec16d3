// Stand-in for LevelSerializer: a saved level is the level's name and its objects (name and
// position), in a file under persistentDataPath. Loading goes to that level and, once it is built,
// puts each saved object back at its position, making the ones the level lacks.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class LevelSerializer
{
    public static string PlayerName = string.Empty;

    public static void SerializeLevelToFile(string a_filename)
    {
        List<string> lines = new List<string> { Application.loadedLevelName };
        foreach (GameObject go in Engine.s_objects)
        {
            if (!go.m_keepOnLoad)
            {
                Vector3 position = go.transform.position;
                lines.Add(string.Join("\t", go.name, position.x.ToString("R", CultureInfo.InvariantCulture), position.y.ToString("R", CultureInfo.InvariantCulture), position.z.ToString("R", CultureInfo.InvariantCulture)));
            }
        }
        File.WriteAllLines(Application.persistentDataPath + "/" + a_filename, lines);
    }

    public static void LoadSavedLevelFromFile(string a_filename)
    {
        string[] lines = File.ReadAllLines(Application.persistentDataPath + "/" + a_filename);
        Action<string> restore = null;
        restore = a_level =>
        {
            Engine.LevelLoaded -= restore;
            for (int i = 1; i < lines.Length; i++)
            {
                string[] parts = lines[i].Split('\t');
                GameObject go = Engine.s_objects.Find(a_obj => a_obj.name == parts[0]) ?? new GameObject(parts[0]);
                go.transform.position = new Vector3(float.Parse(parts[1], CultureInfo.InvariantCulture), float.Parse(parts[2], CultureInfo.InvariantCulture), float.Parse(parts[3], CultureInfo.InvariantCulture));
            }
        };
        Engine.LevelLoaded += restore;
        Application.LoadLevel(lines[0]);
    }
}
