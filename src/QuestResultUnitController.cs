/*
 * Shows one party unit on the quest result screen: its art, level label and an experience bar
 * animated from the level before the quest to the level after. Init picks the frame, loads the
 * matching art and draws the starting state. StartAnimation chains one-second iTween tweens, one
 * per level gained, through OncomplateExpSlider and then runs the callback. ForceFinishAnimation
 * jumps to the end state and clears `_isPlayingAnimation`, which makes any pending tween callbacks
 * return early. A negative beforeExp or beforeLevel means there is nothing to animate.
 */
using UnityEngine;
using System;
using System.Collections;

public class QuestResultUnitController : MonoBehaviour
{
	public GameObject pivot;			// プレイヤー表示ルート

	public UILabel levelLabel;			// プレイヤーレベル

	public UISprite background;			// 顔枠

	public UISlider expSlider;			// 経験値スライダー

	public GameObject upIcon;			// 矢印アイコン

	public UILabel upExpLabel;			// 獲得経験値の表示

	public UILabel maxLabel;

	private UnitEffectModel _model;						// ユニットモデル

	private int _currentLevel = 0;					// 演出表示時の所持プレイヤーレベル;

	private bool _isPlayingAnimation = false;

	private Action _onFinishAnimation = null;

	private GameObject _player = null;					// プレイヤーモデルオブジェクト

	// 空判定
	private bool _isEmpty = false;
	/// <summary>
	/// Reflects the last Init; it stays false when the party list has no non-null entry.
	/// </summary>
	public bool IsEmpty()
	{
		return this._isEmpty;
	}

	public int GetUnitMasterId()
	{
		// Init must run first, because `_model` is only set there.
		return this._model.unitMstId;

	}

	public void Init( BattleDataModel battle, UnitEffectModel unit )
	{
		_model = unit;

		// 顔枠の背景をフレンドかどうかで切り替え
		background.spriteName = unit.isPartnerUnit ? "02lv_bg_friend" : "02lv_bg";

		GameObject asset = null;
		// The art comes from the first party entry whose master and data ids both match the unit;
		// with no match, no art is added.
		foreach( var li in battle.partyUnit )
		{
			if( li == null ) continue;

			// Set on every non-null entry, and true when the result unit has master id 0.
			this._isEmpty = ( unit.unitMstId == 0 );

			//マスターIDとデータIDが一致したユニットの絵を読み込む
			if( ( unit.unitMstId == li.unitMstId ) && 
						( unit.unitDataId == li.unitDataId ) )
			{
				asset = AssetbundleListModel.getAssetBundle<GameObject>( li.category, li.name );
				break;
			}
		}

		if( null != asset )
		{
			//プレイヤー表示を反映
			Transform friendParent = pivot.transform;
			_player = GameObjectUtility.AddChild( pivot, asset, friendParent );
			GameObjectUtility.Reset( _player );

			UIControllerUtility.SimplifyUnitObject(_player, true);
		}

		// 現在経験値等の反映
		if( unit.beforeExp < 0 || unit.beforeLevel < 0 )
		{
			if(_model.unitLevel == _model.unitLevelMax)
			{
				maxLabel.enabled = true;
			}

			// Renders, for example, as "[ffd11b]12[-]" on one line and "/50" below it.
			levelLabel.text = "[ffd11b]" + unit.unitLevel.ToString() + "[-]\n/" + unit.unitLevelMax;


			expSlider.value = 1f;
		}
		else
		{
			levelLabel.text =
				"[ffd11b]" + _model.beforeLevel.ToString() + "[-]\n/" + _model.unitLevelMax;


			// The bar starts at the before-quest level, and ComputeExpPt measures against
			// `_currentLevel`.
			_currentLevel = _model.beforeLevel;

			expSlider.value = this.ComputeExpPt( unit, 0 );
		}
	}

	private float ComputeExpPt( UnitEffectModel unit, int exp )
	{
		// Returns the share of the current level's span reached after adding exp. With 100 needed
		// for the current level, 250 for the next, beforeExpRaw 160 and exp 30, the result is
		// (160+30-100)/150 = 0.6; a gain that crosses a level gives more than 1.
		int NextRank = _currentLevel+1;

		int NextExpRaw = this.GetExpByRankLevel( unit.unitLevelRank, NextRank );
		int CurrentExpRaw = this.GetExpByRankLevel( unit.unitLevelRank, _currentLevel );

		// 対象ランク間に必要な経験値
		// 次までの経験値 - 今までの経験値
		int tagRankExp = NextExpRaw - CurrentExpRaw;

		// 該当するランク間で獲得した経験値
		// 今までの経験値 + 獲得した経験値 - 今までの経験値
		int gainRankExp = unit.beforeExpRaw + exp - CurrentExpRaw;

		// 獲得した割合
		float rankExpPt = (float)gainRankExp / (float)tagRankExp;

		return rankExpPt;
	}


	//クエストリザルトのキャラクター、顔枠に経験値計算用
	private int GetExpByRankLevel( int rank, int level )
	{
		var masterData = Singleton<DataBase>.Instance.GetModel<LevelMstListModel>();
		if (masterData != null)
		{
			return masterData.GetExpByRankLevel(rank, level);
		}
		// Without level master data every threshold is 0.
		return 0;
	}

	public void StartAnimation(Action callback)
	{
		// レベルが不正なら演出無し
		if (_model.beforeExp < 0 || _model.beforeLevel < 0)
		{
			// In this case the callback is not stored and is never called.
			return;
		}

		_onFinishAnimation = callback;

		_isPlayingAnimation = true;

		InitExpSlider();
	}

	/// <summary>
	/// 勝利ボイスの再生
	/// </summary>
	public void PlayWinVoice()
	{
		if (this._player != null && this._player.GetComponentInChildren<UnitVoice>() != null)
		{
			this._player.GetComponentInChildren<UnitVoice>().PlayWinVoice();
		}
	}

	public void StopWinVoice()
	{
		if (this._player != null && this._player.GetComponentInChildren<UnitVoice>() != null)
		{
			this._player.GetComponentInChildren<UnitVoice>().StopWinVoice();
		}
	}

	public bool VoiceIsPlaying()
	{
		if (this._player != null && this._player.GetComponentInChildren<UnitVoice>() != null)
		{
			return this._player.GetComponentInChildren<UnitVoice>().IsPlaying();
		}
		return false;
	}


	private void InitExpSlider()
	{
		_currentLevel = _model.beforeLevel;
		levelLabel.text =
			"[ffd11b]" + _currentLevel.ToString() + "[-]\n/" + _model.unitLevelMax;

		if (_currentLevel == _model.unitLevelMax)
		{
			//レベルマックスの座布団
			maxLabel.enabled = true;
		}

		// On a level-up the current bar first fills to 1; otherwise a single tween runs from the
		// old fraction to the new one.
		if (_model.beforeLevel < _model.unitLevel)
		{
			ChangeExpSlider(this.ComputeExpPt(_model, 0), 1f);
		}
		else
		{
			ChangeExpSlider(this.ComputeExpPt(_model, 0),
							this.ComputeExpPt(_model, _model.unitGainExp + _model.unitGainExpBoost));
		}
	}

	private void ChangeExpSlider(float startValue, float endValue)
	{
		if (!_isPlayingAnimation)
		{
			return;
		}

		string animationName = "ChangeUnitExpSlider" + _model.unitDataId;

		// The tween is named per unitDataId, so restarting it stops only this unit's previous
		// tween.
		iTween.StopByName(animationName);
		Hashtable hashTable = new Hashtable();
		hashTable["name"] = animationName;
		hashTable["from"] = startValue;
		hashTable["to"] = endValue;
		hashTable["time"] = 1.0f;
		hashTable["onupdate"] = "OnupdateExpSlider";
		hashTable["oncomplete"] = "OncomplateExpSlider";
		iTween.ValueTo(gameObject, hashTable);
	}

	private void OnupdateExpSlider(float value)
	{
		if (!_isPlayingAnimation)
		{
			return;
		}

		expSlider.value = value;
	}

	private void OncomplateExpSlider()
	{
		if (!_isPlayingAnimation)
		{
			return;
		}

		// Going from level 3 to 5 runs three tweens: fill at level 3, 0 to 1 at level 4, then 0 to
		// the final fraction at level 5. Only the last one reaches this branch and runs the
		// callback.
		if (_currentLevel == _model.unitLevel)
		{
			if (_currentLevel == _model.unitLevelMax)
			{
				maxLabel.enabled = true;
				expSlider.value = 1f;
			}
			else
			{
				expSlider.value = this.ComputeExpPt(_model, _model.unitGainExp + _model.unitGainExpBoost);
			}

			//レベルアップしない場合
			if (_model.beforeLevel == _model.unitLevel)
			{
				// 経験値ゲイン表示
				upExpLabel.text = string.Format("+{0}", _model.unitGainExp + _model.unitGainExpBoost);
				upExpLabel.gameObject.SetActive(true);
			}

			if (_onFinishAnimation != null)
			{
				_onFinishAnimation();
			}
		}
		else
		{
			// Each completed level advances the label and shows the up arrow before the next tween
			// starts from an empty bar.
			_currentLevel += 1;
			levelLabel.text =
				"[ffd11b]" + _currentLevel.ToString() + "[-]\n/" + _model.unitLevelMax;
			upIcon.SetActive(true);

			//ゲージを溜めなおす
			if (_currentLevel < _model.unitLevel)
			{
				ChangeExpSlider(0f, 1f);
			}
			else
			{
				ChangeExpSlider(0f,
								this.ComputeExpPt(_model, _model.unitGainExp + _model.unitGainExpBoost));

			}
		}
	}

	/// <summary>
	/// 強制的にアニメーションを終了する
	/// </summary>
	public void ForceFinishAnimation()
	{
		// Stops every iTween on this object. It does not run `_onFinishAnimation`, so a caller
		// that forces the finish handles completion itself.
		iTween.Stop( gameObject );

		if ( _model.unitLevel == _model.unitLevelMax )
		{
			maxLabel.enabled = true;

			expSlider.value = 1f;
		}
		else
		{
			// At max level the bar is simply full; otherwise the final fraction is computed at the
			// reached level.
			_currentLevel = _model.unitLevel;

			expSlider.value = this.ComputeExpPt( _model, _model.unitGainExp + _model.unitGainExpBoost);
		}

		// 常に色を固定化
		levelLabel.text = "[ffd11b]" + _model.unitLevel.ToString() + "[-]\n/" + _model.unitLevelMax;

		// レベルアップしない場合
		if ( _model.beforeLevel == _model.unitLevel )
		{
			upExpLabel.text = string.Format("+{0}", _model.unitGainExp + _model.unitGainExpBoost);
			upExpLabel.gameObject.SetActive( true );
		}
		else
		{
			upIcon.SetActive( true );
		}

		// 演出中フラグ解除
		_isPlayingAnimation = false;
	}
}
