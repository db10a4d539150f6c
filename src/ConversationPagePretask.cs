using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads what the lines of the stored conversation (SerifListModel, fetched by the page that
/// switches here) show and play: backgrounds, characters, faces, items, music, sounds, voices.
/// </summary>
public class ConversationPagePretask : ConnectionTask
{
	// false keeps the textures loaded before this page.
	protected bool unloadPreviousTextures = true;

	public ConversationPagePretask()
	{
	}

	public override void OnStartConnection()
	{
		if (!unloadPreviousTextures) {
			SetUnloadTextureAll(false);
		}
		AddTextureList("atlas", new List<string> { "conversation_page.png" }, false);
		Init();
	}

	/// <summary>
	/// Queues the assets of every line of the stored conversation.
	/// </summary>
	protected virtual void Init()
	{
		SerifListModel list = Singleton<DataBase>.Instance.GetModel<SerifListModel>();
		if (list != null && list.serifList != null && list.serifList.Length > 0) {
			addTextures(list, 0, list.serifList.Length - 1);
		}
	}

	/// <summary>
	/// Queues the assets of the lines from index start to end, both included.
	/// </summary>
	protected void addTextures(SerifListModel list, int start, int end)
	{
		var background = new HashSet<string>();
		var full = new HashSet<string>();
		var face = new HashSet<string>();
		var materia = new HashSet<string>();
		var evolution = new HashSet<string>();
		var pentagram = new HashSet<string>();
		var bgm = new HashSet<string>();
		var se = new HashSet<string>();
		var voice = new HashSet<string>();
		for (int i = Mathf.Max(start, 0); i <= end && i < list.serifList.Length; i++) {
			SerifDetailModel line = list.serifList[i];
			addName(background, line.backgroundImg, ".jpg");
			foreach (string img in new[] { line.charaLeftImg, line.charaLeftBehindImg, line.charaMiddleImg, line.charaRightImg, line.charaRightBehindImg }) {
				// Items are named "materia_x", "evolutionmaterial_x" or "pentagram_x", as the page reads them.
				if (string.IsNullOrEmpty(img)) continue;
				string rest = img.Substring(img.IndexOf("_") + 1);
				if (img.StartsWith("materia_")) addName(materia, rest, ".jpg");
				else if (img.StartsWith("evolutionmaterial_")) addName(evolution, rest, ".jpg");
				else if (img.StartsWith("pentagram_")) addName(pentagram, rest, ".png");
				else addName(full, img, ".png");
			}
			foreach (string img in new[] { line.charaLeftFaceImg, line.charaLeftBehindFaceImg, line.charaMiddleFaceImg, line.charaRightFaceImg, line.charaRightBehindFaceImg }) {
				addName(face, img, ".png");
			}
			addName(bgm, line.bgm, "");
			addName(se, line.se, "");
			addName(voice, line.voice, "");
		}
		AddTextureList("background", new List<string>(background), false);
		AddTextureList("unit/full", new List<string>(full), false);
		AddTextureList("unit/face", new List<string>(face), false);
		AddTextureList("item/material", new List<string>(materia), false);
		AddTextureList("item/evolution/material", new List<string>(evolution), false);
		AddTextureList("item/pentagram", new List<string>(pentagram), false);
		AddAssetbundleList("bgm", new List<string>(bgm), false, false);
		AddAssetbundleList("story_se", new List<string>(se), false, false);
		AddAssetbundleList("story_voice", new List<string>(voice), false, false);
	}

	private static void addName(HashSet<string> names, string name, string extension)
	{
		if (!string.IsNullOrEmpty(name)) names.Add(name + extension);
	}
}
