using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Redirects the NGUI reference atlas, fonts and materials to the assets assigned here, then swaps
/// item icons for higher-resolution versions from Resources.
/// </summary>
public class AtlasSwap : MonoBehaviour
{
	[System.Serializable]
	public class FontSwap
	{
		public UIFont refFont;
		public UIFont font;
	}

	[System.Serializable]
	public class TextureSwap
	{
		public Material material;
		public Texture texture;
	}

	public UIAtlas refAtlas;
	public UIAtlas atlas;

	public List<FontSwap> fonts;
	public List<TextureSwap> textures;

	void Awake ()
	{
		// Swap out transition atlases.
		if (refAtlas.replacement != null)
		{
			refAtlas.replacement = atlas;
		}

		// Swap out fonts.
		foreach(FontSwap fs in fonts)
		{
			if (fs.refFont.replacement == null) continue;

			fs.refFont.replacement = fs.font;
		}

		// Swap out textures.
		foreach(TextureSwap ts in textures)
		{
			// Materials with no texture are skipped, so only materials that are already textured
			// get the new one.
			if (ts.material.mainTexture == null) continue;

			ts.material.mainTexture = ts.texture;
		}

		// Swap out faction icons (if exist in Resources, allowing for faster initial boot).
		SwapFactionIcons();

		// Swap out powerup icons (if exist in Resources, allowing for faster initial boot).
		SwapPowerupIcons();

		// Swap out avatar icons (if exist in Resources, allowing for faster initial boot).
		SwapAvatarIcons();

		// Swap out treasures icons if they exist in Resources.
		SwapTreasuresIcons();
	}


	void SwapFactionIcons()
	{
		foreach (Faction faction in FactionList.Factions)
		{
			if (faction.iconShipPage)
			{
				faction.iconShipPage = GetHDTextureFromResources("Skins/", faction.iconShipPage);
			}

			if (faction.logo)
			{
				faction.logo = GetHDTextureFromResources("Teams/", faction.logo);
			}

			foreach (FactionSkin faSkin in faction.skins)
			{
				if (faSkin.icon)
				{
					faSkin.icon = GetHDTextureFromResources("Skins/", faSkin.icon);
				}
			}
		}
	}


	void SwapPowerupIcons()
	{
		foreach (PowerupDefinition pow in PowerupsList.Powerups)
		{
			if (pow.icon)
			{
				pow.icon = GetHDTextureFromResources("Powerups/", pow.icon);
			}
		}
	}


	void SwapAvatarIcons()
	{
		foreach (AvatarDefinition avt in AvatarList.Avatars)
		{
			if (avt.icon)
			{
				avt.icon = GetHDTextureFromResources("Avatars/", avt.icon);
			}
		}
	}


	void SwapTreasuresIcons()
	{
		foreach (TreasureDefinition treasure in TreasuresList.Treasures)
		{
			if (treasure.icon)
			{
				treasure.icon = GetHDTextureFromResources("Icons/", treasure.icon);
			}
		}
	}


	/// <summary>
	/// The loaded asset name must match the original texture's name; for example, Powerups/ with an
	/// icon named "shield" loads "ui/texture/Powerups/shield". If nothing is found there, the
	/// original texture is kept.
	/// </summary>
	static Texture2D GetHDTextureFromResources(string folder, Texture2D texture)
	{
		string path = "ui/texture/" + folder + texture.name;
		Texture2D tex2D = Resources.Load(path, typeof(Texture2D)) as Texture2D;
		return tex2D ?? texture;
	}
}
