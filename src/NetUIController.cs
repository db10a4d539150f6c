/*
 * Switches the network overlays (download, error, loading, in-page loading, fade and web view) on
 * and off by activating their GameObjects, and the loading and fade overlays also play clips on
 * their background panels. SetNetUIActive acts at once and returns the affected object. Activate
 * and Deactivate do the same for the loading, in-page loading and fade overlays, but call back
 * once the clip has finished. Hiding a faded overlay plays the fade-in clip first and deactivates
 * the object only after the clip's length, timed through CoroutineUtility. OnEnable reapplies the
 * stored Type, and OnDisable resets it to None, so a re-enabled controller hides the overlays that
 * None covers.
 */
using UnityEngine;
using System;

/*!	NetUIController class.

	All Net relation UI, download, loading, error popup, board on desktop include in this class
*/
public class NetUIController : UIControllerBase {
	public enum NetUIType {
		None,
		Download_Type,	//!<-ダウンロードUI型	DownloadUI
		Error_Type,		//!<-エラーメッセージUI型
		Loading_Type,	//!<-待機UI型( 白くフェードインしてロードしているやつ)	LoadingUI / LoadingBGPanel
		InPageLoading_Type,	//!<-WebViewのロードUI型
		Fade_Type,	//!<-白くフェードインするだけ fadeUI / FadeBGPanel
		Webview_Type,	//!<-BOARDUI型	WebviewUI
	}

	public GameObject DownloadUI;
	public GameObject DownloadBGPanel;
	public GameObject ErrorUI;
	public GameObject LoadingUI;
	public GameObject InPageLoadingUI;
	public UIPanel LoadingBGPanel;
	public GameObject FadeUI;
	public UIPanel FadeBGPanel;
	public GameObject WebviewUI;
	public NetUIType Type = NetUIType.None;

	/// <summary>
	/// Clip names looked up on LoadingBGPanel and FadeBGPanel: fade_out is played when an overlay
	/// is shown and fade_in when it is hidden. If a panel has no clip of that name, the overlay is
	/// switched without animation.
	/// </summary>
	public string FadeOutAnimationName = "fade_out";
	public string FadeInAnimationName = "fade_in";

	/// <summary>
	/// Passed as the active flag when OnEnable applies Type. With Type None it has no effect,
	/// because that branch ignores the flag.
	/// </summary>
	public bool StartActive = true;

	void Awake()
	{
		if( DownloadUI == null || ErrorUI == null || LoadingUI == null || InPageLoadingUI == null) {
			Debug.LogError("Net UI is not set!");
		}
		if( LoadingBGPanel == null) {
			Debug.LogError("Loading bg panel is not set!");
		}
	}

	void OnEnable()
	{
		SetFont( this.gameObject);
		SetAtlasTexture();
		SetNetUIActive(Type, StartActive);
	}

	/*!	@brief OnDisable
		UITypeをNoneにする
	 */
	void OnDisable()
	{
		Type = NetUIType.None;
	}

	//! @brief Is ErrorPopup display
	public bool ErrorPopUpState()
	{
		return ErrorUI.activeSelf;
	}

	/*!	@brief Set net UI Active
		@param [in] type Enable GameObject of type View
		@param [in] active bool enable
		@return Enabled net UI
	*/
	public GameObject SetNetUIActive(NetUIType type, bool active=true)
	{
		switch( type) {
			// None ignores the active argument and always hides the download, error, loading,
			// in-page loading and fade overlays. The web view is left as it is, and after the
			// break the method returns null.
			case NetUIType.None:
				SetNetUIActive( NetUIType.Download_Type, false);
				SetNetUIActive( NetUIType.Error_Type, false);
				SetNetUIActive( NetUIType.Loading_Type, false);
				SetNetUIActive( NetUIType.InPageLoading_Type, false);
				SetNetUIActive( NetUIType.Fade_Type, false);
				break;
			case NetUIType.Download_Type:
				if(active){
					DownloadUI.SetActive(true);
				}else{
					DownloadUI.SetActive(false);
				}
				return DownloadUI;
			case NetUIType.Error_Type:
				ErrorUI.SetActive(active);
				return ErrorUI;
			case NetUIType.Loading_Type:
				// Showing reapplies fonts before activation, then plays the fade_out clip on the
				// background panel if the panel has a state of that name.
				if(active) {
					SetFont( this.gameObject);
					LoadingUI.SetActive(true);
					foreach( AnimationState state in LoadingBGPanel.animation) {
						if(state.name == FadeOutAnimationName) {
							LoadingBGPanel.animation.Play( FadeOutAnimationName);
						}
					}
					return LoadingUI;
				} else {
					// Hiding an overlay that is already inactive returns at once, so the fade clip
					// is not played again.
					if(!LoadingUI.activeSelf){
						return LoadingUI;
					}
					foreach( AnimationState state in LoadingBGPanel.animation) {
						if(state.name == FadeInAnimationName) {
							// The object is deactivated only after state.length seconds, so the
							// caller gets LoadingUI back while it is still active; for example, a
							// 0.5 s clip keeps it active for about half a second.
							LoadingBGPanel.animation.Play( FadeInAnimationName);

							if(Singleton<CoroutineUtility>.Instance != null) {
								Singleton<CoroutineUtility>.Instance.WaitAndExecute( state.length, () => {
									LoadingUI.SetActive(false);
								});
							}
							return LoadingUI;
						}
					}
					// Reached only when no state matches FadeInAnimationName, so the overlay is
					// hidden immediately.
					LoadingUI.SetActive(false);
					return LoadingUI;
				}
			case NetUIType.InPageLoading_Type:
				if(active) {
					InPageLoadingUI.SetActive(true);
					return InPageLoadingUI;
				} else {
					if(!InPageLoadingUI.activeSelf){
						return InPageLoadingUI;
					}
					InPageLoadingUI.SetActive(false);
					return InPageLoadingUI;
				}
			// Same show and hide flow as Loading_Type, applied to FadeUI and FadeBGPanel, except
			// that fonts are not reapplied when showing.
			case NetUIType.Fade_Type:
				if(active){
					FadeUI.SetActive(true);
					foreach( AnimationState state in FadeBGPanel.animation) {
						if(state.name == FadeOutAnimationName) {
							FadeBGPanel.animation.Play( FadeOutAnimationName);
						}
					}
					return FadeUI;
				} else {
					if(!FadeUI.activeSelf){
						return FadeUI;
					}
					foreach( AnimationState state in FadeBGPanel.animation) {
						if(state.name == FadeInAnimationName) {
							FadeBGPanel.animation.Play( FadeInAnimationName);
							
							if(Singleton<CoroutineUtility>.Instance != null) {
								Singleton<CoroutineUtility>.Instance.WaitAndExecute( state.length, () => {
									FadeUI.SetActive(false);
								});
							}
							return FadeUI;
						}
					}
					FadeUI.SetActive(false);
					return FadeUI;
				}
			case NetUIType.Webview_Type:
				WebviewUI.SetActive(active);
				return WebviewUI;
		}
		return null;
	}

	//! @brief 指定したネットUIがアクティブかどうかを返す
	public bool IsNetUIActive(NetUIType type) {
		// Loading and fade count as active only when their background panel is enabled and fully
		// opaque, not merely when the GameObject is active; a panel at alpha 0.5 partway through
		// its clip reports false.
		switch( type) {
        case NetUIType.None:
            return false;
        case NetUIType.Download_Type:
            return DownloadUI.activeSelf;
        case NetUIType.Error_Type:
            return ErrorUI.activeSelf;
        case NetUIType.Loading_Type:
            if(LoadingBGPanel.enabled && LoadingBGPanel.alpha >= 1.0f) {
				return true;
			}
			return false;
        case NetUIType.InPageLoading_Type:
			return InPageLoadingUI.activeSelf;
        case NetUIType.Fade_Type:
            if(FadeBGPanel.enabled && FadeBGPanel.alpha >= 1.0f) {
    			return true;
    		}
			return false;
        case NetUIType.Webview_Type:
			return WebviewUI.activeSelf;
        default:
			return false;
        }
	}


	//! アクティブとアニメーションがそれぞれ終わったら呼ばれるコールバックを指定できるActivate
	public void Activate( NetUIType type, System.Action onFinish)
	{
		// Wraps onFinish so callers may pass null. Every supported branch below calls finish
		// exactly once, while unsupported types only log and never call it.
		System.Action finish = () => {
			if(onFinish != null) {
				onFinish();
			}
		};

		switch( type) {
		case NetUIType.Loading_Type:
			SetFont( this.gameObject);
			this.LoadingUI.SetActive( true);
			foreach( AnimationState state in LoadingBGPanel.animation) {
				if(state.name == FadeOutAnimationName) {
					LoadingBGPanel.animation.Play( FadeOutAnimationName);
					// The callback waits 0.2 s beyond the clip length, so with a 1.0 s fade_out
					// clip onFinish runs after 1.2 s.
					Singleton<CoroutineUtility>.Instance.WaitAndExecute( state.length + 0.2f, () => {
						finish();
					});
					return;
				}
			}
			finish();
			Debug.LogWarning( "no animation for fade out");
			break;
		case NetUIType.InPageLoading_Type:
			this.InPageLoadingUI.SetActive( true);
			finish();
			break;
		case NetUIType.Fade_Type:
			this.FadeUI.SetActive( true);
			foreach( AnimationState state in FadeBGPanel.animation) {
				if(state.name == FadeOutAnimationName) {
					FadeBGPanel.animation.Play( FadeOutAnimationName);
					Singleton<CoroutineUtility>.Instance.WaitAndExecute( state.length + 0.2f, () => {
						finish();
					});
					return;
				}
			}
			finish();
			Debug.LogWarning( "no animation for fade out");
			break;
		default:
			Debug.LogWarning( "unsupported type: " + type);
			break;
		}
	}

	//! アクティブとアニメーションがそれぞれ終わったら呼ばれるコールバックを指定できるDeactivate
	public void Deactivate( NetUIType type, System.Action onFinish)
	{
		System.Action finish = () => {
			if(onFinish != null) {
				onFinish();
			}
		};
		switch( type) {
		case NetUIType.Loading_Type:
			// An overlay that is already hidden finishes immediately without playing fade_in.
			if(!this.LoadingUI.activeSelf) {
				finish();
				return;
			}
			foreach( AnimationState state in LoadingBGPanel.animation) {
				if(state.name == FadeInAnimationName) {
					LoadingBGPanel.animation.Play( FadeInAnimationName);
					// Unlike Activate, no extra 0.2 s is added here: deactivation and onFinish
					// happen together once the clip length has passed.
					Singleton<CoroutineUtility>.Instance.WaitAndExecute( state.length, () => {
						this.LoadingUI.SetActive( false);
						finish();
					});
					return;
				}
			}
			// With no fade_in state, the overlay is hidden at once and onFinish is called right away.
			this.LoadingUI.SetActive( false);
			finish();
			Debug.LogWarning( "no animation for fade in");
			break;
		// In-page loading has no clip, so it is hidden and finished at once.
		case NetUIType.InPageLoading_Type:
			this.InPageLoadingUI.SetActive( false);
			finish();
			break;
		// Mirrors the loading branch, applied to FadeUI and FadeBGPanel.
		case NetUIType.Fade_Type:
			if(!this.FadeUI.activeSelf) {
				finish();
				return;
			}
			foreach( AnimationState state in FadeBGPanel.animation) {
				if(state.name == FadeInAnimationName) {
					FadeBGPanel.animation.Play( FadeInAnimationName);
					Singleton<CoroutineUtility>.Instance.WaitAndExecute( state.length, () => {
						this.FadeUI.SetActive( false);
						finish();
					});
					return;
				}
			}
			this.FadeUI.SetActive( false);
			finish();
			Debug.LogWarning( "no animation for fade in");
			break;
		default:
			Debug.LogWarning( "unsupported type: " + type);
			break;
		}
	}

}	// NetUIController class
