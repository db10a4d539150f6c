/*
 * Prepares an object for a fade-in tween and starts an animation from a chosen point at a chosen
 * speed.
 */
using UnityEngine;

/// <summary>
/// アニメーション・演出系ユーティリティクラス
/// </summary>
public class MyAnimationUtility
{
    public MyAnimationUtility()
    {
    }

    /// <summary>
    /// 指定オブジェクトにアルファアニメーションを設定する
    /// </summary>
    /// <param name="go"></param>
    public static void SetTweenAlpha( GameObject go ) {

        // Unity's Destroy takes effect at the end of the frame, so the old and the new TweenAlpha
        // both exist until then.
        if( go.GetComponent<TweenAlpha>() ) {
            GameObject.Destroy( go.GetComponent<TweenAlpha>() );
        }

        TweenAlpha tween = go.AddComponent<TweenAlpha>();
        // The tween is left disabled, runs once from 0 to 1, and the sprite or label starts at
        // alpha 0, so the object stays hidden until the tween is enabled.
        tween.enabled = false;
        tween.from = 0.0f;
        tween.to = 1.0f;
        tween.style = UITweener.Style.Once;

        if( go.GetComponent<UISprite>() ) {
            go.GetComponent<UISprite>().alpha = 0.0f;
        }
        else if( go.GetComponent<UILabel>() ) {
            go.GetComponent<UILabel>().alpha = 0.0f; 
        }
    }

    public static void PlayAnimation ( GameObject go, string animName, float normTime = 0.0f, float speed = 1.0f) {

        // Position and speed are set on the named state before Play is called.
        go.animation[animName].normalizedTime = normTime;
        go.animation[animName].speed = speed;
        go.GetComponent<Animation>().Play();
    }
}
