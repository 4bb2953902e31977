// Unity engine stand-in: SystemInfo, answered from this machine (the graphics device is the stand-in's, which draws nothing).
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public static class SystemInfo
	{
		static string Read(string path)
		{
			try { return File.Exists(path) ? File.ReadAllText(path).Trim('\0', ' ', '\n', '\r', '\t') : null; }
			catch (IOException) { return null; }
			catch (UnauthorizedAccessException) { return null; }
		}

		static string CpuInfo(string key)
		{
			string info = Read("/proc/cpuinfo");
			if (info == null) return null;
			foreach (string line in info.Split('\n'))
			{
				int colon = line.IndexOf(':');
				if (colon > 0 && line.Substring(0, colon).Trim() == key) return line.Substring(colon + 1).Trim();
			}
			return null;
		}

		/// <summary>The machine's product name (DMI or device tree), else its OS and architecture.</summary>
		public static string deviceModel
		{
			get
			{
				string product = Read("/sys/class/dmi/id/product_name");
				string vendor = Read("/sys/class/dmi/id/sys_vendor");
				if (!string.IsNullOrEmpty(product)) return string.IsNullOrEmpty(vendor) ? product : product + " (" + vendor + ")";
				string model = Read("/sys/firmware/devicetree/base/model");
				if (!string.IsNullOrEmpty(model)) return model;
				return RuntimeInformation.OSDescription.Split(' ')[0] + " " + RuntimeInformation.OSArchitecture;
			}
		}

		/// <summary>Stable for this machine: its /etc/machine-id, else a hash of its name.</summary>
		public static string deviceUniqueIdentifier
		{
			get
			{
				string id = Read("/etc/machine-id") ?? Read("/var/lib/dbus/machine-id");
				if (!string.IsNullOrEmpty(id)) return id;
				byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName));
				return Convert.ToHexString(hash).ToLowerInvariant();
			}
		}

		public static string graphicsDeviceName { get { return "Stand-in"; } }
		public static string graphicsDeviceVendor { get { return "Stand-in"; } }
		public static string graphicsDeviceVersion { get { return "Stand-in"; } }
		/// <summary>Megabytes of video memory: none, the stand-in draws nothing.</summary>
		public static int graphicsMemorySize { get { return 0; } }
		/// <summary>No shaders run in the stand-in.</summary>
		public static int graphicsShaderLevel { get { return 0; } }
		/// <summary>The largest side a Texture2D may have.</summary>
		public static int maxTextureSize { get { return 16384; } }
		/// <summary>There are no render textures in the stand-in.</summary>
		public static bool supportsRenderTextures { get { return false; } }

		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
		public static int processorCount { get { return Environment.ProcessorCount; } }

		/// <summary>The CPU's model name, else its architecture (and ARM part number).</summary>
		public static string processorType
		{
			get
			{
				string name = CpuInfo("model name") ?? CpuInfo("Hardware");
				if (!string.IsNullOrEmpty(name)) return name;
				string part = CpuInfo("CPU part");
				return RuntimeInformation.ProcessArchitecture + (part == null ? "" : " (part " + part + ")");
			}
		}

		/// <summary>Megabytes of memory this process may use.</summary>
		public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
	}
}
