/*
 * Shows a popup with one unit's name, cost and skill texts when a long-press passes in the pressed
 * object, and hides it again when the back button is pressed. Awake wires the back button to
 * OnBackBtnClicked. OnLongPressWithSender hands the sender to SetLabelData, which reads the
 * UnitBaseController's PartyModel into the labels and then activates Container. Closing
 * deactivates Container, sets the camera's event mask to the 2D popup layer, re-enables the
 * sender's button message and moves the footer menu back to its own layer.
 */
using UnityEngine;

public class UnitSkillWindowBaseController : UIControllerBase
{
    public
        GameObject BackButton;

    public UILabel UnitName;                    //ユニット名
    public UILabel UnitCost;                    //ユニットのコスト情報
    public UILabel UnitMateria;                 //ユニットのマテリア情報

    public UILabel OugiNameLabel;               //奥義のスキル名
    public UILabel OugiStatementLabel;          //奥義のスキル説明文

    public UILabel LeaderSkillNameLabel;        //リーダースキル名
    public UILabel LeaderSkillStatementLabel;   //リーダースキル説明文

    public UILabel UnitSkill1NameLabel;         //ユニットスキル1名前
    public UILabel UnitSkill1StatementLabel;    //ユニットスキル1説明文

    public UILabel UnitSkill2NameLabel;         //ユニットスキル2名前
    public UILabel UnitSkill2StatementLabel;    //ユニットスキル2説明文

    public GameObject Container;

    public GameObject NGUICamera;
    public GameObject OnClickSender;


    private void Awake()
    {
        // The handler is passed as a string, so renaming OnBackBtnClicked means changing this
        // literal too.
        RegistUIButton(BackButton, "OnBackBtnClicked");
    }

    private void OnLongPressWithSender(GameObject sender)
    {
        // A null sender is ignored, and the popup keeps whatever it showed before.
        if (sender != null)
        {
            SetLabelData(sender);
        }
    }

    private void SetLabelData(GameObject targetObj)
    {
        UnitBaseController controller = targetObj.GetComponent<UnitBaseController>();
        // Objects without a UnitBaseController are ignored, and Container stays in its current
        // state.
        if (controller != null)
        {
            // Every label is reset to "-" before being filled, so if a later assignment throws,
            // the labels not yet reached show "-" and Container is not activated.
            UnitName.text = "-";
            UnitCost.text = "-";
            OugiNameLabel.text = "-";
            OugiStatementLabel.text = "-";
            LeaderSkillNameLabel.text = "-";
            LeaderSkillStatementLabel.text = "-";
            UnitSkill1NameLabel.text = "-";
            UnitSkill1StatementLabel.text = "-";
            UnitSkill2NameLabel.text = "-";
            UnitSkill2StatementLabel.text = "-";

            UnitName.text = controller.PartyModel.name;
            UnitCost.text = controller.PartyModel.deckCost.ToString();
            OugiNameLabel.text = UILabelUtility.ReplaceNewLine(controller.PartyModel.superSkillName);
            // Statement texts pass "nl" to ReplaceNewLine, while names use the one-argument form.
            OugiStatementLabel.text = UILabelUtility.ReplaceNewLine(controller.PartyModel.superSkillStatement,"nl");
            LeaderSkillNameLabel.text = UILabelUtility.ReplaceNewLine(controller.PartyModel.leaderSkillName);
            LeaderSkillStatementLabel.text = UILabelUtility.ReplaceNewLine(controller.PartyModel.leaderSkillStatement, "nl");
            UnitSkill1NameLabel.text = UILabelUtility.ReplaceNewLine(controller.PartyModel.unitSkillMstName1);
            UnitSkill1StatementLabel.text = UILabelUtility.ReplaceNewLine(controller.PartyModel.unitSkillMstStatement1, "nl");
            UnitSkill2NameLabel.text = UILabelUtility.ReplaceNewLine(controller.PartyModel.unitSkillMstName2);
            UnitSkill2StatementLabel.text = UILabelUtility.ReplaceNewLine(controller.PartyModel.unitSkillMstStatement2, "nl");

            // The popup becomes visible only after every label has been written.
            Container.SetActive(true);
        }
    }
    private void OnBackBtnClicked()
    {
        Container.SetActive(false);
        // When NGUICamera is set, OnClickSender must also be set and must carry a
        // UICustomButtonMessage.
        if (NGUICamera != null)
        {
            // The mask is replaced rather than combined, so afterwards the camera delivers events
            // only to objects on the 2D popup layer.
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_2DPOPUP);
            OnClickSender.GetComponent<UICustomButtonMessage>().enabled = true;
        }
        // This runs whether or not NGUICamera is set.
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
    }
}
