/*
 * Runs the About dialog. Init writes the build id into the version label, and Show and Close open
 * and hide the dialog by its dialog type. The click handlers open a support page, or a Twitter
 * profile through ShowTwitter, in the browser.
 */
using UnityEngine;

public class AboutDialog : DialogBase {

  public UILabel buildLabel;

  public override void Init() {
    buildLabel.text = "Version " + BuildInfo.BuildId;
  }
  
  public static void Show(string status){
    Dialog.Show(Dialog.DialogType.About);
  }
  
  public static void Close() {
    Dialog.Hide(Dialog.DialogType.About);
  }


  public void OnClickSupport() {
    Application.OpenURL("http://support.gamesite.example");
  }

  public void OnClickTwitterTellano() {
    ShowTwitter("tellano");
  }

  public void OnClickTwitterVelbeno() {
    ShowTwitter("TwoDollarVelbeno");
  }

  public void OnClickTwitterVELRANEX() {
    ShowTwitter("CalveVan");
  }

  private void ShowTwitter(string user) {

    string path = string.Format("https://twitter.com/{0}", user);
    Application.OpenURL(path);
  }






}
