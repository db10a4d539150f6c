/*
 * Fills one party selection entry. Init walks the first party of the assigned
 * JointPartnerPartyDataModel and, for each unit, clones unitBase under unitListContainer. It then
 * writes the unit's attack, defense, HP and name into labels it finds by child path.
 */
using UnityEngine;

public class EventQuestPartySelectBaseController : UIControllerBase 
{
	public JointPartnerPartyDataModel model { get; set; }
	
    public GameObject unitListContainer;
    public GameObject unitBase;
    public GameObject selectedIcon;
    
    public bool isSelected; 
    
    //------------------------------------------------------------------------
    // 初期化
    //------------------------------------------------------------------------
    public void Init()
    {
        // model must be set and must hold at least one party before Init runs. Each call appends
        // rows and does not clear earlier ones.
        foreach (var unit in model.partyList[0].partyUnit)
        {
            GameObject unitElementBase = NGUITools.AddChild(unitListContainer, unitBase);
            
            var statusAttack 	= unitElementBase.transform.FindChild("Attack/Num").GetComponent<UILabel>();
            var statusDefense 	= unitElementBase.transform.FindChild("Defense/Num").GetComponent<UILabel>();
            var statusHP 		= unitElementBase.transform.FindChild("Hp/Num").GetComponent<UILabel>();
            
            var name 	= unitElementBase.transform.FindChild("UnitName").GetComponent<UILabel>();
            
            statusAttack.text 	= unit.attack.ToString(); 
            statusDefense.text = unit.defense.ToString(); 
            statusHP.text 	 	= unit.hp.ToString(); 
            
            name.text 		 	= unit.name; 
            
            unitElementBase.SetActive(true);
        }
    }
}
