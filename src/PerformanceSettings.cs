/*
 * Picks a rendering quality level at startup from the platform and the device's hardware, lets a
 * saved high/low user choice shift it, and applies it to Unity quality settings and the shader
 * LOD. Awake detects the level, sets anti-aliasing from it, loads the saved choice and then
 * applies settings. Later changes through UserSettingHighQuality recompute the level, apply it and
 * save it. All state is static and shared by every instance, and onQualityUpdated lets other
 * components react each time settings are applied.
 */
using System.Text.RegularExpressions;
using UnityEngine;

public class PerformanceSettings : MonoBehaviour {
  /// <summary>
  /// The PlayerPrefs value is 1 for high and 0 for low; if the key is absent, the user never chose.
  /// </summary>
  private const string PREFS_KEY_QUALITY = "settings_use_high_quality";
  /// <summary>
  /// The level found by hardware detection; the user toggle places quality relative to it (see
  /// UpdateQualityBasedOnUserSetting).
  /// </summary>
  private static QualityLevel defaultQuality = QualityLevel.High;
  private static QualityLevel quality = QualityLevel.High;
  private static bool userSettingHighQuality = true;
  /// <summary>
  /// Set only during detection for GPU names containing powervr; it raises the sample counts
  /// SetAntiAliasing picks.
  /// </summary>
  private static bool cheapAA = false;

  public QualityLevel editorQualityLevel = QualityLevel.High;

  public enum QualityLevel {
    Low, Medium, High
  }

  public static System.Action onQualityUpdated;

  public static QualityLevel Quality {
    get {
      return quality;
    }
  }

  public static bool UserSettingHighQuality {
    get {
      return userSettingHighQuality;
    }
    // Assigning the current value does nothing, so no recompute, callback or PlayerPrefs write
    // happens.
    set {
      if (value != userSettingHighQuality) {
        userSettingHighQuality = value;
        // Passing true allows the warning dialog, since this change comes from the user.
        UpdateQualityBasedOnUserSetting(true);
        UpdateQualitySettings();
        SaveUserQualitySetting();
      }
    }
  }

  // 720p is the max resolution the game supports.
  public static bool UseHDAssets {
    get {
				return Screen.height > 1280;
    }
  }

  void Awake() {
    Application.targetFrameRate = 60;
    // The detected level becomes both the baseline and the current level before any saved choice
    // adjusts it.
    defaultQuality = quality = GetQualityLevel();
    // This runs before LoadUserQualitySetting, so anti-aliasing follows the detected level, not
    // the user-adjusted one.
    SetAntiAliasing();
    LoadUserQualitySetting();
    UpdateQualitySettings();
  }

  void LoadUserQualitySetting() {
    if (PlayerPrefs.HasKey(PREFS_KEY_QUALITY)) {
      userSettingHighQuality = PlayerPrefs.GetInt(PREFS_KEY_QUALITY, 1) == 1;
      // Passing false keeps the warning dialog from appearing during startup.
      UpdateQualityBasedOnUserSetting(false);
    } else {
      // With no saved choice, the toggle starts on for Medium or High hardware and off for Low,
      // and quality stays at the detected level.
      userSettingHighQuality = defaultQuality > QualityLevel.Low;
    }
  }

  static void SaveUserQualitySetting() {
    PlayerPrefs.SetInt(PREFS_KEY_QUALITY, userSettingHighQuality ? 1 : 0);
    PlayerPrefs.Save();
  }

  static QualityLevel GetQualityLevel() {
    // The iOS player is High; platforms other than iOS, Android and MetroPlayerARM also reach High
    // at the final return.
    if (Application.platform == RuntimePlatform.IPhonePlayer) {
      return QualityLevel.High;
    } else if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.MetroPlayerARM) {
      /*
       * Althought there is already a quality settings panel in place within the unity android build settings.
       * This is more efficient in running the Edge somewhat smoothly on tablets.
       */
      Debug.Log("=================== DEVICE INFO ==================\n" + 
                "  deviceModel " + SystemInfo.deviceModel + "\n" + 
                "  graphicsDeviceName " + SystemInfo.graphicsDeviceName + "\n" +
                "  graphicsDeviceVendor " + SystemInfo.graphicsDeviceVendor + "\n" + 
                "  systemMemorySize " + SystemInfo.systemMemorySize + "\n" + 
                "  graphicsMemorySize " + SystemInfo.graphicsMemorySize + "\n" + 
                "  graphicsShaderLevel " + SystemInfo.graphicsShaderLevel + "\n" + 
                "  maxTextureSize " + SystemInfo.maxTextureSize + "\n" +
                "  processorCount " + SystemInfo.processorCount + "\n" + 
                "  supportsRenderTextures " + SystemInfo.supportsRenderTextures + "\n" + 
                "=================================================");

      // Checks run in order and the first that matches returns Low; hardware that passes them all
      // falls through to the core-count split at the end.
      if (!SystemInfo.supportsRenderTextures) {
        return QualityLevel.Low;
      }

      if (SystemInfo.processorCount < 2) {
        return QualityLevel.Low;
      }

      int totalMemory = SystemInfo.graphicsMemorySize + SystemInfo.systemMemorySize;
      // A total of 0 or less skips this check, so a device reporting no memory sizes is not judged
      // by it.
      if (totalMemory > 0 && totalMemory <= 768) {
        return QualityLevel.Low;
      }

      // GPU checks.
      string gpuName = SystemInfo.graphicsDeviceName.ToLower();
      // A lowercased name with no digits gives -1, which passes every threshold test below and so
      // yields Low for a matched name.
      int gpuNum = GetGpuNumberFromName(gpuName);

      if (gpuName.Contains("powervr")) {
        cheapAA = true;
        // Low end is SGX540 (Galaxy Tab 2)
        if (gpuNum <= 540) {
          return QualityLevel.Low;
        }
      } else if (gpuName.Contains("nvidia")) {
        // low end is Tegra 2 (Motorola Xoom)
        if (gpuNum <= 2) {
          return QualityLevel.Low;
        }
      } else if (gpuName.Contains("adreno")) {
        //  Anything up to Adreno 220 (which is listed as "Qualcomm Adreno (TM) 220") should be low quality.
        if (gpuNum <= 220) {
          return QualityLevel.Low;
        }
      } else if (gpuName.Contains("mali")) {
        // In this branch, a number of exactly 400 is Low only with two or fewer cores.
        if (gpuNum < 400) {
          return QualityLevel.Low;
        } else if (gpuNum == 400 && SystemInfo.processorCount <= 2) {
          return QualityLevel.Low;
        }
      }

      // One core already returned Low above, so here exactly two cores give Medium and more give
      // High.
      return SystemInfo.processorCount <= 2 ? QualityLevel.Medium : QualityLevel.High;
    }

    return QualityLevel.High;
  }

  static int GetGpuNumberFromName(string gpuName) {
    // Splitting on runs of non-digits leaves digit strings plus an empty token where the name
    // starts with a non-digit. For example, "abc 540 mp2" gives ["", "540", "2"], so the loop
    // returns 2, the last number.
    string[] tokens = Regex.Split(gpuName, @"\D+");
    if (tokens.Length > 0) {
      // Look for the last number in the array.
      for (int i = tokens.Length - 1; i >= 0; --i) {
        string number = tokens[i];
        if (string.IsNullOrEmpty(number)) {
          continue;
        }

        int parsedNumber = -1;
        // TryParse fails on digit runs too long for an int, and the loop then tries the previous
        // token.
        if (int.TryParse(number, out parsedNumber)) {
          return parsedNumber;
        }
      }
    }

    return -1;
  }

  static void UpdateQualityBasedOnUserSetting(bool isUserTriggered) {
    // Only High hardware can reach High. With High detected, the toggle picks High or Medium; with
    // Medium or Low detected, it picks Medium or Low.
    bool canBeHigh = defaultQuality > QualityLevel.Medium;

    if (userSettingHighQuality) {
      quality = canBeHigh ? QualityLevel.High : QualityLevel.Medium;
    } else {
      quality = canBeHigh ? QualityLevel.Medium : QualityLevel.Low;
    }

    // The warning appears only when the user turns high on for Low-detected hardware, where
    // quality becomes Medium.
    if (isUserTriggered && defaultQuality <= QualityLevel.Low && userSettingHighQuality) {
      MessageBox.Create(
        "Warning!", 
        "This device may have trouble running at high quality. If you experience performance issues please set your quality back to low.", 
        MessageBox.MessageBoxStyle.Ok,
        null);
    }
  }

  /// <summary>
  /// With cheapAA, High gets 8 samples, Medium 4 and Low 2; without it, High and Medium get 2 and
  /// Low gets none.
  /// </summary>
  static void SetAntiAliasing() {
    switch (quality) {
      case QualityLevel.High:
        QualitySettings.antiAliasing = cheapAA ? 8 : 2;
        break;
      case QualityLevel.Medium:
        QualitySettings.antiAliasing = cheapAA ? 4 : 2;
        break;
      case QualityLevel.Low:
        QualitySettings.antiAliasing = cheapAA ? 2 : 0;
        break;
    }
  }

  static void UpdateQualitySettings() {
    // A limit of 0 keeps textures at full resolution at every level.
    QualitySettings.masterTextureLimit = 0;

    if (quality >= QualityLevel.Medium) {
      QualitySettings.blendWeights = BlendWeights.TwoBones;
      Shader.globalMaximumLOD = int.MaxValue;
    } else {
      QualitySettings.blendWeights = BlendWeights.OneBone;
      // Low caps shader LOD at 301 and skins with one bone; Medium and High remove the LOD cap.
      Shader.globalMaximumLOD = 301;
    }

    // Listeners such as QualityLevelMatSwap run after the settings are applied, including once
    // from Awake.
    if (onQualityUpdated != null) {
      onQualityUpdated();
    }
  }
}
