/*
 * Draws a shadow sprite on the stage ground under a unit. It follows the unit's x and z, shrinks
 * and fades as the unit rises, and destroys itself when the unit is destroyed.
 */
using UnityEngine;

/// <summary>ユニットの足元の影</summary>
public class UnitShadow : UnitBaseBehaviour
{
    Vector3 _baseScale;
    SpriteRenderer _renderer;
    float _groundHeight;

    void Start()
    {
        var setting = context.setting.shadow;
        this.gameObject.layer = LayerMask.NameToLayer("Stage");
        _renderer = this.gameObject.AddComponent<SpriteRenderer>();
        _renderer.sortingLayerName = "AlwaysFront";
        _renderer.sprite = setting.unitShadow;

        BoxCollider2D collider = unit.boxCollider2D;
        // The base size scales with collider width: scaleFactor 0.8 and width 1.5 give a uniform
        // scale of 1.2.
        _baseScale = Vector3.one * setting.scaleFactor * collider.size.x;
        // Ground height is read once, so later ground moves are not followed.
        _groundHeight = context.stage.ground.transform.position.y;
    }

	protected override void OnInit()
    {
        unitContext.OnDestroy += OnJustDestroy;
    }

    void Update()
    {
        Vector3 unitPosition = unit.transform.position;
        this.transform.position = new Vector3(unitPosition.x, _groundHeight, unitPosition.z);

        // 浮いている(見えない壁から遠い)ほど小さくする
        float factor = Mathf.Pow(2f, -unitPosition.y);
        // Example: at y 0 the factor is 1, at y 1 it is 0.5 and at y 2 it is 0.25, applied to both
        // scale and alpha.
        this.transform.localScale = _baseScale * factor;
        _renderer.color = new Color(1f, 1f, 1f, factor);
    }

    void OnJustDestroy()
    {
        Destroy(this.gameObject);
    }
}
