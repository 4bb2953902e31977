/*
 * Enumerates what an Xcode file path is relative to, absolute first.
 */
using UnityEngine;

namespace VELRANEX.iOS.Xcode
{
	public enum PBXSourceTree
	{
		Absolute = 0,
		Source,
		Group,
		Build,
		Developer,
		Sdk,
	};
}
