/*
 * Shows the leader or the friend skill of a party in one shared title label and one shared
 * statement label, chosen by LeaderState. Each of the four text setters stores its text and
 * updates the labels only when its side is the one on show.
 */
using System;
using UnityEngine;


[Serializable]
public class PartySelectionGroup
{
	public UIToggle LeaderSkill;
	public UIToggle FriendSkill;

	public UILabel SkillTitleLabel;
	public UILabel SkillStatementLabel;

	public GameObject Frame;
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

	[HideInInspector]
	public bool LeaderState
	{
		get
		{
			return _leaderState;
		}
		set
		{
			// The toggles are read when LeaderState is set, so they must already hold their new
			// values. If either one is on, Frame grows to full size in 0.3 s and shows the chosen
			// side. Otherwise Frame's X scale shrinks to 0.
			_leaderState = value;

            // 同時にクリックはできないのでスキル2種のツールチップ挙動はこれでいける
			if (LeaderSkill.value || FriendSkill.value)
			{
				TweenScale.Begin(Frame, 0.3f, Vector3.one);
				
				if (value) // if true(leader selected)
				{
					SkillTitleLabel.text = LeaderSkillTitleString;
					SkillStatementLabel.text = LeaderSkillStatementString;
				}
				else
				{
					SkillTitleLabel.text = FriendSkillTitleString;
					SkillStatementLabel.text = FriendSkillStatementString;
				}
			}
			else
			{
				TweenScale.Begin(Frame, 0.3f, new Vector3(0f, 1f, 1f));
			}
		}
	}
	#endregion
}
