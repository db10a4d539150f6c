using System.Collections;
using System.Reflection;
using UnityEngine;
using NativePlugin;

/// <summary>
/// The object the first scene held: sets up the managers and the net UI, signs in and opens the
/// title page, as the game's re-login paths do.
/// </summary>
public class GameStart : MonoBehaviour
{
	IEnumerator Start()
	{
		// The start object stays for the whole run; the first scene's root goes when main_scene loads.
		DontDestroyOnLoad(gameObject);
		// The title's login button resumes the tutorial through the scene's TutorialDebugMode.
		gameObject.AddComponent<TutorialDebugMode>();
		new GameObject("first_scene").AddComponent<SceneRoot>();
		PageSwitchManager pageSwitch = Singleton<PageSwitchManager>.Instance;
		createNetUI(pageSwitch);
		foreach (MonoBehaviour manager in new MonoBehaviour[] { Singleton<ConnectionTaskManager>.Instance, Singleton<DataBase>.Instance, Singleton<SoundManager>.Instance, Singleton<TutorialManager>.Instance, Singleton<TimeManager>.Instance })
		{
			Debug.Log("GameStart: " + manager.name);
		}

		// The Java side answers by SendMessage to the object named "NativePlugin".
		GameObject plugin = new GameObject("NativePlugin");
		DontDestroyOnLoad(plugin);
		NativeInterfacePlugin native = plugin.AddComponent<NativeInterfacePlugin>();
		native.UIController = Singleton<LoginManager>.Instance.gameObject;
		native.PurchaseController = Singleton<PurchaseManager>.Instance.gameObject;
		NativeInterfacePlugin.SetApplicationHost(APIConfig.WEB_SERVER_URL);
		NativeInterfacePlugin.InitPlugin();

		// The managers run their Start before the first switch is asked for.
		yield return null;
		Singleton<LoginManager>.Instance.AddLoginOnFinishCallBack(OnFinishLogin);
		Singleton<LoginManager>.Instance.Login();
	}

	void OnFinishLogin()
	{
		Singleton<ConnectionTaskManager>.Instance.ResetReceiveEvent();
		Singleton<PageSwitchManager>.Instance.SwitchScene("main_scene", "login_page", PageSwitchManager.Effect.Loading, new LoginPagePretask(true));
	}

	// The net UI prefab of the first scene: overlays, error dialog and download screen, their
	// parts, and the fade clips the loading and fade panels play.
	void createNetUI(PageSwitchManager pageSwitch)
	{
		GameObject root = new GameObject("NetUI");
		root.SetActive(false);
		root.transform.parent = pageSwitch.transform;
		UIFont font = new GameObject("font").AddComponent<UIFont>();
		font.dynamicFont = new Font();
		font.transform.parent = root.transform;
		NetUIController ui = fill(root.AddComponent<NetUIController>(), font);
		fill(ui.ErrorUI.AddComponent<NetUIErrorController>(), font);
		NetUIProgressController progress = fill(ui.DownloadUI.AddComponent<NetUIProgressController>(), font);
		// The last letter's loop, which the download screen reads when a load ends.
		progress.LastLetterAnimation.AddComponent<Animation>().AddClip(new AnimationClip { length = 1f }, "10gAnimation");
		// The web view window: frame, loader and the plug-in's view object.
		fill(ui.WebviewUI.AddComponent<WebviewUIController>(), font).BGPanel.gameObject.AddComponent<Animation>();
		fill(ui.WebviewUI.AddComponent<WebviewLoader>(), font).DefaultWebviewObject.AddComponent<WebViewObject>();
		foreach (UIPanel panel in new UIPanel[] { ui.LoadingBGPanel, ui.FadeBGPanel })
		{
			Animation anim = panel.gameObject.AddComponent<Animation>();
			anim.AddClip(new AnimationClip { length = 0.3f }, ui.FadeOutAnimationName);
			anim.AddClip(new AnimationClip { length = 0.3f }, ui.FadeInAnimationName);
		}
		pageSwitch.NetUICon = ui;
		pageSwitch.ErrorUI = ui.ErrorUI;
		pageSwitch.DownloadUI = ui.DownloadUI;
		root.SetActive(true);
	}

	// Each unset object or component field of the controller gets a hidden child holding it.
	static T fill<T>(T controller, UIFont font) where T : MonoBehaviour
	{
		foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			if (field.GetValue(controller) != null || (field.FieldType != typeof(GameObject) && !typeof(Component).IsAssignableFrom(field.FieldType))) continue;
			GameObject go = new GameObject(field.Name);
			go.transform.parent = controller.transform;
			go.SetActive(false);
			object value = field.FieldType == typeof(GameObject) ? (object)go : go.AddComponent(field.FieldType);
			if (value is UILabel) ((UILabel)value).font = font;
			field.SetValue(controller, value);
		}
		return controller;
	}
}
