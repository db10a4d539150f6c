/*
 * Base for UI screens that binds button components to handler methods, restores atlas textures and
 * replaces label fonts. RegistUIButton defers setup by one frame and uses registReserveList as a
 * guard, so calling UnregistUIButton in that frame cancels it. InitializeButton attaches or reuses
 * the message and tap-sound components. SetAtlasTexture fills atlasMap lazily from sprites under
 * the parent. SetFont swaps each label's font by name through the FontModel list, falling back to
 * a shiftJis bitmap font.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class UIControllerBase : MonoBehaviour
{
	private const float RegistUIButtonDelayTime = 1f;
	private Dictionary<string, UIAtlas> atlasMap;

	/// <summary>
	/// Instance IDs of buttons waiting for deferred setup; whether an ID is still present when the
	/// wait ends decides if setup runs. Within this class, entries are removed only by
	/// UnregistUIButton.
	/// </summary>
	protected HashSet<int> registReserveList = new HashSet<int>();

	private UIFont shiftJisFont;

	public virtual void SetUIInput(bool b)
	{
	}

	protected void RegistUIButtonWithoutDelay(GameObject button, string functionName, UIButtonMessage.Trigger trigger = UIButtonMessage.Trigger.OnClick, float WaitTime = 0f, string audioSeName = null)
	{
		// Configures at once, bypassing the frame wait and the reserve list, so UnregistUIButton
		// cannot cancel it; its WaitTime defaults to 0 instead of 0.5.
		InitializeButton(button, gameObject, functionName, trigger, WaitTime, audioSeName);
	}

	protected void RegistUIButton(GameObject button, string functionName, UIButtonMessage.Trigger trigger = UIButtonMessage.Trigger.OnClick, float WaitTime = 0.5f, string audioSeName = null)
	{
		RegistUIButton(button, gameObject, functionName, trigger, WaitTime, audioSeName);
	}

	//リストによるボタン登録。1フレーム待ってから設定する
	protected void RegistUIButton(GameObject button, GameObject receiver, string functionName, UIButtonMessage.Trigger trigger = UIButtonMessage.Trigger.OnClick, float WaitTime = 0.5f, string audioSeName = null)
	{	
		// Recording the ID before the wait lets UnregistUIButton, called within that frame, stop
		// the deferred InitializeButton.
		registReserveList.Add(button.GetInstanceID());
		
		//1フレーム待ってから有効化ボタンを把握してガードチェックに入る
		Singleton<CoroutineUtility>.Instance.WaitOneFrame(() => 
		{
			//遅延処理後にハイライト削除、またはUnRegistで削除されたものが有効化されないようにガード
			if(registReserveList.Contains(button.GetInstanceID()))
			{
				InitializeButton(button, receiver, functionName, trigger, WaitTime, audioSeName);
			}
		});
	}	
	
	//ボタンのデータ設定
	private void InitializeButton(GameObject button, GameObject receiver, string functionName, UIButtonMessage.Trigger trigger = UIButtonMessage.Trigger.OnClick, float WaitTime = 0.5f, string audioSeName = null)
	{
		// Unity's null comparison also matches a button destroyed during the one-frame wait, so
		// that case returns without changes.
		if (button == null)
		{
			return;
		}

		// An existing component is reused, so registering again overwrites the target and handler
		// instead of stacking components.
		UICustomButtonMessage script = button.GetComponent<UICustomButtonMessage>();
		if (script == null)
		{
			script = button.AddComponent<UICustomButtonMessage>();
		}

		script.target = receiver;
		script.functionName = functionName;
		script.trigger = trigger;
		script.WaitTime = WaitTime;

		//ボタンタップのサウンドを設定
		CustomUIPlaySound customUIPlaySound = button.GetComponent<CustomUIPlaySound>();
		if (customUIPlaySound == null)
		{
			customUIPlaySound = button.AddComponent<CustomUIPlaySound>();
		}
		//リソースから持ってくる
        SoundManager manager = Singleton<SoundManager>.Instance;
        customUIPlaySound.volume = manager.VOLUME.SE;
        if (audioSeName == null)
        {
            audioSeName = "push01";
        }

        // With no sound name the "push01" entry is looked up; an unknown name leaves audioClip as
        // it was.
        int index = manager.SE_list.IndexOf(audioSeName);
		if( index >= 0)
        {
            customUIPlaySound.audioClip = manager.SE[index];
        }
	}

	// ボタンにメッセージコンポーネントを追加する
	protected UIButtonMessage RegistUIButtonAdditive(GameObject button, string functionName, UIButtonMessage.Trigger trigger = UIButtonMessage.Trigger.OnClick, float waitTime = 0.5f)
	{
		return RegistUIButtonAdditive(button, gameObject, functionName, trigger, waitTime);
	}

	protected UIButtonMessage RegistUIButtonAdditive(GameObject button, GameObject receiver, string functionName, UIButtonMessage.Trigger trigger = UIButtonMessage.Trigger.OnClick, float waitTime = 0.5f)
	{
		// This always adds a new component, so repeated calls stack several handlers on one
		// button, and no tap sound is attached.
		UICustomButtonMessage script = button.AddComponent<UICustomButtonMessage>();
		script.target = receiver;
		script.functionName = functionName;
		script.trigger = trigger;
		script.WaitTime = waitTime;
		return script;
	}

	// UIButtonMessageによる登録方法
	protected UIButtonMessage RegistLegacyUIButton(GameObject button, string functionName, UIButtonMessage.Trigger trigger = UIButtonMessage.Trigger.OnClick)
	{
		return RegistLegacyUIButton(button, gameObject, functionName, trigger);
	}

	protected UIButtonMessage RegistLegacyUIButton(GameObject button, GameObject receiver, string functionName, UIButtonMessage.Trigger trigger = UIButtonMessage.Trigger.OnClick)
	{
		UIButtonMessage script = button.GetComponent<UIButtonMessage>();
		if (script == null)
		{
			script = button.AddComponent<UIButtonMessage>();
		}
		
		script.target = receiver;
		script.functionName = functionName;
		script.trigger = trigger;
		return script;
	}

	protected void UnregistUIButton(GameObject button)
	{
		registReserveList.Remove(button.GetInstanceID());
		
		// GetComponent<UIButtonMessage> also matches UICustomButtonMessage, which the additive
		// overloads show is a subclass; only one component is destroyed, so extra stacked handlers
		// and CustomUIPlaySound remain.
		UIButtonMessage script = button.GetComponent<UIButtonMessage>();
		if (script != null)
		{
			Destroy(script);
		}
	}

	/// <summary>
	/// ローカル保存している画像を張り付ける
	/// </summary>
	protected void SetAtlasTexture()
	{
		//Dictionaryを作り直すためにクリア
		atlasMap = null;

		List<TextureModel> list = TextureListModel.GetTextureModelList();
		foreach(TextureModel model in list)
		{
			if(model.Category == "atlas")
			{
				UIAtlas uiAtlas = GetTargetAtlas(model.Name);

				//なぜか忠実にしていても、材質がAtlasから結びついていないことがあるので、その際にセットする
				if(uiAtlas != null && uiAtlas.spriteMaterial.mainTexture == null)
				{
					uiAtlas.spriteMaterial.mainTexture = model.Texture as Texture;
				}
			}
		}
	}

	/// <summary>
	/// 該当するアトラスを取ってくる
	/// </summary>
	protected UIAtlas GetTargetAtlas(string fileName)
	{
		// Example: "ui_main.png" becomes "ui_main", which matches the atlas name used as the key.
		string atlasName = fileName.Replace(".png", string.Empty);
				
		if(atlasMap == null)
		{
			MakeAtlasMap();
		}
		
		//辞書から引っ張る
		if(atlasMap.ContainsKey (atlasName))
		{
			return atlasMap[atlasName];
		}
		
		return null;
	}
	
	/// <summary>
	/// アトラスのDictionaryのタネ作り
	/// </summary>
	private void MakeAtlasMap()
	{
		atlasMap =new Dictionary<string, UIAtlas> ();

		// Searching from the parent lets sprites in sibling objects contribute atlases; with no
		// parent, the controller's own subtree is searched.
		Transform tr = transform.parent == null ? transform : transform.parent;
		
		UISprite[] instances = tr.GetComponentsInChildren<UISprite>(true);
		foreach(UISprite script in instances)
		{
			//getprefabだと取ってこれないので、アトラスがnullでないものを取得
			if(script.atlas==null)
			{
				continue;
			}			
			
			// Indexer assignment means a repeated atlas name overwrites the earlier entry instead
			// of throwing.
			atlasMap[script.atlas.name] = script.atlas;
			
		}
	}

	protected void SetFont(GameObject parent)
	{
		FontModel model = Singleton<DataBase>.Instance.GetModel<FontModel>();
		// The shiftJis font is loaded once and serves as the fallback font.
		if(shiftJisFont == null)
		{
			shiftJisFont = Resources.Load<UIFont>("BMFont/shiftJis");
		}
		
		UILabel[] labels = parent.GetComponentsInChildren<UILabel>(true);
		if( labels.Length > 0)
		{
			foreach( UILabel label in labels)
			{				
				UIFont font = label.font;
				// fontOriginName keeps the last non-shiftJis font name, so after a fallback swap a
				// later call can still look up the intended font.
				if(font.name != "shiftJis")
				{
					label.fontOriginName = font.name;
				}
				
				// When a FontModel exists, the name lookup below overrides this choice.
				if(font.dynamicFont == null)
				{
					label.font = shiftJisFont;
				}
				else
				{
					label.font = font;
				}
				if(model != null && label.fontOriginName != null)
				{
					label.font = getUiFont(label.fontOriginName);
				}
			}
		}
		
		// Same steps as for UILabel, repeated for gradient labels.
		UIGradientLabel[] gradientLabels = parent.GetComponentsInChildren<UIGradientLabel>(true);
		if( gradientLabels.Length > 0)
		{
			foreach( UIGradientLabel label in gradientLabels)
			{				
				UIFont font = label.font;
				if(font.name != "shiftJis")
				{
					label.fontOriginName = font.name;
				}
				
				if(font.dynamicFont == null)
				{
					label.font = shiftJisFont;
				}
				else
				{
					label.font = font;
				}
				if(model != null && label.fontOriginName != null)
				{
					label.font = getUiFont(label.fontOriginName);
				}
			}			
		}
	}
	
	/// <summary>
	/// Linear name search over the FontModel's font objects, falling back to shiftJisFont when
	/// there is no model or no match.
	/// </summary>
	private UIFont getUiFont(string fontName)
	{
		FontModel model = Singleton<DataBase>.Instance.GetModel<FontModel>();
		if(model == null)
		{
			return shiftJisFont;
		}
		
		foreach(GameObject obj in model.fontObjList)
		{
			UIFont font = obj.GetComponent<UIFont>();	
			if(font.name == fontName)
			{
				return font;
			}
		}
		return shiftJisFont;
	}
}
