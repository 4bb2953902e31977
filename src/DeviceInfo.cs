/*
 * Gathers device, platform and screen details from SystemInfo, Screen and Application into one
 * object. The first GetDeviceInfo call builds it, and later calls return that same cached
 * instance.
 */
using System;
using UnityEngine;

public static class DeviceInfo
{
	public class DeviceInformation
	{
		public string id;
		public string device;
		public string deviceModel;
		public string platform;
		public string platformVersion;
		public string language;
		public string processorType;
		public string graphicsDevice;
		public string graphicsDeviceVersion;
		public int graphicsMemorySize;
		public int processorCount;
		public int systemMemorySize;
		public int resWidth;
		public int resHeight;
	}


	private static DeviceInformation deviceInfo = null;


	public static DeviceInformation GetDeviceInfo()
	{
		if (deviceInfo != null) return deviceInfo;

		deviceInfo = new DeviceInformation();
		deviceInfo.id = SystemInfo.deviceUniqueIdentifier;
		// Uses the display's current resolution, not the size of the game window.
		deviceInfo.resWidth = Screen.currentResolution.width;
		deviceInfo.resHeight = Screen.currentResolution.height;
		deviceInfo.language = Application.systemLanguage.ToString();
		deviceInfo.deviceModel = SystemInfo.deviceModel;
		deviceInfo.processorType = CleanDescription(SystemInfo.processorType);
		deviceInfo.processorCount = SystemInfo.processorCount;
		deviceInfo.graphicsDevice = CleanDescription(SystemInfo.graphicsDeviceName);
		deviceInfo.graphicsDeviceVersion = SystemInfo.graphicsDeviceVersion;
		deviceInfo.graphicsMemorySize = SystemInfo.graphicsMemorySize;
		deviceInfo.systemMemorySize = SystemInfo.systemMemorySize;
		deviceInfo.device = SystemInfo.deviceModel;
		// The platform is fixed to Android whatever the device reports.
		deviceInfo.platform = "Android";
		
		// Add version to platform descriptor.
		string osDescription = SystemInfo.operatingSystem;
		// Example: "Android OS 4.4.2 / API-19" gives platformVersion "4.4.2"; a string without the
		// "Android OS " prefix is stored whole.
		System.Text.RegularExpressions.Match m = System.Text.RegularExpressions.Regex.Match(osDescription, @"Android OS (([0-9]*\.?)*)", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
		deviceInfo.platformVersion = m.Success ? m.Groups[1].Value : osDescription;
		
		return deviceInfo;
	}


	/// <summary>
	/// Removes (R), (TM) and (C) exactly as written, with matching case. For example, "Intel(R)
	/// Core(TM)" becomes "Intel Core".
	/// </summary>
	public static string CleanDescription(string desc)
	{
		desc = desc.Replace("(R)", string.Empty);
		desc = desc.Replace("(TM)", string.Empty);
		desc = desc.Replace("(C)", string.Empty);
		return desc;
	}
}
