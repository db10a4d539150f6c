/*
 * Drives a multi-part boss in its normal mode. The neutral handler advances one step per frame:
 * draw a weighted random attack, pick a random opponent, walk until the attack can land, then play
 * the attack's motion. When the attack finishes, a random cooldown starts before the next draw.
 * When a part dies, its attacks and all whole-body attacks are removed from the pool. OnUpdate
 * polls every part for death and runs the full-death animation and camera fix once all parts are
 * gone.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class BossNormalAI : BossAI
{
    [Serializable]
    public class BossAttack
    {
        /// <summary>
        /// Optional. Without a target range the attack fires as soon as a target is chosen, and the
        /// boss never walks for it.
        /// </summary>
        public TargetRangeTrigger targetRange;
        /// <summary>
        /// Relative draw weight. An attack with weight 2 is picked twice as often as one with
        /// weight 1.
        /// </summary>
        public int weight;

        [HideInInspector]
        public BossAnimatorState motion;
        [HideInInspector]
        public BattleUnitBase[] units;

        public bool existsTargetRange
        {
            get { return targetRange != null; }
        }
    }

    /// <summary>
    /// InitAttacks pairs attack i in a group with motion i, so each group may hold at most three
    /// attacks.
    /// </summary>
    private static BossAnimatorState[] leftAttackMotions = new BossAnimatorState[]
    {
        BossAnimatorState.LEFT_ATTACK0,
        BossAnimatorState.LEFT_ATTACK1,
        BossAnimatorState.LEFT_ATTACK2
    };

    private static BossAnimatorState[] centerAttackMotions = new BossAnimatorState[]
    {
        BossAnimatorState.CENTER_ATTACK0,
        BossAnimatorState.CENTER_ATTACK1,
        BossAnimatorState.CENTER_ATTACK2
    };

    private static BossAnimatorState[] rightAttackMotions = new BossAnimatorState[]
    {
        BossAnimatorState.RIGHT_ATTACK0,
        BossAnimatorState.RIGHT_ATTACK1,
        BossAnimatorState.RIGHT_ATTACK2
    };

    private static BossAnimatorState[] allAttackMotions = new BossAnimatorState[]
    {
        BossAnimatorState.ALL_ATTACK0,
        BossAnimatorState.ALL_ATTACK1,
        BossAnimatorState.ALL_ATTACK2
    };
    
    public BossAttack[] leftAttacks;
    public BossAttack[] centerAttacks;
    public BossAttack[] rightAttacks;
    public BossAttack[] allAttacks;
    
    public float attackIntervalTimeFrom = 1;
    public float attackIntervalTimeTo = 3;
    public float moveMaxDistance = 5;
    
    /// <summary>
    /// Maps a part type to the attacks lost when that part dies: the part's own attacks plus all
    /// whole-body attacks.
    /// </summary>
    private Dictionary<BattleBossPart.PartType, List<BossAttack>> _attackMap;
    private List<BossAttack> _availableAttacks = new List<BossAttack>();
    /// <summary>
    /// Kept parallel to _availableAttacks, so an index drawn from the weights selects the matching
    /// attack.
    /// </summary>
    private int[] _weightList;
    
    private BossAttack _currentAttack = null;
    private HashSet<BattleUnitBase> _attackTargets = new HashSet<BattleUnitBase>();
    private BattleUnitBase _targetUnit;
    
    /// <summary>
    /// Time.time before which the neutral handler only stops and waits.
    /// </summary>
    private float _intervalFinishTime = 0;
    
    /// <summary>
    /// X position where the current walk began. ShouldAttack uses it to cap the walk distance.
    /// </summary>
    private float _moveStartPosition = 0;
    
    private bool _isMoving = false;
    private bool _isAllDead = false;

    protected override void OnStart()
    {
        base.OnStart();
        
        AddAction("Attack", "neutral", new UnitActionHandler(OnFrameNeutral));
        
        // Each row of attacksAnimeNames gives the two names for one attack action, and every row
        // shares the same start and finish handlers.
        for (int i=0; i<attacksAnimeNames.GetLength(0); i++)
        {
            AddAction(
                attacksAnimeNames[i, 0],
                attacksAnimeNames[i, 1],
                new UnitActionHandler(
                    OnStartAttack,
                    UnitActionHandler.DoNothing,
                    OnFinishAttack
                )
            );
        }
        
        InitAttacks();
    }

    protected override void OnEnableMode()
    {
        base.OnEnableMode();

        foreach (BattleBossPart part in boss.parts)
        {
            part.component.EnableItemLoader();
        }
    }

    protected override void OnDisableMode()
    {
        base.OnDisableMode();

        foreach (BattleBossPart part in boss.parts)
        {
            part.component.DisableItemLoader();
        }
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();

        foreach (BattleBossPart part in boss.parts)
        {
            // Each part is polled for death before the all-dead check, so the part that dies last
            // is already removed from aliveParts this frame.
            part.CheckDead();
        }
        
        CheckAllDead();
    }

    private void CheckAllDead()
    {
        // The flag latches, so the full-death animation and camera fix run only once.
        if (_isAllDead)
        {
            return;
        }

        if (bossContext.aliveParts.Count == 0)
        {
            _isAllDead = true;
            StartAllDead();
        }
    }

    private void StartAllDead()
    {
        boss.helper.PlayDieSpriteAnimation(boss.dieAnimationType, boss.dieAnimationEraseTime, boss.dieAnimationWaitTime, boss.spriteList);

        // The camera is fixed only after the last dying part's wait time has passed.
        StartCoroutine(AdjustCameraCorutine(bossContext.lastDiePart.dieAnimationCameraFixWaitTime));
    }

    private IEnumerator AdjustCameraCorutine(float waitTime) {
        yield return new WaitForSeconds(waitTime);

        battleContext.mainCamera.fixedCamera = true;
    }

    private void InitAttacks()
    {
        SetAnimatorState(leftAttacks, leftAttackMotions, new BattleUnitBase[] { boss.leftPart } );
        SetAnimatorState(centerAttacks, centerAttackMotions, new BattleUnitBase[] { boss.bodyPart } );
        SetAnimatorState(rightAttacks, rightAttackMotions, new BattleUnitBase[] { boss.rightPart });
        SetAnimatorState(allAttacks, allAttackMotions, boss.parts );
        
        List<BossAttack> centerAndAll = new List<BossAttack>(centerAttacks);
        centerAndAll.AddRange(allAttacks);
        
        List<BossAttack> leftAndAll = new List<BossAttack>(leftAttacks);
        leftAndAll.AddRange(allAttacks);
        
        List<BossAttack> rightAndAll = new List<BossAttack>(rightAttacks);
        rightAndAll.AddRange(allAttacks);

        _attackMap = new Dictionary<BattleBossPart.PartType, List<BossAttack>>
        {
            { BattleBossPart.PartType.Body, centerAndAll },
            { BattleBossPart.PartType.LeftPart, leftAndAll },
            { BattleBossPart.PartType.RightPart, rightAndAll }
        };
        
        _availableAttacks.AddRange(leftAttacks);
        _availableAttacks.AddRange(centerAttacks);
        _availableAttacks.AddRange(rightAttacks);
        _availableAttacks.AddRange(allAttacks);
        
        RefreshWeightList();
        
        // Part deaths reported through OnStartDie shrink the attack pool from now on.
        bossContext.OnStartDie += OnDiePart;
    }

    private void SetAnimatorState(BossAttack[] attacks, BossAnimatorState[] motions, BattleUnitBase[] units)
    {
        for (int i=0; i<attacks.Length; i++)
        {
            attacks[i].motion = motions[i];
            attacks[i].units = units;
        }
    }

    private void RefreshWeightList()
    {
        _weightList = new int[_availableAttacks.Count];
        
        for (int i=0; i<_availableAttacks.Count; i++)
        {
            _weightList[i] = _availableAttacks[i].weight;
        }
    }

    private void OnDiePart(BattleBossPart part)
    {
        // Removing an attack that is already gone does nothing. For example, after the left part
        // dies, the right part's death still removes the right attacks even though the whole-body
        // attacks are already gone.
        foreach (BossAttack attack in _attackMap[part.partType])
        {
            _availableAttacks.Remove(attack);
        }
        
        RefreshWeightList();
    }

    private void OnFrameNeutral()
    {
        // The checks run in priority order. Every branch except the final walk stops movement
        // before returning.
        if (existsFinishModeRequest)
        {
            StopMove();
            AllowFinishMode();
            return;
        }

        if (_intervalFinishTime > Time.time)
        {
            StopMove();
            return;
        }

        if (bossContext.IsDying)
        {
            StopMove();
            return;
        }
        
        if (_currentAttack == null)
        {
            StopMove();
            // The attack is drawn this frame, and the target is chosen on a later one.
            DrawAttack();
            return;
        }

        if (_targetUnit == null)
        {
            StopMove();
            SearchTargetUnit();
            return;
        }
        
        if (_targetUnit == null)
        {
            return;
        }

        if (ShouldAttack())
        {
            StopMove();
            Attack();
            return;
        }
        
        Move();
    }
    
    private void DrawAttack()
    {
        // With no attacks left, _currentAttack stays null, and the handler stops and retries the
        // draw on each pass.
        if (_weightList.Length == 0)
        {
            return;
        }
        
        _currentAttack = _availableAttacks[RandomUtility.RandomIndexUsingWeight(_weightList)];
        
        // Targets from the previous attack are cleared before the new range starts reporting.
        _attackTargets.Clear();
        
        if (!_currentAttack.existsTargetRange)
        {
            return;
        }
        
        _currentAttack.targetRange.Ready(OnTargetEnter, OnTargetExit);
    }

    private void SearchTargetUnit()
    { 
        // Despite the variable name, this is the set of units on the other side from the body
        // part's type.
        HashSet<BattleUnitBase> ours = battleContext.GetOthersUnits(boss.bodyPart.unitContext.parameter.type);

        if (ours.Count == 0)
        {
            _targetUnit = null;
            return;
        }

        // The set is copied into an array so an integer index can be drawn. Random.Range with
        // integers excludes the upper bound, so every unit can be picked.
        BattleUnitBase[] array = new BattleUnitBase[ours.Count];
        int index = 0;

        foreach (BattleUnitBase unit in ours)
        {
            array[index++] = unit;
        }
        
        _targetUnit = array[UnityEngine.Random.Range(0, array.Length)];
    }

    private bool ShouldAttack()
    {
        // An attack without a target range fires as soon as a target exists.
        if (!_currentAttack.existsTargetRange)
        {
            return true;
        }

        if (_attackTargets.Contains(_targetUnit))
        {
            return true;
        }
        
        // When the target is out of range, the attack fires only after the boss has walked more
        // than moveMaxDistance. With a start at x=2 and a limit of 5, that means past x=7 or x=-3.
        if (!_isMoving)
        {
            return false;
        }

        return Mathf.Abs(transform.position.x - _moveStartPosition) > moveMaxDistance;
    }

    private void Attack()
    {
        // The attack's part may have died after the draw. It is then skipped straight into the
        // cooldown without playing its motion.
        if (!_availableAttacks.Contains(_currentAttack))
        {
            FinishAttack();
            return;
        }
        
        boss.helper.SetAnimatorState(_currentAttack.motion);
        
        // Every part owning the attack is notified, so a whole-body attack notifies all parts.
        foreach (BattleUnitBase unit in _currentAttack.units)
        {
            unit.unitContext.NoticeStartAttack(_targetUnit);
        }
    }

    private void Move()
    {
        // Only reached with a target range, because ShouldAttack returns true without one. The
        // walk direction lines up the attack range, not the body, with the target, and Mathf.Sign
        // gives 1 when they are level.
        float dir = Mathf.Sign(_targetUnit.transform.position.x - _currentAttack.targetRange.transform.position.x);
        float velocity = dir * unitContext.parameter.speed;
        velocity = unitContext.ApplyMoveVelocityEffect(velocity);

        rigidbody2D.velocity = new Vector2(velocity, 0);

        // The animator state and start position are set only on the first frame of a walk. Later
        // frames just refresh the velocity.
        if (_isMoving)
        {
            return;
        }

        boss.helper.SetAnimatorState(BossAnimatorState.FORWARD);

        _moveStartPosition = transform.position.x;
        _isMoving = true;
    }

    private void StopMove()
    {
        rigidbody2D.velocity = Vector2.zero;
        boss.helper.SetAnimatorState(BossAnimatorState.FORWARD_INTERRUPT);
        _isMoving = false;
    }

    private void OnStartAttack(AnimatorStateInfo info)
    {
        boss.helper.SetAnimatorState(BossAnimatorState.STOP);
    }

    private void OnFinishAttack(AnimatorStateInfo info)
    {
        FinishAttack();
    }

    private void FinishAttack()
    {
        // The next draw waits a random time between the two limits. An attack finishing at 10s
        // with limits 1 and 3 allows the next draw between 11s and 13s.
        _intervalFinishTime = Time.time + UnityEngine.Random.Range(attackIntervalTimeFrom, attackIntervalTimeTo);
        
        if (_currentAttack.existsTargetRange)
        {
            // Suspend receives the same callbacks that DrawAttack gave to Ready.
            _currentAttack.targetRange.Suspend(OnTargetEnter, OnTargetExit);    
        }
        
        foreach (BattleUnitBase unit in _currentAttack.units)
        {
            unit.unitContext.NoticeFinishAttack();
        }
        
        // Clearing both fields makes the next neutral pass draw a new attack and then a new
        // target.
        _currentAttack  = null;
        
        _targetUnit = null;
    }

    private void OnTargetEnter(BattleUnitBase targetUnit)
    {
        // Only units on the other side count as attack targets.
        if (unitContext.IsOthers(targetUnit))
        {
            _attackTargets.Add(targetUnit);
        }
    }

    private void OnTargetExit(BattleUnitBase targetUnit)
    {
        _attackTargets.Remove(targetUnit);
    }

    protected override void OnRecivedFinishModeRequest(BattleUnitMode mode)
    {
        // An out-mode request only switches the animator to INACTIVE. The neutral handler allows
        // the finish when it sees the pending request.
        if (mode == BattleUnitMode.OUT)
        {
            boss.helper.SetAnimatorState(BossAnimatorState.INACTIVE);
        }
    }
}
