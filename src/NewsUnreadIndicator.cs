/*
 * Shows the unread sprite whenever the newest news item number is greater than the last one read,
 * and rechecks on each news-received or news-read event. The handlers are removed in OnDestroy so
 * the static events no longer reach this object.
 */
using UnityEngine;

public class NewsUnreadIndicator : MonoBehaviour {
  public UISprite sprite;
  
  private void Awake() {
    Server.onNewsReceived += OnNewsReceived;
    Server.onNewsRead += OnNewsRead;
    
    // Shows news already received and unread.
    UpdateState();
  }
  
  private void OnDestroy() {
    Server.onNewsReceived -= OnNewsReceived;
    Server.onNewsRead -= OnNewsRead;
  }
  
  private void OnNewsReceived() {
    UpdateState();
  }
  
  private void OnNewsRead() {
    UpdateState();
  }
  
  private void UpdateState() {
    sprite.enabled = Server.LastNewsItem > Server.LastReadNewsItem;
  }
}
