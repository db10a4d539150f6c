/*
 * Fills a unit status panel (level, cost, attribute, ATK/DEF/HP and a name line) from a
 * PartyUnitModel, and recomputes a partner unit's stats from its master growth data. The first
 * Update with _init false calls Init, which clears the labels, writes them through UpdateStatus,
 * picks the attack caption from battleType and sets the name line according to showType. Base
 * labels show absolute values in white. Change labels show the difference from the origin values
 * in green or red, and OnChangeStatus switches which set is visible. CorrectUnitStatus writes a
 * new level and new stats into the model, but the labels change only when UpdateStatus runs again
 * through Init, UpdateCorrectStatus or UpdateOriginStatus.
 */
using UnityEngine;
using System;

/// <summary>
/// ユニット情報を表示するスクリプト
/// </summary>
public class UnitStatusBaseController : MonoBehaviour
{
    /// <summary>
    /// These are hex colours used inside NGUI [RRGGBB]...[-] label markup: white for unchanged,
    /// green for gains and red for losses.
    /// </summary>
    private const string COLOR_NONE = "FFFFFF";
    private const string COLOR_UP = "4AC11A";
    private const string COLOR_DOWN = "9F0101";
    /// <summary>
    /// These are the viewType values for OnChangeStatus; any value other than 1 shows the change
    /// labels.
    /// </summary>
    private const int VIEW_TYPE_BASE = 1;
    private const int VIEW_TYPE_CHANGE = 2;

    /// <summary>
    /// Marked Serializable so the label groups can be assigned in the Unity inspector.
    /// </summary>
    [System.Serializable]
    public class BaseStatusContents
    {
        public UILabel ATKNum;
        public UILabel DEFNum;
        public UILabel HPNum;
    }

    [System.Serializable]
    public class ChangeStatusContents
    {
        public UILabel ATKNum;
        public UILabel DEFNum;
        public UILabel HPNum;
    }

    /// <summary>
    /// The order matters, because RefreshNameType steps through these by their int values and wraps
    /// from LimitBreakLevel back to Name.
    /// </summary>
    public enum ShowNameType
    {
        Name,
        JobName,
        TeamName,
        LimitBreakLevel,
    }
    //ーーーーーーーーーーーーーーーーーーーーーーーーーーーーーーー

    public UILabel LvNum;
    public UILabel CostNum;
    public UILabel UnitAtrribute;
    public UILabel Name;

    public UnitStatusBaseController.BaseStatusContents BaseStatus;
    public UnitStatusBaseController.ChangeStatusContents ChangeStatus;

    public float timer = 0;
    public PartyUnitModel model;
    /// <summary>
    /// Setting this back to false makes the next Update call Init again.
    /// </summary>
    public bool _init = false;

    public ShowNameType showType;

    /// <summary>
    /// Indexed by model.attribute - 1, so the array covers attribute values 1 to 10; a value of 0
    /// or less means no attribute is shown.
    /// </summary>
    private string[] attributeString = new string[]{ "火", "水", "風", "光", "闇" , "焔","零","嵐","天","獄"};

	void Awake ()
    {
	}

	/// <summary>
	/// 更新
	/// </summary>
	void Update ()
    {
        if (_init == false)
        {
            // Because Init runs from Update, a model assigned before that frame is drawn one frame
            // later.
            Init();
        }
	}

    /// <summary>
    /// ユニットの情報を設定
    /// </summary>
    public void Init()
    {
        // Set before any other work, so if Init throws it is not retried on later frames.
        _init = true;
        // With a null model only Clear runs, which leaves the panel blank; Name and the attack
        // caption are not touched.
        Clear();
        if (model != null)
        {
            UpdateStatus();
            // For a partner unit that is already corrected, UpdateCorrectStatus redraws the same
            // values and keeps isCorrected true.
            if (model.isPartnerUnit == 1)
            {
                if (model.isCorrected == true)
                {
                    UpdateCorrectStatus();
                }
            }

            // Uses the same mapping as UpdateStatus, but without the null check on UnitAtrribute.
            if (model.attribute > 0)
            {
                UnitAtrribute.text = attributeString[model.attribute - 1];
            }
            else
            {
                UnitAtrribute.text = string.Empty;
            }

            // The path is relative to this object; if the child is missing, the caption is left
            // unchanged.
            Transform attackLabel = transform.Find("Status/Label_ATK");
            if (attackLabel != null)
            {
                if (model.battleType == 4)
                {
                    attackLabel.gameObject.GetComponent<UILabel>().text = "回復力";
                }
                else
                {
                    attackLabel.gameObject.GetComponent<UILabel>().text = "攻撃力";
                }
            }

            SetName();
        }
    }
    /// <summary>
    /// ユニット名 等セットする
    /// </summary>
    public void SetName()
    {
        // A null model or a null jobName blanks Name for every showType, including Name itself.
        if (model == null || model.jobName == null)
        {
            if(Name != null)
            {
                Name.text = string.Empty;
            }
            return;
        }

        if (Name == null) return;

        switch (showType)
        {
            case ShowNameType.Name:
                Name.text = string.Format("[4AC11A]{0}[-]", model.shortName);
                break;
            case ShowNameType.LimitBreakLevel:
                // Shown only when jobName is non-empty; for example, limitBreakLevel 3 gives "限界突破
                // 3" in white.
                Name.text = model.jobName.Length > 0 ? string.Format("[FFFFFF]限界突破 {0}[-]", model.limitBreakLevel) : string.Empty;
                break;
            case ShowNameType.TeamName:
                Name.text = string.Format("[FFFFFF]{0}[-]", model.teamName);
                break;
            case ShowNameType.JobName:
                Name.text = string.Format("[FFFFFF]{0}[-]", model.jobName);
                break;
        }
    }

    public void SetNameType(ShowNameType showType_)
    {
        // RepeatIndex wraps the value into 0..3, so an input of 5 becomes JobName (5 mod 4 = 1).
        showType = (ShowNameType)NGUIMath.RepeatIndex((int)showType_, Enum.GetNames(typeof(ShowNameType)).Length);
        SetName();
    }

    public void RefreshNameType()
    {
        // Advances to the next type, for example LimitBreakLevel (3) + 1 = 4, which wraps to Name
        // (0).
        showType = (ShowNameType)NGUIMath.RepeatIndex((int)showType + 1, Enum.GetNames(typeof(ShowNameType)).Length);
        SetName();
    }

    /// <summary>
    /// ステータスが変動した場合の処理
    /// </summary>
    public void UpdateCorrectStatus()
    {
        // UpdateCorrectStatus and UpdateOriginStatus draw the same model values and differ only in
        // the flag they leave set.
        UpdateStatus();
        model.isCorrected = true;
    }

    public void UpdateOriginStatus()
    {
        UpdateStatus();
        model.isCorrected = false;
    }

    /// <summary>
    /// Requires a non-null model; each label is checked on its own, so panels may leave any of them
    /// unassigned.
    /// </summary>
    private void UpdateStatus()
    {
        if (LvNum != null)
            LvNum.text = model.unitLevel.ToString();
        if (CostNum != null)
            CostNum.text = model.deckCost.ToString();
        if (UnitAtrribute != null)
        {
            if (model.attribute > 0)
            {
                UnitAtrribute.text = attributeString[model.attribute - 1];
            }
            else
            {
                UnitAtrribute.text = string.Empty;
            }
        }

        if (BaseStatus.ATKNum != null)
            BaseStatus.ATKNum.text = string.Format("[{0}]{1}[-]", COLOR_NONE, model.attack);
        if (BaseStatus.DEFNum != null)
            BaseStatus.DEFNum.text = string.Format("[{0}]{1}[-]", COLOR_NONE, model.defense);
        if (BaseStatus.HPNum != null)
            BaseStatus.HPNum.text = string.Format("[{0}]{1}[-]", COLOR_NONE, model.hp);
        // Change labels compare the origin* stats with the current stats, which CorrectUnitStatus
        // may have overwritten.
        if (ChangeStatus.ATKNum != null)
            ChangeStatus.ATKNum.text = GetChangeStatusString(model.originAttack, model.attack);
        if (ChangeStatus.DEFNum != null)
            ChangeStatus.DEFNum.text = GetChangeStatusString(model.originDefense, model.defense);
        if (ChangeStatus.HPNum != null)
            ChangeStatus.HPNum.text = GetChangeStatusString(model.originHp, model.hp);
    }

    /// <summary>
    /// For example, base 100 and change 120 gives a green "+20", and base 120 and change 100 gives
    /// a red "-20". Equal values show the value itself in white, not 0.
    /// </summary>
    private string GetChangeStatusString(int baseStatus, int changeStatus)
    {
        if (baseStatus < changeStatus)
        {
            return string.Format("[{0}]+{1}[-]", COLOR_UP, (changeStatus - baseStatus));
        }
        else if (baseStatus > changeStatus)
        {
            return string.Format("[{0}]-{1}[-]", COLOR_DOWN, (baseStatus - changeStatus));
        }
        else
        {
            return string.Format("[{0}]{1}[-]", COLOR_NONE, changeStatus);
        }
    }

    /// <summary>
    /// 現状ステータスと変動後ステータスを表示切替
    /// </summary>
    public void OnChangeStatus(int viewType)
    {
        // Does nothing when model is null or unitDataId is 0, so the current visibility stays as
        // it is.
        if (model != null)
        {
            if (model.unitDataId != 0)
            {
                // VIEW_TYPE_BASE shows the absolute values; any other value, including
                // VIEW_TYPE_CHANGE, shows the differences.
                if (viewType == VIEW_TYPE_BASE)
                {
                    if (BaseStatus.ATKNum != null)
                        BaseStatus.ATKNum.gameObject.SetActive(true);
                    if (BaseStatus.DEFNum != null)
                        BaseStatus.DEFNum.gameObject.SetActive(true);
                    if (BaseStatus.HPNum != null)
                        BaseStatus.HPNum.gameObject.SetActive(true);

                    if (ChangeStatus.ATKNum != null)
                        ChangeStatus.ATKNum.gameObject.SetActive(false);
                    if (ChangeStatus.DEFNum != null)
                        ChangeStatus.DEFNum.gameObject.SetActive(false);
                    if (ChangeStatus.HPNum != null)
                        ChangeStatus.HPNum.gameObject.SetActive(false);
                }
                else
                {
                    if (BaseStatus.ATKNum != null)
                        BaseStatus.ATKNum.gameObject.SetActive(false);
                    if (BaseStatus.DEFNum != null)
                        BaseStatus.DEFNum.gameObject.SetActive(false);
                    if (BaseStatus.HPNum != null)
                        BaseStatus.HPNum.gameObject.SetActive(false);

                    if (ChangeStatus.ATKNum != null)
                        ChangeStatus.ATKNum.gameObject.SetActive(true);
                    if (ChangeStatus.DEFNum != null)
                        ChangeStatus.DEFNum.gameObject.SetActive(true);
                    if (ChangeStatus.HPNum != null)
                        ChangeStatus.HPNum.gameObject.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// ステータス情報をクリアする
    /// </summary>
    private void Clear()
    {
        // Clears texts only; visibility, Name and the attack caption are left as they are.
        if (LvNum != null)
            LvNum.text = string.Empty;
        if (CostNum != null)
            CostNum.text = string.Empty;
        if (UnitAtrribute != null)
            UnitAtrribute.text = string.Empty;

        if (BaseStatus.ATKNum != null)
            BaseStatus.ATKNum.text = string.Empty;
        if (BaseStatus.DEFNum != null)
            BaseStatus.DEFNum.text = string.Empty;
        if (BaseStatus.HPNum != null)
            BaseStatus.HPNum.text = string.Empty;

        if (ChangeStatus.ATKNum != null)
            ChangeStatus.ATKNum.text = string.Empty;
        if (ChangeStatus.DEFNum != null)
            ChangeStatus.DEFNum.text = string.Empty;
        if (ChangeStatus.HPNum != null)
            ChangeStatus.HPNum.text = string.Empty;
    }

    /// <summary>
    /// ユニットのステータスを補正
    /// </summary>
    /// <param name="leaderUnitLevel"></param>
    public void CorrectUnitStatus(int leaderUnitLevel)
    {
        // Overwrites the model's level and stats in place and leaves the origin* fields untouched,
        // so the change labels then show the difference. Requires model.unitStatusMst and does not
        // redraw.
        model.unitLevel = leaderUnitLevel;
        model.attack = CorrectPartnerUnitAttackState(leaderUnitLevel, model.unitStatusMst.defaultAttack, model.unitStatusMst.maxAttack, model.unitStatusMst.addAttack, model.unitStatusMst.growthLimitLevel, model.unitStatusMst.growthFactor, model.limitBreakLevel);
        model.defense = CorrectPartnerUnitDefenseState(leaderUnitLevel, model.unitStatusMst.defaultDefense, model.unitStatusMst.maxDefense, model.unitStatusMst.addDefense, model.unitStatusMst.growthLimitLevel, model.unitStatusMst.growthFactor, model.limitBreakLevel);
        model.hp = CorrectPartnerUnitHpState(leaderUnitLevel, model.unitStatusMst.defaultHp, model.unitStatusMst.maxHp, model.unitStatusMst.addHp, model.unitStatusMst.growthLimitLevel, model.unitStatusMst.growthFactor, model.limitBreakLevel);
    }

    private int CorrectPartnerUnitAttackState(int leaderUnitLevel, int defaultAttack, int maxAttack, int addAttack, int limitLevel, double factor, int limitBreakLevel)
    {
        // The result is already floored, so the cast to int only changes its type.
        float exp = CalcCorrectStatus(defaultAttack, maxAttack, addAttack, leaderUnitLevel, limitLevel, factor, limitBreakLevel);

        return (int)exp;
    }

    private int CorrectPartnerUnitDefenseState(int leaderUnitLevel, int defaultDefense, int maxDefense, int addDefense, int limitLevel, double factor, int limitBreakLevel)
    {
        float def = CalcCorrectStatus(defaultDefense, maxDefense, addDefense, leaderUnitLevel, limitLevel, factor, limitBreakLevel);
        
        return (int)def;
    }

    private int CorrectPartnerUnitHpState(int leaderUnitLevel, int defaultHp, int maxHp, int addHp, int limitLevel, double factor, int limitBreakLevel)
    {
        float Hp = CalcCorrectStatus(defaultHp, maxHp, addHp, leaderUnitLevel, limitLevel, factor, limitBreakLevel);
        return (int)Hp;
    }

    /// <summary>
    /// At currentLevel 1 this gives minStatus, and at limitLevel it gives maxStatus plus addStatus
    /// for each limit-break level. For example, min 100, max 500, add 10, level 50, limit 99,
    /// factor 1 and limit break 2 gives 400 * (49/98) + 100 + 20 = 320.
    /// </summary>
    private float CalcCorrectStatus(int minStatus, int maxStatus, int addStatus, int currentLevel, int limitLevel, double factor, int limitBreakLevel)
    {
        // The (float) cast keeps the level ratio from truncating to 0. limitLevel must be above 1
        // because the ratio divides by limitLevel - 1, and levels beyond limitLevel give values
        // above maxStatus, since nothing clamps them.
        float exp = ((maxStatus - minStatus) * Mathf.Pow((currentLevel - 1) / (float)(limitLevel - 1), (float)factor)) + minStatus + (addStatus * limitBreakLevel);
        return Mathf.Floor(exp);
    }
}
