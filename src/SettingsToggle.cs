/*
 * Binds a pair of On/Off checkboxes to one user setting. SetupForSettingType picks the setting and
 * its labels, Start reads the setting's current value into both checkboxes, and OnActivate writes
 * changes back to the audio, push notification or performance settings.
 */
using UnityEngine;

public class SettingsToggle : MonoBehaviour {
  public UILabel labelTitle;
  public UILabel labelOn;
  public UILabel labelOff;
  public UICheckbox checkboxOn;
  public UICheckbox checkboxOff;
  
  private SettingType setting;
  
  private string LabelForSetting {
    get {
      switch (setting) {
        case SettingType.Sounds:        return "Sound FX";
        case SettingType.Music:         return "Music";
        case SettingType.Voices:        return "Voices";
        case SettingType.PushNotify:    return "Notifications";
        case SettingType.Quality:       return "Quality";
        // A value not listed here gives an empty title.
        default:                        return string.Empty;
      };
    }
  }

  /// <summary>
  /// This must run before Start, since Start reads the setting field to fill the checkboxes.
  /// Quality relabels the pair as High and Low; other settings keep the prefab labels.
  /// </summary>
  public void SetupForSettingType(SettingType type) {
    setting = type;
    
    labelTitle.text = LabelForSetting;
    if (setting == SettingType.Quality) {
      labelOn.text = "High";
      labelOff.text = "Low";
    }
  }
  
  private void Start() {
    bool setOn = false;
    switch (setting) {
      case SettingType.Sounds:        setOn = AudioSettings.SoundsEnabled; break;
      case SettingType.Music:         setOn = AudioSettings.MusicEnabled; break;
      case SettingType.Voices:        setOn = AudioSettings.VoicesEnabled; break;
      case SettingType.PushNotify:    setOn = PushNotificationManager.NotificationsEnabled; break;
      case SettingType.Quality:       setOn = PerformanceSettings.UserSettingHighQuality; break;
    }
    
    checkboxOn.isChecked = setOn;
    checkboxOff.isChecked = !setOn;
  }
  
  /// <summary>
  /// The enabled value is written straight to the chosen setting. For Quality, true means high
  /// quality.
  /// </summary>
  public void OnActivate(bool enabled) {
    switch (setting) {
      case SettingType.Sounds:        AudioSettings.SoundsEnabled = enabled; break;
      case SettingType.Music:         AudioSettings.MusicEnabled = enabled; break;
      case SettingType.Voices:        AudioSettings.VoicesEnabled = enabled; break;
      case SettingType.PushNotify:    PushNotificationManager.NotificationsEnabled = enabled; break;
      case SettingType.Quality:       PerformanceSettings.UserSettingHighQuality = enabled; break;
    }
  }
  
  public enum SettingType {
    Sounds,
    Music,
    Voices,
    PushNotify,
    Quality
  };
}
