/*
 * Describes a version reported by the server. It remembers, per version string, whether its
 * upgrade message was shown, by storing 1 or 0 in PlayerPrefs under a version-specific key and
 * saving immediately.
 */
using UnityEngine;

public class ServerVersionData {
  public string _id;
  public string version;
  public bool forceUpdate;
  public string platform;
  
  public SemanticVersion SemVersion {
    get {
      return new SemanticVersion(version);
    }
  }
  
  public string VersionPrefsKey {
    get {
      return "upgrade_message_" + version;
    }
  }
  
  public bool HasShownUpgradeMessage {
    get {
      return PlayerPrefs.GetInt(VersionPrefsKey, 0) != 0;
    }
    set {
      PlayerPrefs.SetInt(VersionPrefsKey, value ? 1 : 0);
      PlayerPrefs.Save();
    }
  }
}
