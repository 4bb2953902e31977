/// <summary>
/// Holds a user record as deserialized from the server, including currency, purchases and
/// per-faction free play times. HasPurchasedNonConsumableIAP scans iap_purchases by exact string
/// match and returns false when the array is null. HasPurchasedExtraGames applies that check to one
/// fixed product id.
/// </summary>
public class ServerUserInstance {
  public ServerUserInstance() {}
  
  // member vars from server
  public int __v;
  public string _id;
  public string username;
  public string username_lower;
  public string email;
  public string avatar;
  public int unreadCount;
  public string[] purchases;
  public string[] iap_purchases;
  public string[] _finishedGames;
  
  //faction_free_plays this players faction plays the next available timestamp
  public FreePlayTime[] faction_free_plays;
  public int currency;
  public bool hasCoinDoubler;
  public bool hasPurchasedIAP;

  public class FreePlayTime {
    public string faction;
    public string nextTime;
  }

  public bool HasPurchasedNonConsumableIAP(string productId) {
    if (iap_purchases == null) {
      return false;
    }
    foreach (string pid in iap_purchases) {
      if (pid == productId) {
        return true;
      }
    }
    return false;
  }

  public bool HasPurchasedExtraGames() {
    return HasPurchasedNonConsumableIAP("com.calvevan.eotw.extra_games");
  }
}
