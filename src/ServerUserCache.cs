/*
 * Keeps a static map from user id to ServerUserInstance. RefreshAvatars gathers both player ids
 * from the given games, drops the local user, and asks the server for all of those users in one
 * request. The response handler replaces or adds each returned user, then runs the stored callback
 * once and clears it. GetUserById returns null for an empty id or for a user not yet fetched.
 */
using System.Collections.Generic;
using System.Linq;

public class ServerUserCache {
  public ServerUserCache() {}
  
  private static Server.SuccessDelegate cachedCallback;
  private static Dictionary<string, ServerUserInstance> serverUsers = new Dictionary<string, ServerUserInstance>();
  
  public static ServerUserInstance GetUserById(string id) {
    if (!string.IsNullOrEmpty(id) && serverUsers.ContainsKey(id)) {
      return serverUsers[id];
    }
    return null;
  }
  
  public static void RefreshAvatars(ServerGameInstance[] gameArray, Server.SuccessDelegate completeCallback) {
    HashSet<string> userIds = new HashSet<string>();
    foreach (ServerGameInstance game in gameArray) {
      if (!string.IsNullOrEmpty(game._user1)) {
        userIds.Add(game._user1);
      }
      if (!string.IsNullOrEmpty(game._user2)) {
        userIds.Add(game._user2);
      }
    }
    userIds.Remove(Server.localUser._id);
    
    if (userIds.Count <= 0) {
      // With no other users no request is sent, and completeCallback is never invoked. Only one
      // callback is stored, so a second refresh sent before the first response replaces it.
      return;
    }
    
    object[] requestData = new object[] { "users", userIds.ToArray() };
    string json = JsonHelper.createFromArray(requestData);
    Server.Get("users/avatar", json, OnAvatarRequestComplete);
    cachedCallback = completeCallback;
  }
  
  private static void OnAvatarRequestComplete(string text, int status, bool timeout) {
    if (status != Server.HTTP_OK) {
      return;
    }
    
    ServerUserInstance[] users = JsonHelper.ToObject<ServerUserInstance[]>(text);
    foreach (ServerUserInstance user in users) {
      string userId = user._id;
      if (serverUsers.ContainsKey(userId)) {
        serverUsers[userId] = user;
      }
      else {
        serverUsers.Add(userId, user);
      }
    }
    
    if (cachedCallback != null) {
      cachedCallback();
      cachedCallback = null;
    }
  }
}
