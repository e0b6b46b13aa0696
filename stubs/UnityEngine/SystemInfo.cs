// Stand-in for UnityEngine.SystemInfo: facts about the machine the game runs on.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public static class SystemInfo
	{
		/// <summary>A handheld on the mobile platforms, a desktop otherwise.</summary>
		public static DeviceType deviceType
		{
			get
			{
				RuntimePlatform platform = Application.platform;
				return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer ? DeviceType.Handheld : DeviceType.Desktop;
			}
		}

		/// <summary>The machine's product name, or its host name where the firmware gives none.</summary>
		public static string deviceModel
		{
			get
			{
				string model = ReadFirstLine("/sys/class/dmi/id/product_name");
				return String.IsNullOrEmpty(model) ? Environment.MachineName : model;
			}
		}

		/// <summary>A hex SHA-1 of the machine id (or the host name where there is none), stable across runs.</summary>
		public static string deviceUniqueIdentifier
		{
			get
			{
				string id = ReadFirstLine("/etc/machine-id");
				if (String.IsNullOrEmpty(id))
				{
					id = Environment.MachineName;
				}
				byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(id));
				return Convert.ToHexString(hash).ToLowerInvariant();
			}
		}

		public static string operatingSystem
		{
			get { return RuntimeInformation.OSDescription; }
		}

		/// <summary>Megabytes of memory the machine has.</summary>
		public static int systemMemorySize
		{
			get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); }
		}

		/// <summary>
		/// Megabytes the graphics may use: nothing is drawn here, so, as on a phone's unified
		/// memory, it is the machine's memory.
		/// </summary>
		public static int graphicsMemorySize
		{
			get { return systemMemorySize; }
		}

		private static string ReadFirstLine(string path)
		{
			try
			{
				return File.Exists(path) ? File.ReadAllText(path).Trim() : null;
			}
			catch (Exception)
			{
				return null;
			}
		}
	}
}
