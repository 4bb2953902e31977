/*
 * Stores text per string key as a file in the app's persistent data folder and reads it back. When
 * no file exists yet, it falls back to a text resource.
 */
using System.IO;
using UnityEngine;

/*
 * Helper class to cache files to disk.
 */
public static class FileCache {
  private static string GetPathForKey(string key) {
    // For example, key scores maps to <persistentDataPath>/scores.txt.
    return string.Format("{0}/{1}.txt", Application.persistentDataPath, key);
  }

  public static string Get(string key, string defaultPath = "") {
    string path = GetPathForKey(key);
    string retVal = string.Empty;

    // Try to read cached version first.
    if (File.Exists(path)) {
      StreamReader sr = new StreamReader(path);
      retVal = sr.ReadToEnd();
      sr.Close();
    } else if (!string.IsNullOrEmpty(defaultPath)) {
      // Load default.
      TextAsset defaultTextAsset = Resources.Load(defaultPath, typeof(TextAsset)) as TextAsset;
      // A missing resource gives null, which Unity's bool conversion reads as false, so the empty
      // string is returned.
      retVal = defaultTextAsset? defaultTextAsset.text : retVal;
    }

    return retVal;
  }

  public static void Put(string key, string text) {
    string path = GetPathForKey(key);
    // File.CreateText overwrites any earlier file for the key, so Put replaces the cached text
    // rather than appending to it.
    StreamWriter sw = File.CreateText(path);
    if (sw != null) {
      sw.Write(text);
      sw.Close();
    }
  }
}
