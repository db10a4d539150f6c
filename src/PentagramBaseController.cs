/*
 * Draws one ability node of the pentagram. Update runs Init once, and OnDisable clears the flag so
 * re-enabling redraws it. Init sizes the image, picks the on or off sprite and the glow effect
 * from the ability status, moves the node to the model's position, and can tint it dark. Init then
 * sets the local rotation to the inverse of the grandparent's, so the node stays upright while the
 * pentagram turns; this needs a parent and a grandparent even when model is null.
 */
using UnityEngine;
using System;


/*----------------------------------------------------------
	[PentagramBaseController]

	ペンタグラム

-----------------------------------------------------------*/
public class PentagramBaseController : MonoBehaviour
{
	/*----------------------------------------------------------
		[パブリック変数]

	-----------------------------------------------------------*/
	public UISprite Img;				// 画像

	public GameObject Effect;			// エフェクト用画像

	public UserAbilityDetailModel model;// ユーザースキル


	public int size = 0;				// スキルのレベル図鑑あたりで使用


	public bool black = false;

	// 初期化が終わった時
	public bool _init = false;

	/*----------------------------------------------------------
		Update関数		: 更新

		param			: なし

		ret				: なし

	-----------------------------------------------------------*/
	void Update()
	{
		if (!_init)
		{
			Init();
		}
	}

	/// <summary>
	/// Clearing the flag makes the next Update after re-enabling redraw the node from the current
	/// model.
	/// </summary>
	void OnDisable()
	{
		// 遷移し直しの際には初期化を実行する
		this._init = false;
	}

	/*----------------------------------------------------------
		Init関数		: 初期化

		param			: なし

		ret				: なし

	-----------------------------------------------------------*/
	public void Init()
	{
		_init = true;
		if (model != null)
		{
			// The "btn_red" ability is drawn larger, at 146 pixels, with a matching effect sprite;
			// every other ability goes back to 110, while the effect keeps its size.
			if (model.abilityImg.Equals("btn_red"))
			{
				Img.width = 146;
				Img.height = 146;
				Effect.GetComponent<UISprite>().width = 146;
				Effect.GetComponent<UISprite>().height = 146;
				Effect.GetComponent<UISprite>().spriteName = "enable_btn_red";
			}
			else
			{
				//スキルを通常サイズに戻す
				Img.width = 110;
				Img.height = 110;
			}

			//獲得してるなら
			if (model.status == 1)
			{
				// Sprite names are the ability image plus a suffix: status 1 gives "_on" with the
				// effect, status 2 gives "_on" without it, and any other status gives "_off".
				Img.spriteName = model.abilityImg + "_on";
				Effect.SetActive(true);
			}
			//獲得済みだけど装備してない
			else if (model.status == 2)
			{
				Img.spriteName = model.abilityImg + "_on";
				Effect.SetActive(false);
			}
			//表示されてはいるけど、獲得してないなら
			else
			{
				Img.spriteName = model.abilityImg + "_off";
				Effect.SetActive(false);
			}

			//スキルの位置を移動
			transform.localPosition = new Vector3(model.positionx, model.positiony, 0f);

			//ペンタ全体の背景となるブラックペンタの表示
			if (black)
			{
				// Multiplies the sprite colour down to 20% brightness so the node reads as the
				// dark background pentagram.
				this.Img.color = new Color(0.2f, 0.2f, 0.2f);
			}
		}
		//スキルの表示が横向きにならないように調整
		transform.localRotation = Quaternion.Inverse(transform.parent.parent.localRotation);
	}
}
