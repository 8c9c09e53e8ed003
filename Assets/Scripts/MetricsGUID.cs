/*
 * Provides a device identifier that survives reinstalls and can be shared between apps.
 * GetGUIDFromConfig checks PlayerPrefs first, then a file in the app's persistent data folder,
 * then a shared file on external storage, and finally falls back to Unity's
 * deviceUniqueIdentifier. The constructor writes the chosen value back to all three places, so
 * later runs find it in PlayerPrefs first. ToString returns the value.
 */
using System;
using System.IO;
using System.Net.NetworkInformation;
using System.Text;
using UnityEngine;

public class MetricsGUID
{
	/// <summary>
	/// Appended to Application.persistentDataPath, so the leading slash acts as the path separator.
	/// </summary>
	private const string PersistentDataGUID = "/GUID.txt";
	private const string ExternalStorageGUID = "/sdcard/.FenteRa/GUID.txt";
	
	string guid;
	
	public MetricsGUID()
	{
		guid = GetGUIDFromConfig();
		WriteGUIDToConfig(guid);
		if(Debug.isDebugBuild) Debug.Log(guid);
	}
	
	public override string ToString()
	{
		return guid;
	}
	
	private static string GetGUIDFromConfig()
	{
		if(PlayerPrefs.HasKey("GUID"))
		{
			return PlayerPrefs.GetString("GUID");
		}
		
		// Test persistent memory for app-specific GUID
		var persistentPath = Application.persistentDataPath + PersistentDataGUID;
		if(File.Exists(persistentPath))
		{
			// Files that are empty or contain only whitespace are skipped and the next source is
			// tried.
			var trimmedGUID = File.ReadAllText(persistentPath).Trim ();
			if(!string.IsNullOrEmpty(trimmedGUID))
				return trimmedGUID;
		}
		
		// Test external memory for cross-app GUID
		if(File.Exists(ExternalStorageGUID))
		{
			var trimmedGUID = File.ReadAllText(ExternalStorageGUID).Trim ();
			if(!string.IsNullOrEmpty(trimmedGUID))
				return trimmedGUID;
		}
		
		return SystemInfo.deviceUniqueIdentifier;
	}
	
	/// <summary>
	/// Only UnauthorizedAccessException is swallowed; any other IO error escapes the constructor.
	/// </summary>
	private static void WriteGUIDToConfig(string guid)
	{
		// persist guid locally
		var persistentPath = Application.persistentDataPath + PersistentDataGUID;
		PlayerPrefs.SetString("GUID", guid);
		try
		{
			Directory.CreateDirectory(Path.GetDirectoryName(persistentPath));
			File.WriteAllText(persistentPath, guid);
		}
		catch(UnauthorizedAccessException){}
		
		// persist guid cross-apps
		try
		{
			Directory.CreateDirectory(Path.GetDirectoryName(ExternalStorageGUID));
			File.WriteAllText(ExternalStorageGUID, guid);
		}
		catch(UnauthorizedAccessException){}
	}
	
	private static string GetMACChecksum()
	{
		MemoryStream ms = new MemoryStream();
		BinaryWriter bw = new BinaryWriter(ms);
		foreach(var nic in NetworkInterface.GetAllNetworkInterfaces())
		{
			if(nic.NetworkInterfaceType != NetworkInterfaceType.Ethernet)
				continue;
			bw.Write(nic.GetPhysicalAddress().GetAddressBytes());
		}
		
		bw.Flush();
		ms.Flush();
		
		if(ms.Length == 0) return null;
		
		var checksum	= new byte[16];
		int i = 0;
		foreach(var b in ms.ToArray())
		{
			checksum[i & 15] ^= b;
			i++;
		}
		return new Guid(checksum).ToString();
	}
}
