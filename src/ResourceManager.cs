/*
 * Loads JSON text tables from Resources under Text/Japanese and serves strings by key.
 * ResourceManager wraps one ResourceTextManager: Awake fills the common table, and the
 * Load*TextRes methods replace the single local table for each scene. Quiz text is parsed into a
 * static JSONObject. Lookups return a "text key not found" message instead of null when a key is
 * missing.
 */
using UnityEngine;
using System.Collections.Generic;
using Boomlagoon.JSON;

public class ResourceManager : Singleton<ResourceManager>
{
	ResourceTextManager mTextMgr = new ResourceTextManager();
	
	public ResourceManager() {
	}
	
	/// <summary>共通テキストを取得する</summary>
	/// <returns>テキスト</returns>
	public string GetCommonText(string key){
		string text;
		// TryGetValue leaves text null on a miss, which the check below turns into a visible
		// placeholder, e.g. key "A" gives "text key not found : A".
		mTextMgr.CommonText.TryGetValue(key, out text);
		if (text == null) {
			text = "text key not found : " + key;
		}
		return text;
	}

	/// <summary>ローカルテキストを取得する</summary>
	/// <returns>テキスト</returns>
	public string GetLocalText(string key){
		string text;
		mTextMgr.LocalText.TryGetValue(key, out text);
		if (text == null) {
			text = "text key not found : " + key;
		}
		return text;
	}

	/// <summary>テストテキストを読み込む</summary>
	public bool LoadTestTextRes(){
		return mTextMgr.LoadLocalTextRes("Test");
	}

	/// <summary>ガチャテキストを読み込む</summary>
	public bool LoadGachaTextRes(){
		return mTextMgr.LoadLocalTextRes("Gacha");
	}
	
	public bool LoadQuizTextRes(){
		return mTextMgr.loadQuizTextResource("Quiz");
	}
	
	public Dictionary<string,string> LoadLocalTextRes(string name){
		return mTextMgr.loadTextResource(name);
	}
	
	/// <summary>
	/// テキストリソースから文字列を読み込む
	/// </summary>
	public string GetResourceText(string fileName){
		return mTextMgr.GetResourceText(fileName);
	}
	
    void Awake()
    {
		mTextMgr.LoadCommonTextRes();
	}
}
public class ResourceTextManager
{
	public Dictionary<string, string> CommonText
	{
		get;
		private set;
	}
	public Dictionary<string, string> LocalText
	{
		get;
		private set;
	}

	public static JSONObject QuizText
	{
		get;
		private set;
	}
	
	public ResourceTextManager()
	{
		this.CommonText = new Dictionary<string, string>();
		this.LocalText = new Dictionary<string, string>();
	}
	
	public bool LoadCommonTextRes()
	{
		this.CommonText = this.loadTextResource("Common");
		return this.CommonText.Count != 0;
	}
	
	public bool LoadLocalTextRes(string scene)
	{
		// Replaces the local table rather than merging, so keys from the scene file loaded before
		// are no longer found.
		this.LocalText = this.loadTextResource(scene);
		return this.LocalText.Count != 0;
	}
	
	public Dictionary<string,string> loadTextResource(string filename)
	{
		Dictionary<string,string> dic = new Dictionary<string, string>();
		string reslut = this.GetResourceText(filename);
		
		JSONObject json = JSONObject.Parse(reslut);
		// On a parse failure the error is logged and an empty table is returned, so the Load
		// methods above report false.
		if(json == null)
		{
			Debug.LogError("[ResourceManager] Json Parse Error\n" + filename);
			return dic;
		}
		foreach(KeyValuePair<string, JSONValue> item in json)
		{
			dic.Add(item.Key, (string)item.Value);
		}
		return dic;
	}
	
	public bool loadQuizTextResource(string filename){
		string result = GetResourceText(filename);
		// Returns true whatever the parse gives; QuizText is static, so the latest load is shared
		// by every ResourceTextManager.
		QuizText = JSONObject.Parse(result);
		return true;
	}
	
	public string GetResourceText(string fileName){
		string textRootPath = "Text";
		string language = "Japanese";
		string path = textRootPath+"/"+language+"/"+fileName;
		TextAsset textAsset = (TextAsset)Resources.Load(path,typeof(TextAsset));
		return textAsset.text;
	}
}
