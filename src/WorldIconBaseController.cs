/*
 * Shows one field's icon on a world map, with its lock state, a quest-count bubble and a texture
 * taken from a FieldSummaryModel. Assigning IconModel copies questNum and fieldId, sets the lock
 * overlay and tint, and stores the model. Init runs on every OnEnable and then names the icon,
 * updates the bubble and loads the texture. Init does nothing without a stored model, so assign
 * IconModel before enabling the object or call Init afterwards.
 */
using UnityEngine;

public class WorldIconBaseController : UIControllerBase
{
    public UITexture WorldIcon;
    public GameObject WorldBubble;
    public GameObject WorldLock;
    public UILabel WorldLabelNum;
    public GameObject WorldIconButton;
    public int QuestNum;
    public int FieldId;
    private FieldSummaryModel FieldSummary;
    
    // Use this for initialization
    void Start () {
        
    }
    
    // Update is called once per frame
    void Update () {
    }
    
    void OnEnable () {
        Init();
    }
    
    public void Init(){
        if(FieldSummary != null){
            // For example, FieldId 3 names the icon "world3".
            WorldIcon.name = "world" + FieldId;
            SetQuestNum(FieldSummary.questNum, FieldSummary.available);
            
            // The texture is looked up in the "field" list by img plus ".png"; if it is not found,
            // the current texture stays.
            TextureModel texture = TextureListModel.GetTextureModel("field", FieldSummary.img + ".png");
            
            if (texture != null)
            {
                WorldIcon.mainTexture = texture.Texture;
            }
        }
    }
    
    public void SetQuestNum(int num, bool available = true){
        WorldLabelNum.text = num.ToString();
        // The bubble appears only when the count is above 0 and the field is available; callers
        // that omit available get true.
        if(num > 0 && available){
            WorldBubble.SetActive(true);
        }else{
            WorldBubble.SetActive(false);
        }
    }
    
    public void SetPosition(int dispNum = 0){
        // Icons are spaced 200 units apart along x, so dispNum 2 gives a local x of 400 with y and
        // z at 0.
        WorldIcon.transform.localPosition = new Vector3(dispNum*200, 0, 0);
    }
    
    public FieldSummaryModel IconModel{
        // Requires a non-null value; the label and texture are not refreshed until Init runs.
        set{
            this.QuestNum = value.questNum;
            this.FieldId = value.fieldId;
            
            if (value.available)
            {
                WorldLock.SetActive (false);
                WorldIcon.color = Color.white;
            }
            else
            {
                // Unavailable fields get the lock overlay and a gray tint.
                WorldLock.SetActive (true);
                WorldIcon.color = Color.gray;
            }
            
            FieldSummary = value;
        }
        
        get{
            return FieldSummary;
        }
    }
}
