/*
 * Maps a type to a Resources path, which GenericStaticList reads to find its singleton's prefab.
 */
using System.Collections.Generic;
using UnityEngine;

public static class ResourceLookup {
  private static Dictionary<System.Type, string> resourcePaths = new Dictionary<System.Type, string>();
  
  public static void register<T>(string resourcePath) {
    // Dictionary.Add throws for an already registered type, so each type registers once.
    resourcePaths.Add(typeof(T), resourcePath);
  }
  
  public static string getResourcePath<T>() {
    System.Type type = typeof(T);
    return resourcePaths.ContainsKey(type) ? resourcePaths[type] : string.Empty;
  }
}
