/*
 * Runs a sort popup for a unit list. Opening it sends UI input to the popup layer, picks the
 * date-label wording from a model flag, and one frame later recenters two scrolling grids on the
 * indices saved in PlayerPrefs. Back and search both block input, play the close clip, pop the
 * page history and, once the clip's length has passed, switch to the popped page and restore the
 * footer layer. Search also reads each grid's centered child, saves both indices and broadcasts
 * them to the page's parent as an array, battle type first.
 */
using UnityEngine;
using System.Collections;

public class UnitSortPageController : UIControllerBase
{
    public GameObject Page;
    public Camera   NGUICamera;
    public GameObject SortGroup;
    public GameObject BackButton;
    public GameObject SearchButton;
    public string animation_on_name;
    public string animation_off_name;

    /// <summary>
    /// OnSearchButtonClicked writes these PlayerPrefs keys and PositionFixForLatestSelectedItem
    /// reads them, so both must use the same keys.
    /// </summary>
    const string searchKeySortType = "unit_sort_page.sortType";
    const string searchKeyBattleType = "unit_sort_page.battleType";
 
    public UIGrid UIGridBattleType;
    public UIGrid UIGridSortType;

    public UILabel newestDateLabel;
    public UILabel oldestDateLabel;

	void Awake()
	{
        // Each button is registered only when assigned, and both use the same 0.5f value and sound
        // name.
        if (BackButton != null)
            RegistUIButton(BackButton, "OnBackButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, "close01");
        if (SearchButton != null)
             RegistUIButton(SearchButton, "OnSearchButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, "close01");

	}

    void Start()
    {
    }

    void OnEnable()
    {
        BackButton.SetActive(true);
        this.SetAtlasTexture();

        // Only the popup layer receives input while the page is open, and the close handlers set
        // the mask back to LAYER_NONE.
        if (NGUICamera != null)
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;

        //拡張機能番号によってバトルタイプのソート名称を切り替える
        UnitSortIndicatorModel sortIndicatorModel = DataBase.Instance.GetModel<UnitSortIndicatorModel>();
        // When the model is missing, the labels keep their text and scale from before.
        if (sortIndicatorModel != null)
        {
            if (sortIndicatorModel.unitSortIndicator)
            {
                newestDateLabel.text = "入手が新しい順";
                oldestDateLabel.text = "入手が古い順";

                newestDateLabel.transform.parent.gameObject.transform.localScale = new Vector3(1,1,1);
                oldestDateLabel.transform.parent.gameObject.transform.localScale = new Vector3(1, 1, 1);
            }
            else {
                newestDateLabel.text = "最終ログイン時間が新しい順";
                oldestDateLabel.text = "最終ログイン時間が古い順";

                // The longer login-time wording is shrunk to 0.8, and the other branch sets the
                // scale back to 1, so reopening after the flag changes restores the size.
                newestDateLabel.transform.parent.gameObject.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
                oldestDateLabel.transform.parent.gameObject.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
            }
        }
        StartCoroutine(PositionFixForLatestSelectedItem());
    }

    IEnumerator PositionFixForLatestSelectedItem() {
        // Waits one frame, so the recentering runs after OnEnable has returned and not inside it.
        yield return null;

        if (PlayerPrefs.HasKey(searchKeySortType)) {
            int registedIdx = PlayerPrefs.GetInt(searchKeySortType);
            // A negative stored index skips the recentering for this grid.
            if( registedIdx >=0) {
                // Each child name must hold its index from the seventh character on, so a
                // six-character prefix followed by "3" gives 3. A shorter name or a non-numeric
                // suffix throws here, because this uses int.Parse and not TryParse.
                foreach (Transform t in UIGridSortType.transform) {
                    //そのオブジェクトは何番目か
                    int goIdx = int.Parse(t.gameObject.name.Substring(6));
                    //もし検索タイプの番号が一致したら
                    if (registedIdx == goIdx) {
                        //そのオブジェクトにカメラを動かせ！（順番が逆なので動いているようには見えないが実際は動いている・・）
                        UIGridSortType.GetComponent<CustomUICenterOnChild>().Recenter(t);
                    }
                }
            }
        }

        // Same matching as above, done for the battle-type grid with its own key.
        if (PlayerPrefs.HasKey(searchKeyBattleType)) {
            int registedIdx = PlayerPrefs.GetInt(searchKeyBattleType);
            if( registedIdx >=0) {
                foreach (Transform t in UIGridBattleType.transform) {
                    //そのオブジェクトは何番目か
                    int goIdx = int.Parse(t.gameObject.name.Substring(6));
                    //もし検索タイプの番号が一致したら
                    if (registedIdx == goIdx) {
                        //そのオブジェクトにカメラを動かせ！（順番が逆なので動いているようには見えないが実際は動いている・・）
                        UIGridBattleType.GetComponent<CustomUICenterOnChild>().Recenter(t);
                    }
                }
            }
        }
    }

    void OnDisable()
    {
    }

    public void OnBackButtonClicked()
    {
        // Input is turned off for the whole close animation, so no second click can arrive while
        // it plays.
        if (NGUICamera != null)
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
        BackButton.SetActive(false);
        // Iterating the Animation gives its clips. Only the clip named animation_off_name starts
        // the close, and the loop then breaks. If no clip matches, the back button stays hidden
        // and input stays off.
        foreach (AnimationState state in SortGroup.animation)
        {
            if (state.name == this.animation_off_name)
            {
                SortGroup.animation.Play(this.animation_off_name);
                if (Singleton<CoroutineUtility>.Instance != null)
                {
                    // PopHistory runs once here to get the destination page, and once more in
                    // SwitchPage's completion callback.
                    var nextPage = PageRoot.PopHistory();
                    if (!string.IsNullOrEmpty(nextPage))
                    {
                        // The delay equals the clip length, so the page switch starts only after
                        // the close animation ends.
                        Singleton<CoroutineUtility>.Instance.WaitAndExecute(state.length, () =>
                        {
                            Singleton<PageSwitchManager>.Instance.SwitchPage(
                                nextPage,
                                PageSwitchManager.Effect.None,
                                PageSwitchManager.LoadType.Normal,
                                null, () =>
                                {
                                    PageRoot.PopHistory();
                                });

                            // The footer camera mask and layer are restored right after the page
                            // switch is requested.
                            FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_FOOTERMENU, false);
                            FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
                        });
                    }
                }
                break;
            }
        }
    }

    public void OnSearchButtonClicked()
    {
        if (NGUICamera != null)
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
        BackButton.SetActive(false);
        foreach (AnimationState state in SortGroup.animation)
        {
            if (state.name == this.animation_off_name)
            {
                SortGroup.animation.Play(this.animation_off_name);
                if (Singleton<CoroutineUtility>.Instance != null)
                {
                    // Follows the same close sequence as OnBackButtonClicked, with the search
                    // results added inside the delayed callback.
                    var nextPage = PageRoot.PopHistory();
                    if (!string.IsNullOrEmpty(nextPage))
                    {
                        Singleton<CoroutineUtility>.Instance.WaitAndExecute(state.length, () =>
                        {
                            Singleton<PageSwitchManager>.Instance.SwitchPage(
                                nextPage,
                                PageSwitchManager.Effect.None,
                                PageSwitchManager.LoadType.Normal,
                                null, () =>
                                {
                                    PageRoot.PopHistory();
                                });
                            // true reads the battle grid and false reads the sort grid, whatever
                            // the method's name says.
                            int selectedBattleType = getSelectedBattleType(true);
                            int selectedSortType = getSelectedBattleType(false);
                            
                            // These run inside the delayed callback, so they save the selection as
                            // it stands when the animation ends.
                            PlayerPrefs.SetInt(searchKeySortType, selectedSortType);
                            PlayerPrefs.SetInt(searchKeyBattleType, selectedBattleType);
                            PlayerPrefs.Save();

                            // The receivers get the array in the order battle type, then sort
                            // type.
                            int[] searchType = new int[] {selectedBattleType,selectedSortType};

                            UnitSortIndicatorModel sortIndicator = DataBase.Instance.GetModel<UnitSortIndicatorModel>();
                            // The same flag that chose the label wording in OnEnable chooses which
                            // message name is broadcast.
                            if (sortIndicator != null && sortIndicator.unitSortIndicator)
                            {
                                Page.transform.parent.BroadcastMessage("ExecuteSortMessage", searchType, SendMessageOptions.DontRequireReceiver);
                            }
                            else
                            {
                                Page.transform.parent.BroadcastMessage("ExecuteFriendSortMessage", searchType, SendMessageOptions.DontRequireReceiver);
                            }

                            FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_FOOTERMENU, false);
                            FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
                        });
                    }
                }
                break;
            }
        }
        // This event is posted at once and not after the animation, even when no clip matched.
        Singleton<EventNoticeCenter>.Instance.PostEvent("EventNoticeNativeEscapeCallbackFromUnitSortPage", this, null);
    }

    /// <summary>
    /// Parses the index from the centered child's name, starting at the seventh character. A name
    /// of exactly six characters, or a suffix such as "x", fails TryParse and returns 0. A name
    /// shorter than six characters throws in Substring.
    /// </summary>
    int getSelectedBattleType(bool battleType) {
       
        //それぞれのセンターゲームオブジェクトを取得
        GameObject centerObject = battleType ?
            UIGridBattleType.GetComponent<CustomUICenterOnChild>().centeredObject.gameObject :
            UIGridSortType.GetComponent<CustomUICenterOnChild>().centeredObject.gameObject;

        //ソンイブのそれぞれの名前から数値を抜き出して返す。
        int outIdx = 0;
        string ApparentNumberText = centerObject.name.Substring(6);
        var tryParse = int.TryParse(ApparentNumberText, out outIdx);
        if (!tryParse)
        {
            // The log shows outIdx, which TryParse has already set to 0, and not the text that
            // failed to parse.
            Debug.LogWarning("getSelectedBattleType : " + outIdx + " unvalid game object name");
            outIdx = 0;
        }
        return outIdx;
    }
}
