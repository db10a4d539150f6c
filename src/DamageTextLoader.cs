/*
 * At start this creates the damage text object from the setting's prefab, parents it to the unit
 * and lifts it above the top of the collider.
 */
using UnityEngine;

public class DamageTextLoader : UnitBaseBehaviour
{
    private DamageTextSetting _setting;
    private DamageText _text;

    void Start()
    {
        _setting = context.setting.damageText;
        if (_setting.damageTextPrefab == null)
        {
            return;
        }

        var gameObject = Instantiate(_setting.damageTextPrefab, transform.position, transform.rotation) as GameObject;
        var textTransform = gameObject.transform;
        textTransform.parent = transform;

        var boxCollider = unit.boxCollider2D;
        // The height is padding plus collider center plus half the collider size, so a center of
        // 0.5, a size of 2 and padding of 0.2 give 1.7 above the pivot.
        textTransform.localPosition = new Vector3(0, _setting.padding + boxCollider.center.y + boxCollider.size.y / 2, 0);

        _text = gameObject.GetComponent<DamageText>();
    }

    private void OnChangeHp(int delta, int clumpedDelta)
    {
        // A zero or negative delta counts as damage and is shown as protected while a barrier
        // exists. A positive delta shows the clamped heal, or nothing when the clamped value is
        // zero.
        if (delta <= 0)
        {
            if (unitContext.parameter.barrier == null)
            {
                ShowAttackDamage(-delta);
            }
            else
            {
                ShowProtectDamage(-delta);
            }
            return ;
        }
        if (clumpedDelta == 0)
        {
            return ;
        }

        ShowHealDamage(clumpedDelta);
    }

    private void ShowAttackDamage(int damage)
    {
    }

    private void ShowHealDamage(int damage)
    {
    }

    private void ShowProtectDamage(int damage)
    {
    }
}
