// Unity player stand-in: one running game and the typed commands a player gives it. Tests drive
// the game through the same commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;

public class PlayerSession
{
	/// <summary>Frames run after each command, so its effects show.</summary>
	public const int FramesAfterCommand = 10;
	/// <summary>Seconds the boot runs (levels load, the loading screen fades) before commands are taken.</summary>
	public const float BootSeconds = 3f;

	/// <summary>Loads the game's first scene and runs until the boot has settled.</summary>
	public static PlayerSession Boot()
	{
		GameStart.Register();
		Engine.LoadLevelNow(GameStart.FirstScene);
		Engine.Run(BootSeconds);
		return new PlayerSession();
	}

	public void Quit()
	{
		PlayerPrefs.Save();
	}

	void Frames(int count)
	{
		for (int i = 0; i < count; i++) Engine.Step();
	}

	static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	/// <summary>Runs one command line and returns what it prints.</summary>
	public string Execute(string line)
	{
		string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		string rest = words.Length > 1 ? line.Substring(line.IndexOf(words[1], words[0].Length, StringComparison.Ordinal)) : "";
		try
		{
			switch (words[0])
			{
				case "screen": return Screen();
				case "click": Click(Find(rest)); break;
				case "type":
					{
						int space = rest.IndexOf(' ');
						string path = space < 0 ? rest : rest.Substring(0, space);
						string text = space < 0 ? "" : rest.Substring(space + 1);
						UIInput input = Find(path).GetComponent<UIInput>();
						if (input == null) return "no input at " + path + "\n";
						input.text = "";
						input.Type(text);
						break;
					}
				case "drag":
					{
						float seconds = words.Length > 5 ? Number(words[5]) : 0.5f;
						Input.QueueTouchDrag(new Vector2(Number(words[1]), Number(words[2])), new Vector2(Number(words[3]), Number(words[4])), seconds);
						Engine.Run(seconds);
						break;
					}
				case "where":
					{
						GameObject go = Find(rest);
						Camera camera = CameraFor(go);
						if (camera == null) return "no camera shows " + rest + "\n";
						Vector3 p = camera.WorldToScreenPoint(go.transform.position);
						return string.Format(CultureInfo.InvariantCulture, "{0:0} {1:0}\n", p.x, p.y);
					}
				case "key": Input.PressKey(Key(rest)); break;
				case "hold":
					{
						float seconds = Number(words[2]);
						Input.HoldKey(Key(words[1]), seconds);
						Engine.Run(seconds);
						break;
					}
				case "wait": Engine.Run(Number(rest)); break;
				default: return "unknown command: " + words[0] + "\n";
			}
		}
		catch (PlayerException e)
		{
			return e.Message + "\n";
		}
		Frames(FramesAfterCommand);
		return "";
	}

	static KeyCode Key(string name)
	{
		KeyCode key;
		if (!Enum.TryParse(name, true, out key)) throw new PlayerException("unknown key: " + name);
		return key;
	}

	/// <summary>A tap: NGUI sends OnClick to the object under the finger.</summary>
	static void Click(GameObject go)
	{
		if (!go.activeInHierarchy) throw new PlayerException("not on screen: " + go.transform.GetPath());
		go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>The camera whose hierarchy holds the object, else the main camera.</summary>
	static Camera CameraFor(GameObject go)
	{
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			Camera c = t.GetComponent<Camera>();
			if (c != null) return c;
		}
		return Camera.main;
	}

	static IEnumerable<GameObject> SceneObjects()
	{
		HashSet<GameObject> seen = new HashSet<GameObject>();
		foreach (Component c in Engine.Components())
			if (seen.Add(c.gameObject)) yield return c.gameObject;
	}

	/// <summary>The object at a hierarchy path, or at the only path ending with those parts; active ones first.</summary>
	public static GameObject Find(string path)
	{
		path = path.Trim().Trim('/');
		List<GameObject> matches = SceneObjects().Where(go =>
		{
			string p = go.transform.GetPath();
			return p == path || p.EndsWith("/" + path, StringComparison.Ordinal);
		}).ToList();
		if (matches.Count > 1)
		{
			List<GameObject> active = matches.Where(go => go.activeInHierarchy).ToList();
			if (active.Count > 0) matches = active;
		}
		if (matches.Count == 0) throw new PlayerException("nothing at " + path);
		if (matches.Count > 1)
			throw new PlayerException("more than one object at " + path + ": " + string.Join(", ", matches.Select(m => m.transform.GetPath())));
		return matches[0];
	}

	static bool Shown(UIWidget w)
	{
		if (!w.enabled || !w.gameObject.activeInHierarchy || w.alpha <= 0f) return false;
		for (Transform t = w.transform; t != null; t = t.parent)
		{
			UIPanel panel = t.GetComponent<UIPanel>();
			Camera camera = t.GetComponent<Camera>();
			if ((panel != null && !panel.enabled) || (camera != null && !camera.enabled)) return false;
		}
		return true;
	}

	/// <summary>What is on screen: labels with their text, sprites and textures by name, open dialogs.</summary>
	public string Screen()
	{
		StringBuilder sb = new StringBuilder();
		foreach (Component c in Engine.Components())
		{
			UIWidget w = c as UIWidget;
			if (w == null || !Shown(w)) continue;
			string path = w.transform.GetPath();
			if (w is UILabel label) { if (!string.IsNullOrEmpty(label.text)) sb.Append("label ").Append(path).Append(": ").Append(label.text.Replace("\n", "\\n")).Append('\n'); }
			else if (w is UISprite sprite) sb.Append("sprite ").Append(path).Append(": ").Append(sprite.spriteName).Append('\n');
			else if (w is UITexture texture) sb.Append("texture ").Append(path).Append(": ").Append(texture.mainTexture != null ? texture.mainTexture.name : "").Append('\n');
		}
		if (UnityEngine.Object.FindObjectOfType<Dialog>() != null)
			foreach (Dialog.DialogType type in Enum.GetValues(typeof(Dialog.DialogType)))
				if (Dialog.IsDialogActive(type)) sb.Append("dialog ").Append(type).Append('\n');
		return sb.ToString();
	}
}

public class PlayerException : Exception
{
	public PlayerException(string message) : base(message) { }
}
