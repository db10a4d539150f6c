/*
 * Styles the UILabel on this object when it wakes, using the cut-in font from the first BattleUI
 * found together with the inspector's effect, pivot and size values. Without a UILabel or a
 * BattleUI nothing changes.
 */
using UnityEngine;

public class CutinFontInitializer : MonoBehaviour
{
    public int height;
    public int width;
    public bool isSubtitle;
    public float subScale = 0.8f;
    public UIWidget.Pivot povit;
    public UILabel.Effect effectStyle;
    public Color effectColor;
    public Vector2 effectDistance;

    private UILabel label;

    void Awake()
    {
        Init();
    }

    public void Init(){
        this.label = GetComponent<UILabel>();
        if (this.label != null)
        {
            var battleUI = FindObjectOfType<BattleUI>();
            if (battleUI != null)
            {
                this.label.font = battleUI.cutinFont;
                this.label.effectStyle = effectStyle;
                this.label.effectColor = effectColor;
                this.label.effectDistance = effectDistance;
                this.label.pivot = povit;
                this.label.height = height;
                this.label.width = width;

                // A subtitle shrinks uniformly on every axis by subScale, for example to 0.8.
                if (isSubtitle)
                {
                    transform.localScale = new Vector3(subScale, subScale, subScale);
                }
            }
        }
    }
}
