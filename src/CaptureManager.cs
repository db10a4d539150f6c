/*
 * Keeps one battle's screenshot records in a list, each a PNG under the persistent data path plus
 * the texture in memory. StartScreenshot clears the previous records and opens capturing.
 * Screenshot_Auto adds a record at once, fills its texture and file at the end of the frame, and
 * calls back when done. CleanCaptureData deletes the files, empties the list and closes capturing,
 * and the getters index that list by position.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Battle screenshots taken when an achievement is met, kept as PNG files until the result page
/// has offered them for sharing.
/// </summary>
public class CaptureManager : Singleton<CaptureManager>
{
	public class CaptureData
	{
		public int index;
		public bool isManual;
		public int achievement_id;
		public string capture_time;
		public string sns_message;
		public string short_message;
		public string path;
		public Texture2D texture;
	}

	private List<CaptureData> captures = new List<CaptureData>();
	private bool capturing;

	public List<CaptureData> AutoCaptureList
	{
		// Returns a new list. Records from Screenshot_Auto leave isManual false, so they appear
		// here.
		get { return captures.FindAll(c => !c.isManual); }
	}

	// Starts a battle's captures; those of an earlier battle are dropped.
	public void StartScreenshot()
	{
		CleanCaptureData();
		capturing = true;
	}

	public void Screenshot_Auto(int achievementId, string shortMessage, string snsMessage, Action<CaptureData> onCaptured)
	{
		// Ignored until StartScreenshot has run, and again after CleanCaptureData.
		if (!capturing) return;
		CaptureData data = new CaptureData();
		// The index matches the list position, because records are only appended and the list is
		// only replaced whole.
		data.index = captures.Count;
		data.achievement_id = achievementId;
		data.short_message = shortMessage;
		data.sns_message = snsMessage;
		data.capture_time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
		data.path = Path.Combine(Application.persistentDataPath, "capture_" + data.index + ".png");
		captures.Add(data);
		StartCoroutine(capture(data, onCaptured));
	}

	// The screen is read once the frame has been drawn.
	IEnumerator capture(CaptureData data, Action<CaptureData> onCaptured)
	{
		yield return new WaitForEndOfFrame();
		data.texture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
		data.texture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
		// The file write and the callback come after this, so the PNG exists only once onCaptured
		// runs.
		data.texture.Apply();
		File.WriteAllBytes(data.path, data.texture.EncodeToPNG());
		if (onCaptured != null) onCaptured(data);
	}

	public List<CaptureData> GetAllCaptureData()
	{
		return captures;
	}

	public void CleanCaptureData()
	{
		foreach (CaptureData data in captures)
		{
			if (File.Exists(data.path)) File.Delete(data.path);
		}
		captures = new List<CaptureData>();
		capturing = false;
	}

	public Texture2D GetScreenshot_Manual(int index) { return captures[index].texture; }
	public byte[] GetScreenshotBinary_Manual(int index) { return File.ReadAllBytes(captures[index].path); }
	public byte[] GetScreenshotBinary_Auto(int index) { return File.ReadAllBytes(captures[index].path); }
	public string GetScreenshotPath_Manual(int index) { return captures[index].path; }
	public string GetScreenshotPath_Auto(int index) { return captures[index].path; }
}
