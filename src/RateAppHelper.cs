using System;
using UnityEngine;

/*
 * Helper class for Rate App Prompt.
 */
public class RateAppHelper {
	public static string RateAppLink {
		get {
			return "market://details?id=com.calvevan.eotw";
		}
	}

	public static string UpgradeAppLink {
		get {
			return RateAppLink;
		}
	}

  // Device specific section.
  public static bool RequiresRatingPerVersion {
    get {
      return false;
    }
  }

  // Backend specific sections.
  static string VersionRatedPrefsKey {
    get {
      // Keys that include the build version reset the rating state, the first-launch date and the
      // game count after each update.
      return "version_rated_" + BuildInfo.BuildVersion;
    }
  }

  static string VersionFirstLaunchPrefsKey {
    get {
      return "version_first_launch_" + BuildInfo.BuildVersion;
    }
  }

  // General Backend.
  static string AnyVersionRatedPrefsKey {
    get {
      return "version_rated_any";
    }
  }

  // Check to see if the user has rated before.
  public static bool HasUserRatedThisVersion {
    get {
      // A missing key reads as 0, meaning not rated.
      return PlayerPrefs.GetInt(VersionRatedPrefsKey, 0) != 0;      
    }
    set {
      PlayerPrefs.SetInt(VersionRatedPrefsKey, value ? 1 : 0);
      PlayerPrefs.Save();
    }
  }

  public static bool HasUserRatedAnyVersion {
    get {
      return PlayerPrefs.GetInt(AnyVersionRatedPrefsKey, 0) != 0;      
    }
    set {
      PlayerPrefs.SetInt(AnyVersionRatedPrefsKey, value ? 1 : 0);
      PlayerPrefs.Save();
    }
  }

  static string VersionNumGamesPlayedPrefsKey {
    get {
      return "app_rate_num_games_" + BuildInfo.BuildVersion;
    }
  }

  public static int NumGamesPlayedThisVersion {
    get {
      return PlayerPrefs.GetInt(VersionNumGamesPlayedPrefsKey, 0);
    }
    set {
      PlayerPrefs.SetInt(VersionNumGamesPlayedPrefsKey, value);
      PlayerPrefs.Save();
    }
  }

  static double DaysSinceFirstLaunchThisVersion {
    get {
      string firstLaunchString = PlayerPrefs.GetString(VersionFirstLaunchPrefsKey);
      if (!string.IsNullOrEmpty(firstLaunchString)) {
        // The date is stored and parsed in the invariant culture, so a change of the device's
        // language or region does not change how it reads.
        DateTime firstDate = DateTime.Parse(firstLaunchString, System.Globalization.CultureInfo.InvariantCulture);
        return DateTime.Now.Subtract(firstDate).TotalDays;
      } 

      return 0.0;
    }
  }

  public static void Init() {
    // Only the first launch of each version is recorded. Without Init the elapsed-days check
    // always returns 0.
    if (!PlayerPrefs.HasKey(VersionFirstLaunchPrefsKey)) {
      var time = DateTime.Now;
      PlayerPrefs.SetString(VersionFirstLaunchPrefsKey, time.ToString(System.Globalization.CultureInfo.InvariantCulture));
      PlayerPrefs.Save();
    }
  }

  static bool ShouldShowPrompt() {
    // Make sure we have an Internet connection.
    if (Application.internetReachability == NetworkReachability.NotReachable) {
      return false;
    }

    // Don't show if user has rated.
    if (RequiresRatingPerVersion) {
      if (HasUserRatedThisVersion) {
        return false;
      }
    } else if (HasUserRatedAnyVersion) {
      return false;
    }

    // If games played is less than 2.
    if (NumGamesPlayedThisVersion < 2) {
      return false;
    }

    // If the app has been first launched for less than a day.
    if (DaysSinceFirstLaunchThisVersion < 1.0) {
     return false;
    }

    // Otherwise show.
    return true;
  }

  // Checks whether to show or not.
  public static void CheckShowPrompt() {
    if (ShouldShowPrompt()) {
      ShowPrompt();
    }
  }

  private static void ShowPrompt() {
    // Players who rated an earlier version get the wording about updating.
    if (!HasUserRatedAnyVersion) {
      MessageBox.Create(
        "Ahoy!", 
        "Now that you've reached the Edge of the World, take a second and tell the world what it's like!\n\nRate the game?",
        MessageBox.MessageBoxStyle.RateGame, 
        new MessageBox.MBCallback(MessageBoxCallback));      
      
    } else {
      MessageBox.Create(
        "Ahoy!", 
        "You've updated! Now that you've reached the Edge of the World, take a second and tell the world what it's like!\n\nRate this version of the game?",
        MessageBox.MessageBoxStyle.RateGame, 
        new MessageBox.MBCallback(MessageBoxCallback));
    }
  }

  static void MessageBoxCallback(int option) {
    // Any button counts as rated, so the prompt is never shown again. Only option 0 opens the
    // store.
    HasUserRatedThisVersion = true;
    HasUserRatedAnyVersion = true;
    if (option == (int)MessageBox.MessageBoxOption.Yes) {
      Application.OpenURL(RateAppLink);
    }
  }

}
