/*
 * Holds the avatar definitions loaded from the registered resource path and maps avatar keys to
 * their icon textures, falling back to a default texture. The key map is built lazily on the first
 * lookup with a non-empty key. It is never rebuilt afterwards, so later changes to the list do not
 * show up in lookups.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A list of all the Avatars that can be used.
/// </summary>
public class AvatarList : GenericStaticList<AvatarList, AvatarDefinition>
{
	static AvatarList()
    {
        ResourceLookup.register<AvatarList>("prefabs/avatars");
    }
	
    public static List<AvatarDefinition> Avatars
    {
        get { return GenericStaticList<AvatarList, AvatarDefinition>.Instance.list; }
    }
	
	public static Texture2D GetTextureForKey(string key)
	{
		return GenericStaticList<AvatarList, AvatarDefinition>.Instance.InternalGetTextureForKey(key);
	}
	
	public static List<AvatarDefinition> GetUnlockedAvatars()
	{
		return GenericStaticList<AvatarList, AvatarDefinition>.Instance.list.FindAll(avatar => avatar.IsLocked == false);	
	}

	public Texture2D defaultAvatar;
	private Dictionary<string, Texture2D> keyMap;

	private Texture2D InternalGetTextureForKey(string key)
	{
		if (String.IsNullOrEmpty(key))
		{
			return this.defaultAvatar;
		}

		if(this.keyMap == null)
		{
			this.keyMap = new Dictionary<string, Texture2D>();
			// Duplicate keys keep the first definition's icon and log an error; a null, empty or
			// unknown key returns defaultAvatar.
			foreach (AvatarDefinition def in this.list)
			{
				string avatarKey = def.KeyName;
				if (this.keyMap.ContainsKey(avatarKey))
				{
					Debug.LogError("Key " + avatarKey + " already in avatar mappings!");
				}
				else
				{
					this.keyMap.Add(avatarKey, def.icon);
				}
			}
		}

		if (this.keyMap.ContainsKey(key))
		{
			return this.keyMap[key];
		}

		// default avatar
		return this.defaultAvatar;
	}
}
