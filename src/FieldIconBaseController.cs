/*
 * Controls one field icon in a rotation panel, driven by either a FieldSummaryModel or a
 * SummonFieldSummaryModel. Setting IconModel or SummonIconModel copies the summary fields, applies
 * the locked or unlocked look and clears the init flag. The next Update then runs Init, which sets
 * the quest count bubble, loads the field texture and gives the rotation panel its index.
 * Disabling the object also clears the flag, so Init runs again after the object is re-enabled.
 */
using UnityEngine;

public class FieldIconBaseController : UIControllerBase {

	public UITexture Icon;
	public GameObject Bubble;
	public GameObject Lock;
	public UILabel LabelNum;
    public int QuestNum;
    public int FieldId;
    public bool IsEvent;
    public bool isCompetition;
    public string Info;

	/// <summary>
	/// Stays false until Init has run for the current model, and Update checks it every frame.
	/// </summary>
	private bool _init = false;
	private FieldSummaryModel _model;
	private SummonFieldSummaryModel _summon_model;

	protected void Update() {
		if (!_init) {
            Init ();
		}
	}

	protected void OnEnable() {
	}

	protected void OnDisable() {
		_init = false;
	}

    public void Init() {
		// A field model takes priority and the summon model is used only when no field model is
		// set; with neither, Init only sets the flag.
		if (_model != null) {
            setNum( _model.questNum, _model.available);
			if( !string.IsNullOrEmpty(_model.img) ){
				// Field textures come from the field folder and summon textures from summon/field,
				// and a missing texture keeps the current one.
				TextureModel model = TextureListModel.GetTextureModel ("field", _model.img + ".png");
				if (model != null) {
					Icon.mainTexture = model.Texture;
				}
			}
			UIRotationPanelContent ctrl = GetComponent<UIRotationPanelContent>();
			if( ctrl != null){
				// Field ids become zero-based panel indexes, so field 1 becomes index 0.
				ctrl.Init( _model.fieldId - 1 );
			}
        } else if (_summon_model != null) {
            setNum(_summon_model.questNum, _summon_model.available);
            if (!string.IsNullOrEmpty(_summon_model.img)) {
                TextureModel model = TextureListModel.GetTextureModel("summon/field", _summon_model.img + ".png");
                if (model != null) {
                    Icon.mainTexture = model.Texture;
                }
            }
            UIRotationPanelContent ctrl = GetComponent<UIRotationPanelContent>();
            if (ctrl != null) {
                ctrl.Init(_summon_model.fieldId - 1);
            }
        }
		_init = true;
    }

    // 吹き出しの表示制御
    private void setNum(int num, bool available = true){
		LabelNum.text = num.ToString();
		if( num > 0 && available ){
			Bubble.SetActive( true );
		}
		else{
			Bubble.SetActive( false );
		}
	}

	public void SetPreviousItem(GameObject item){
		UIRotationPanelContent ctrl = GetComponent<UIRotationPanelContent>();
		if( ctrl != null){
			ctrl.PreviousItem = item;
		}
    }
	public void SetNextItem( GameObject item){
		UIRotationPanelContent ctrl = GetComponent<UIRotationPanelContent>();
		if( ctrl != null){
			ctrl.NextItem = item;
		}
    }

    public FieldSummaryModel IconModel{
		set{
			QuestNum = value.questNum;
			FieldId = value.fieldId;
			IsEvent = value.isEvent;
			isCompetition = value.isCompetition;
			Info = value.info;
			// The lock overlay, icon tint and panel activity change only when a
			// UIRotationPanelContent is on this object.
			UIRotationPanelContent ctrl = GetComponent<UIRotationPanelContent>();
			if( ctrl != null){
				if( value.available ){
					Lock.SetActive( false );
					Icon.color = Color.white;
					ctrl.active = true;
				}
				else{
					Lock.SetActive( true );
					Icon.color = Color.gray;
					ctrl.active = false;
				}
			}
            // Clearing the flag defers Init to the next Update, so the texture and count follow
            // the new model.
            _model = value;
            _init = false;
        }
        get{
			return _model;
		}
    }

    public SummonFieldSummaryModel SummonIconModel{
        set{
            QuestNum = value.questNum;
            FieldId = value.fieldId;
            IsEvent = value.isEvent;
            isCompetition = value.isCompetition;
            Info = value.info;
            UIRotationPanelContent ctrl = GetComponent<UIRotationPanelContent>();
            if( ctrl != null){
                if( value.available ){
                    Lock.SetActive( false );
                    Icon.color = Color.white;
                    ctrl.active = true;
                }
                else{
                    Lock.SetActive( true );
                    Icon.color = Color.gray;
                    ctrl.active = false;
                }
            }
			// Init checks the field model first, so a summon model is shown only if IconModel was
			// never set on this object.
			_summon_model = value;
			_init = false;
        }
        get{
			return _summon_model;
		}
    }
}
