/*
 * Lets this effect object's animated transform drive a battle unit. While controllTransfrom is
 * set, Update maps this object's local position and scale onto the unit each frame, clamps the
 * result by the stage walls and ground line, and zeroes the unit's gravity; otherwise the unit
 * gets gravityScale. Start(unit) binds a unit and shows the object, PrepareApply hides it and
 * rearms it, and OnDisable returns the unit's physics to defaults.
 */
using UnityEngine;

public class BattleUnitEffect : BattleBehaviour
{
    public float gravityScale = 1.0f;
    public bool controllTransfrom;

    private BattleUnitBase _unit;
    private BattleStage _battleStage;
    private bool _preControllTransform;
    private Vector3 _basePosition;
    private Vector3 _baseScale;

    public void Init(BattleUnitBase unit)
    {
        Init(unit.battleContext);
        _unit = unit;
    }

    protected override void OnInit()
    {
        _battleStage = context.stage;
    }

    public void Start()
    {
        this.gameObject.SetActive(true);
    }

    public void Start(BattleUnitBase unit)
    {
        if (unit.IsBossPart)
        {
            return;
        }

        _unit = unit;

        this.gameObject.SetActive(true);
    }

    void Update()
    {
        if (controllTransfrom)
        {
            Transform targetTransform = _unit.transform;
            // On the first frame of control this captures the offset and scale ratio that map
            // local values onto the unit. With equal scales, a unit at x 5 and a local x of 1 give
            // a base x of 4, so a later local x of 3 puts the unit at 7.
            if (!_preControllTransform)
            {
                _basePosition = targetTransform.position - this.transform.localPosition;
                _baseScale = new Vector3(
                    targetTransform.localScale.x / transform.localScale.x,
                    targetTransform.localScale.y / transform.localScale.y,
                    targetTransform.localScale.z / transform.localScale.z);
            }

            targetTransform.position = CalculatePosition();
            targetTransform.localScale = Vector3.Scale(_baseScale, transform.localScale);
        }

        _unit.rigidbody2D.gravityScale = controllTransfrom ? 0 : gravityScale;
        _preControllTransform = controllTransfrom;
    }

    private Vector3 CalculatePosition()
    {
        Vector3 calculatedPosition = _basePosition + Vector3.Scale(_baseScale, this.transform.localPosition);

        if (IsOutsideWall(calculatedPosition))
        {
            // On a wall overshoot the unit keeps its current x and the base shifts by the
            // overshoot, so later frames continue from the clamped spot instead of snapping back.
            var outValue = calculatedPosition.x - _unit.transform.position.x;
            calculatedPosition.x = _unit.transform.position.x;
            _basePosition.x -= outValue;
        }

        if (IsUnderGroundLine(calculatedPosition))
        {
            var outValue = calculatedPosition.y - _unit.transform.position.y;
            calculatedPosition.y = _unit.transform.position.y;
            _basePosition.y -= outValue;
        }

        return calculatedPosition;
    }

    private bool IsOutsideWall(Vector3 position)
    {
        if (!_battleStage.enabledWall)
        {
            return false;
        }

        var collider = _unit.boxCollider2D;
        // Only the collider's center offset is scaled by the unit's lossy scale; its size is
        // compared unscaled against the stage sides.
        var centerX = position.x + _unit.transform.lossyScale.x * collider.center.x;

        if (centerX - collider.size.x / 2 < _battleStage.leftSidePosition.x)
        {
            return true;
        }

        return _battleStage.rightSidePosition.x < centerX + collider.size.x / 2;
    }

    private bool IsUnderGroundLine(Vector3 position)
    {
        var collider = _unit.boxCollider2D;
        var centerY = position.y + _unit.transform.lossyScale.y * collider.center.y;

        return centerY - collider.size.y / 2 < _battleStage.groundLineHeight;
    }

    public void Finish()
    {
        gameObject.SetActive(false);
    }

    void OnDisable()
    {
        // This sets fixed defaults rather than earlier values, and clearing the edge flag makes
        // the next control phase recapture its base.
        _unit.rigidbody2D.gravityScale = 1.0f;
        _unit.rigidbody2D.isKinematic = false;
        _preControllTransform = false;
    }

    public void PrepareApply()
    {
        gameObject.SetActive(false);
        this.enabled = true;
        controllTransfrom = false;
    }
}
