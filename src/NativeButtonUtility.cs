/*
 * Handles the escape (back) key for one registered object and action. setEscape disarms the
 * handler at once, stores the new pair after 0.5 s and re-arms it after another 0.5 s. Update runs
 * the action on a key-down only when no page switch is under way, no other run is in progress, the
 * handler is armed and the key was not down on the previous frame. Registration is cleared after
 * each run, so setEscape must be called again before the next one.
 */
using UnityEngine;

public class NativeButtonUtility : Singleton<NativeButtonUtility>
{
    public enum buttonType
    {
        Escape,
            Home,
            Menu,
    }

    private bool _isWorking; //ボタン処理進行中フラグ
    private bool _isRegisted; //ボタン処理登録中フラグ
    private bool _isBtnPutting; //ボタン押下中フラグ

    private GameObject _escapeEventSender; //イベント感知用オブジェクト
    private System.Action _escapeEvent; //エスケープキー押下時実行関数
    
    public void setEscape( GameObject sender, System.Action escapeExecFunc )
    {
        // Registering the same pair again returns early, so the handler is not disarmed and given
        // a new one-second delay.
        if( sender == _escapeEventSender && escapeExecFunc == _escapeEvent ) return;

        // Overlapping setEscape calls each run their own delays, so whichever delayed step runs
        // last decides the stored pair and the armed state.
        _isRegisted = false;

        CoroutineUtility.Instance.WaitAndExecute( 0.5f, delegate() {

            _escapeEventSender = sender;
            _escapeEvent = escapeExecFunc;

            CoroutineUtility.Instance.WaitAndExecute( 0.5f, delegate() {

                _isRegisted = true;
            } );
        } );

    }

    // Update is called once per frame
    void Update()
    {
        if( Singleton<PageSwitchManager>.Instance.IsPageSwitching() ) return; //ページ遷移中は何もしない

        if( Input.GetKeyDown( KeyCode.Escape ) ) {

            if( commonRunChecker() ) {
                escapeProcessor();
            }
            // Set only on the frame with a key-down and cleared on any other frame.
            _isBtnPutting = true;
        } else {
            _isBtnPutting = false;
        }
    }

    //共通の押下前チェック
    private bool commonRunChecker() {

        if( _isWorking ) return false; //処理が重複していたら抜ける
        if( !_isRegisted ) return false; //ボタンが無効化中は抜ける
        if( _isBtnPutting ) return false; //ボタンがすでに押されていたら抜ける
        return true;
    }

    //エスケープキー押下時実行関数
    private void escapeProcessor(){

        if( _escapeEventSender == null ) return;
        if( _escapeEvent == null ) return;

        _isWorking = true;

        // The action runs only if the sender is active, but the registration is cleared either
        // way.
        if( _escapeEventSender.activeSelf ) {
            _escapeEvent();
        }
        _escapeEventSender = null;
        _escapeEvent = null;

        _isWorking = false;
    }

    public void removeEscapeEvent() {
        _escapeEventSender = null;
        _escapeEvent = null;
    }

}
