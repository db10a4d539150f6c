using System.IO;
using UnityEngine;

/// <summary>
/// Files kept on the device under Application.persistentDataPath (e.g. textures saved in advance).
/// </summary>
public static class FileManager
{
	public static string GetPersistentDataPath(string localPath)
	{
		return Path.Combine(Application.persistentDataPath, localPath);
	}

	public static void WriteBinary(string path, byte[] data)
	{
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		File.WriteAllBytes(path, data);
	}
}
