using System;
using UnityEngine;

/// <summary>
/// Builds the objects that the Unity scenes and prefabs held: plain objects, NGUI widgets and
/// buttons, and blank placeholder art and sound.
/// </summary>
public static class SceneBuilder
{
	public static GameObject Child(GameObject parent, string name, bool active = true)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
			go.transform.parent = parent.transform;
		if (!active)
			go.SetActive(false);
		return go;
	}

	public static T Child<T>(GameObject parent, string name) where T : Component
	{
		return Child(parent, name).AddComponent<T>();
	}

	/// <summary>Adds the component and sets it up in one step.</summary>
	public static T Add<T>(GameObject go, Action<T> setup = null) where T : Component
	{
		T component = go.AddComponent<T>();
		if (setup != null)
			setup(component);
		return component;
	}

	public static UILabel Label(GameObject parent, string name, string text = "")
	{
		UILabel label = Child<UILabel>(parent, name);
		label.text = text;
		return label;
	}

	public static UISprite Sprite(GameObject parent, string name, string spriteName = "")
	{
		UISprite sprite = Child<UISprite>(parent, name);
		sprite.spriteName = spriteName;
		return sprite;
	}

	/// <summary>
	/// A tappable object: a collider to take the touch, a caption, and, when a target is given, a
	/// UIButtonMessage that sends the function to it.
	/// </summary>
	public static GameObject Button(GameObject parent, string name, string caption, GameObject target = null, string functionName = null)
	{
		GameObject button = Child(parent, name);
		button.AddComponent<BoxCollider>();
		Sprite(button, "Background", "button");
		if (caption != null)
			Label(button, "Label", caption);
		if (functionName != null)
		{
			UIButtonMessage message = button.AddComponent<UIButtonMessage>();
			message.target = target;
			message.functionName = functionName;
		}
		return button;
	}

	/// <summary>A component on a new button, for the game's own OnClick components.</summary>
	public static T Button<T>(GameObject parent, string name, string caption) where T : Component
	{
		return Button(parent, name, caption).AddComponent<T>();
	}

	public static AudioClip Clip(string name, float seconds = 1f)
	{
		return AudioClip.Create(name, seconds);
	}

	public static Texture2D Texture(string name)
	{
		Texture2D texture = new Texture2D(4, 4);
		texture.name = name;
		return texture;
	}
}
