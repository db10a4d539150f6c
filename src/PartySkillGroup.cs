/*
 * Shows leader or friend skill text in shared labels, as the selection group does. It also puts
 * both skill titles on their buttons, switches the colliders of the three buttons together and
 * fades the sprites and labels under SpriteLabelParentObject.
 */
using System;
using UnityEngine;


[Serializable]
public class PartySkillGroup
{
	public UILabel LeaderSkillLabel;
	public UILabel FriendSkillLabel;

	public UIToggle LeaderSkill;
	public UIToggle FriendSkill;

	public UILabel SkillTitleLabel;
	public UILabel SkillStatementLabel;
	public UISprite LeaderSkillSprite;
	public UISprite FriendSkillSprite;

	public GameObject Frame;
	public GameObject SpriteLabelParentObject;
	public GameObject CloseButton;

	// 開いたスキル項目情報を格納する変数
	[HideInInspector] public int CachedPageSettings;

	#region フィールド
	[HideInInspector] private string _leaderSkillTitle;
	private string _leaderSkillStatement;
	private string _friendSkillTitle;
	private string _friendSkillStatement;
	
	private bool _leaderState;
	#endregion

	#region プロパティ
	///<summary>スキル説明文</summary>
	
	[HideInInspector]
	public string LeaderSkillTitleString
	{
		get
		{
			return _leaderSkillTitle;
		}
		set
		{
			_leaderSkillTitle = value;
			if (LeaderState)
				SkillTitleLabel.text = value;
		}
	}

	[HideInInspector]
	public string LeaderSkillStatementString
	{
		get
		{
			return _leaderSkillStatement;
		}
		set
		{
			_leaderSkillStatement = value;
			if (LeaderState)
				SkillStatementLabel.text = value;
		}
	}

	[HideInInspector]
	public string FriendSkillTitleString
	{
		get
		{
			return _friendSkillTitle;
		}
		set
		{
			_friendSkillTitle = value;
			if (!LeaderState)
				SkillTitleLabel.text = value;
		}
	}

	[HideInInspector]
	public string FriendSkillStatementString
	{
		get
		{
			return _friendSkillStatement;
		}
		set
		{
			_friendSkillStatement = value;
			if (!LeaderState)
				SkillStatementLabel.text = value;
		}
	}

	// スキル名ラベルにリーダースキル・フレンドスキルのタイトルを入れる
	[HideInInspector]
	public bool LeaderState
	{
		get
		{
			return _leaderState;
		}
		// Changing the side refreshes the two button labels and the shared labels.
		set
		{
			// The text setters write only their own side's shared label and never the button
			// labels, so new titles appear on the buttons only after LeaderState is set again.
			_leaderState = value;
			LeaderSkillLabel.text = LeaderSkillTitleString;
			FriendSkillLabel.text = FriendSkillTitleString;
			SkillTitleLabel.text = value ? LeaderSkillTitleString : FriendSkillTitleString;
			SkillStatementLabel.text = value ? LeaderSkillStatementString : FriendSkillStatementString;
		}
	}
	#endregion

	public void EnableSkillGroupClick(bool enabled)
	{
		var LeaderSkill_Collider = LeaderSkill.GetComponent<BoxCollider>();
		// One chained assignment gives the close button and both toggles the same collider state.
		CloseButton.GetComponent<BoxCollider>().enabled =
			LeaderSkill_Collider.enabled =
				FriendSkill.GetComponent<BoxCollider>().enabled = enabled;
	}

	public void SetAlphaAnimation(bool appear)
	{
		// Passing true makes GetComponentsInChildren include the parent itself and inactive
		// children. Objects without a TweenAlpha are skipped, and a fade-out also skips any tween
		// that is still playing.
		foreach (var spl in SpriteLabelParentObject.GetComponentsInChildren<Transform>(true))
		{
			var tween = spl.gameObject.GetComponent<TweenAlpha>();
			if (tween == null || (!appear && tween.enabled))
				continue;

			// The duration is set on the existing tween and passed to Begin. Then the 0-to-1 or
			// 1-to-0 range and a zero delay are set before Play.
			tween.duration = 0.5f;
			tween = UITweener.Begin<TweenAlpha>(spl.gameObject, tween.duration);
			if (appear)
			{
				tween.from = 0f;
				tween.to = 1f;
			}
			else
			{
				tween.from = 1f;
				tween.to = 0f;
			}
			tween.delay = 0f;
			tween.Play();
		}
	}
}
