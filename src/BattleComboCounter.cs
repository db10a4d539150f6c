/*
 * Turns combo counts of non-hero units into bonus power items. It listens to each such unit's
 * combo changes and mirrors the active combo into the battle context. When a combo reaches a count
 * listed in the combo settings, that many items are added to a stock. Update spends the stock over
 * time, spawning each item at the combo counter's screen position and sending it to a random
 * recovery candidate. The component is disabled while the battle is in the other world.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BattleComboCounter : BattleBehaviour
{
    /// <summary>
    /// Maps combo count to drop count from the settings; a repeated count keeps its last entry.
    /// </summary>
    private Dictionary<int, int> bonusDropSetting = new Dictionary<int, int>();
    private BattleUnitBase _comboTargetUnit;

    private int currentBonusDropCount;
    private int stockBonusDropCount;
    private float dropCountFractionPart;
    private ComboSetting comboSetting;
    private DropItemSetting dropItemSetting;
    private BattlePageRuntimeSetting runtimeSetting;
    private Vector3 comboCounterViewport;
    private Camera mainCamera;
    private List<BattleUnit> candidates;

    protected override void OnInit()
    {
        context.OnAddUnit += OnAddUnit;
        context.OnMoveAnotherWorld += OnMoveAnotherWorld;
        context.OnComeBackAnoterWorld += OnComeBackAnoterWorld;
        comboSetting = context.setting.combo;
        foreach (ComboBonus bonus in comboSetting.comboBonuses)
        {
            bonusDropSetting[bonus.comboCount] = bonus.dropCount;
        }
        dropItemSetting = context.setting.dropItem;
    }

    private void Start()
    {
        // Combo counter position in main-camera viewport coordinates, with z set to a depth from
        // the ground's distance to the camera, so CloneRecoveryItem can turn it back into a world
        // point.
        comboCounterViewport = context.ui.uiCamera.WorldToViewportPoint(context.ui.comboCounter.transform.position);
        mainCamera = context.mainCamera.camera;
        comboCounterViewport.z = (context.stage.ground.transform.position.z - mainCamera.transform.position.z) / Mathf.Cos(20.0f * Mathf.Deg2Rad);
        runtimeSetting = context.runtimeSetting;
    }

    private void Update()
    {
        if (stockBonusDropCount == 0)
        {
            return;
        }
        int maximum = Mathf.Max(currentBonusDropCount, stockBonusDropCount);
        // Spawns per frame scale with the larger of the latest drop count and the stock, so the
        // stock drains in about bonusDropDuration. For example, 10 items over 0.5 s with 0.016 s
        // frames give ceil(0.32) = 1 per frame, and at least one spawns per frame while stock
        // remains.
        int count = (int)(Mathf.Ceil(maximum * Time.deltaTime / comboSetting.bonusDropDuration));
        candidates = context.GetPowerRecoveryCandidates();
        // With no candidates the stock is discarded rather than kept.
        if (candidates.Count == 0)
        {
            stockBonusDropCount = 0;
            return;
        }
        for (int i = 0; i < count && stockBonusDropCount > 0; i++)
        {
            CloneRecoveryItem();
            --stockBonusDropCount;
        }
    }

    private void OnAddUnit(BattleUnitBase unit)
    {
        if (unit.unitContext.parameter.type == UnitType.Hero)
        {
            return;
        }
        unit.unitContext.OnChangeComboCount += OnChangeUnitComboCount;
    }

    private void OnChangeUnitComboCount(BattleUnitBase unit)
    {
        if (unit.unitContext.parameter.combo > 0)
        {
            _comboTargetUnit = unit;
            context.comboCount = unit.unitContext.parameter.combo;
            context.comboFactor = unit.unitContext.comboFactor;
            context.NoticeChangeComboCount();
            StockBonusDropItem();
        }
        else
        {
            // A reset from a unit that is not the current combo target is ignored.
            if (_comboTargetUnit != unit)
            {
                return;
            }
            _comboTargetUnit = null;
            context.comboCount = 0;
            context.comboFactor = 0;
            context.NoticeChangeComboCount();
        }
    }

    private void StockBonusDropItem()
    {
        int count;
        // Only exact counts in the table drop items; a missing key leaves count at 0.
        bonusDropSetting.TryGetValue(context.comboCount, out count);
        if (count == 0)
        {
            return;
        }
        stockBonusDropCount += count;
        currentBonusDropCount = count;
    }

    private void CloneRecoveryItem()
    {
        var item = GameObjectUtility.AddChild(context.playArea, dropItemSetting.powerNormalItemPrefab);
        var transform = item.transform;
        transform.position = mainCamera.ViewportToWorldPoint(comboCounterViewport);
        transform.rotation = Quaternion.identity;
        if (dropItemSetting.useLookAt)
        {
            item.AddComponent<LookAt>().target = context.mainCamera.transform;
        }
        RecoveryItem recoveryItem = item.GetComponent<RecoveryItem>();
        recoveryItem.Init(context);
        // Each item picks its own random target from the candidates fetched this frame.
        recoveryItem.target = candidates[UnityEngine.Random.Range(0, candidates.Count)];
        recoveryItem.trigger.itemType = RecoveryItemRangeTrigger.RecoveryItemType.Power;
        recoveryItem.trigger.point = runtimeSetting.powerItemRecoveryFactor;

        // The item is launched in a random horizontal direction at the configured initial speed.
        Quaternion rotation = Quaternion.AngleAxis(UnityEngine.Random.value * 360.0f, Vector3.up);
        recoveryItem.velocity = rotation * Vector3.forward * dropItemSetting.initialVelocity;
    }

    private void OnMoveAnotherWorld()
    {
        this.enabled = false;
    }

    private void OnComeBackAnoterWorld()
    {
        this.enabled = true;
    }
}
