/*
 * Parses a dotted version string into three integers and orders versions by major, then minor,
 * then patch.
 */
using System;

/// <summary>
/// A "major.minor.patch" version; missing or unreadable parts count as 0.
/// </summary>
public class SemanticVersion : IComparable<SemanticVersion>
{
	public readonly int major;
	public readonly int minor;
	public readonly int patch;

	public SemanticVersion(string version)
	{
		string[] parts = (version ?? string.Empty).Split('.');
		major = Part(parts, 0);
		minor = Part(parts, 1);
		patch = Part(parts, 2);
	}

	private static int Part(string[] parts, int index)
	{
		int value;
		// Parts past the third are ignored. For example, "2.x" gives 2.0.0, and null gives 0.0.0
		// because an empty string splits into one unreadable part.
		return index < parts.Length && int.TryParse(parts[index].Trim(), out value) ? value : 0;
	}

	public int CompareTo(SemanticVersion other)
	{
		// Compares field by field, so 1.10.0 ranks above 1.9.5.
		if (major != other.major) return major.CompareTo(other.major);
		if (minor != other.minor) return minor.CompareTo(other.minor);
		return patch.CompareTo(other.patch);
	}

	public static bool operator >(SemanticVersion a, SemanticVersion b) { return a.CompareTo(b) > 0; }
	public static bool operator <(SemanticVersion a, SemanticVersion b) { return a.CompareTo(b) < 0; }

	public override string ToString()
	{
		return major + "." + minor + "." + patch;
	}
}
