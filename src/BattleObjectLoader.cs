/*
 * Builds a battle scene from start data and then drives its flow by reacting to context events.
 * LoadInitial must run first: it stores the start data and context, spawns the stage, skill
 * generator and damage text, and picks the units and opening effect by battle type. Spawned units
 * go under playArea, and their slot index is kept in _playerIndexes and _enemyIndexes so later
 * waves and continues can return them to the same slots. Effect ends, wave ends, wave intervals
 * and boss appearances then chain into StartWave, RestartWave, LoadBossUnit or the win and lose
 * notices, and Continue re-spawns players after a retry.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// バトルで使用するオブジェクトを読み込むクラス
/// </summary>
public class BattleObjectLoader : MonoBehaviour
{

    /// <summary>
    /// 自機・敵の活動範囲を指定するオブジェクト。z軸だけ使用して、上から下に進んでいく
    /// </summary>
    public GameObject playArea;
    /// <summary>
    /// カメラの方向を向くフラグ
    /// </summary>
    public bool useLookAtCamera = false;
    /// <summary>
    /// バトル開始エフェクト（雷）
    /// </summary>
    public GameObject startEffect = null;
    /// <summary>
    /// 勝利エフェクト
    /// </summary>
    public GameObject winEffect = null;
    /// <summary>
    /// 敗北エフェクト
    /// </summary>
    public GameObject loseEffect = null;
    /// <summary>
    /// ボスが現れる前のエフェクト
    /// </summary>
    public GameObject bossAppearUIEffect = null;
    /// <summary>
    /// fever開始エフェクト
    /// </summary>
    public GameObject feverTimeEffect = null;
    /// <summary>
    /// BGM再生クラス
    /// </summary>
    public AudioBGMLoader bgmLoader = null;

    /// <summary> 開始データ </summary>
    BattleStartData _startData;
    /// <summary> miniPoolを管理するコンテキスト </summary>
    BattleContext _battleContext;
    /// <summary> エフェクト読み込み </summary>
    EffectLoader _effectLoader;

    /// <summary> ボスエフェクトが始まって、敵キャラが出現するまでの時間 </summary>
    public float bossAppearDelayTime = 1.0f;

    /// <summary> 味方生成時のインデックスマップ ※生成時のpositionを再利用するための </summary>
    Dictionary<BattleUnitBase, int> _playerIndexes = new Dictionary<BattleUnitBase, int>();
    /// <summary> 敵生成時のインデックスマップ ※生成時のpositionを再利用するための </summary>
    Dictionary<BattleUnitBase, int> _enemyIndexes = new Dictionary<BattleUnitBase, int>();

    /// <summary>
    /// 初回ロード
    /// </summary>
    /// <param name="startData"></param>
    /// <param name="context"></param>
    public void LoadInitial(BattleStartData startData, BattleContext context)
    {
        // Both are kept for every later handler and coroutine, which read them without checks, so
        // LoadInitial has to run before any of them fire.
        _startData = startData;
        _battleContext = context;

        // battleStage
        var stage = GameObjectUtility.AddChild(gameObject, _startData.stage);
        // The stage prefab is expected to carry a BattleStage; it is initialised with the context
        // before being published as the context's stage, whose slots the loaders below read.
        var battleStage = stage.GetComponent<BattleStage>();
        battleStage.Init(_battleContext);
        _battleContext.stage = battleStage;

        // The handlers are added with += and only OnFinishWave is ever removed (after the final
        // win), so each runs once per event only as long as LoadInitial is called once.
        _battleContext.useLookAtCamera = useLookAtCamera;
        _battleContext.playArea = playArea;
        _battleContext.OnFinishWave += OnFinishWave;
        _battleContext.OnFinishWaveInterval += OnFinishWaveInterval;
        _battleContext.OnFinishBattleSpMode += OnFinishBattleSpMode;
        _battleContext.battleType = _startData.battleType;
        // playArea is moved onto the stage ground, and every unit is spawned as its child.
        playArea.transform.position = battleStage.ground.transform.position;

        // playBGM returns without playing when no loader or no clip is set.
        playBGM();

        // スキル関連
        var skillGenerator = gameObject.AddComponent<UnitSkillGenerator>();
        // The generator is created on this object and shared through the context; start skills are
        // added only when the array has entries.
        skillGenerator.Init(_battleContext);
        _battleContext.skillGenerator = skillGenerator;
        if (ArrayUtility.IsNullOrEmpty(startData.playerSkills) == false)
        {
            skillGenerator.AddSkills(startData.playerSkills);
        }

        // Optional: LoadDamageText does nothing when no prefab is configured.
        LoadDamageText();

        // The battle type decides what is spawned, which handler the start effect's end calls, and
        // whether the stage loops; an unknown type only logs an error, leaving no units and no
        // start effect.
        switch (_startData.battleType) 
        {
            // 通常
            case BattleType.NORMAL:
            // ソーシャルバンドル
            case BattleType.SOCIAL_BUNDLE:
            // チャレンジ
            case BattleType.CHALLENGE:

                // Normal-style battles spawn the party, then the first wave with bosses kept
                // Deactive and hidden; when the start effect is destroyed, OnFinishStartEffect
                // chooses between StartWave and a boss intro.
                LoadPlayers();

                // LoadNormalEnemies post-increments waveNumber, so after this call it is 1 and
                // ExistsBossInNextWave will look at waves[1].
                LoadNormalEnemies(BattleUnitMode.Deactive, false);

                LoadAutoDestroyEffect(startEffect, OnFinishStartEffect);

                battleStage.roop = _battleContext.setting.stage.roopInNormal;
                break;

            // ボス
            case BattleType.BOSS:

                // Boss battles spawn the party and the giant boss; the stage always loops, and the
                // battle starts from OnFinishBossAppear rather than from a start effect here.
                LoadPlayers();
                LoadBoss();

                battleStage.roop = true;
                break;

            // SPモード時の味方＋自分以外のキャラ生成（位置調整）
            case BattleType.JOINT:
                // Joint mode uses the special-mode slots plus both friend parties; no enemies are
                // spawned here, StartSpMode adds the manager after the start effect.
                LoadSpModePlayers();
                LoadAutoDestroyEffect(startEffect, StartSpMode);

                battleStage.roop = false;
                break;

			// Competition uses the normal player slots, goes into StartSpMode after the start
			// effect, and hooks fever start and finish to swap the effect and the music.
			case BattleType.COMPETITION:
				LoadPlayers();

                LoadAutoDestroyEffect(startEffect, StartSpMode);

                battleStage.roop = false;
                _battleContext.battleFeverComponent.OnFeverEffectStart += FeverModeStarts;
                _battleContext.battleFeverComponent.OnFeverEffectFinish += FeverModeFinishes;
				break;
				
            default:
                Debug.LogError("ありえないバトルタイプ：" + _startData.battleType);
                break;
        }
    }

    // SPモード用の敵読み込み
    public void LoadSpModeEnemy(BattleUnitData_SpEnemy enemyData, Vector3 pos)
    {
        // The x comes from pos while y and z come from playArea; the prefab's own transform is set
        // to this and then passed as the spawn slot.
        var position = enemyData.prefab.transform;
        position.position = new Vector3(pos.x, playArea.transform.position.y, playArea.transform.position.z);

        var enemy = GameObjectUtility.AddChild(playArea, enemyData.prefab, position);
        enemy.layer = LayerMask.NameToLayer("Unit");
        var enemyBattleUnit = enemy.GetComponent<BattleUnit>();

        // Special-mode enemies start Idle; only a boss with forceAppear set starts Deactive
        // instead.
        var mode = BattleUnitMode.Idle;
        if (enemyData.forceAppear && enemyData.parameter.type == EnemyType.BOSS)
        {
            mode = BattleUnitMode.Deactive;
        }
        enemyBattleUnit.Init(UnitType.ENEMY, enemyData.parameter, _battleContext, mode);
        if (useLookAtCamera)
        {
            var mainCamera = _battleContext.mainCamera.transform;
            enemy.AddComponent<LookAt>().target = mainCamera;
        }
    }

    /// <summary>
    /// プレイヤー読み込み
    /// </summary>
    void LoadPlayers()
    {
        // The loop stops at the shorter of players and slots: with 4 players and 3 slots only
        // indices 0 to 2 spawn. playerParameters is sized by slots, so a null player leaves its
        // entry null.
        var mainCamera = _battleContext.mainCamera.transform;
        var positions = _battleContext.stage.playersPosition;
        _battleContext.playerParameters = new BattleUnitRuntimeParameter[positions.Length];

        for (var i = 0; i < _startData.players.Length && i < positions.Length; i++)
        {
            if (_startData.players[i] == null)
            {
                continue;
            }
            var player = GameObjectUtility.AddChild(playArea, _startData.players[i].prefab, positions[i]);
            player.layer = LayerMask.NameToLayer("Unit");
            var playerBattleUnit = player.GetComponent<BattleUnit>();
            playerBattleUnit.Init(UnitType.PLAYER, _startData.players[i].parameter, _battleContext, BattleUnitMode.Wait);
            if (useLookAtCamera)
            {
                player.AddComponent<LookAt>().target = mainCamera;
            }
            // The slot index serves ResetPositionPlayers, and the runtime parameter stored at the
            // same index is what RegenerationPlayers carries over on a continue.
            _playerIndexes[playerBattleUnit] = i;
            _battleContext.playerParameters[i] = playerBattleUnit.unitContext.parameter;
        }
    }

    /// <summary>
    /// スペシャルモード用のプレイヤー読み込み
    /// </summary>
    void LoadSpModePlayers()
    {
        // 通常
        var mainCamera = _battleContext.mainCamera.transform;
        // Same steps as LoadPlayers but on the special-mode slot set, so playerParameters is sized
        // by those slots here.
        var positions = _battleContext.stage.spModePosition.playersPosition;
        _battleContext.playerParameters = new BattleUnitRuntimeParameter[positions.Length];

        for (var i = 0; i < _startData.players.Length && i < positions.Length; i++)
        {
            if (_startData.players[i] == null)
            {
                continue;
            }
            var player = GameObjectUtility.AddChild(playArea, _startData.players[i].prefab, positions[i]);
            player.layer = LayerMask.NameToLayer("Unit");
            var playerBattleUnit = player.GetComponent<BattleUnit>();
            playerBattleUnit.Init(UnitType.PLAYER, _startData.players[i].parameter, _battleContext, BattleUnitMode.Wait);
            if (useLookAtCamera)
            {
                player.AddComponent<LookAt>().target = mainCamera;
            }
            _playerIndexes[playerBattleUnit] = i;
            _battleContext.playerParameters[i] = playerBattleUnit.unitContext.parameter;
        }

        // フレンド1 & 2
        var friendPosition1 = _battleContext.stage.spModePosition.friendPosition1;
        // Friends spawn as PLAYER units on their own slot arrays; each gets a
        // PartnerSkillModeSwitcher fed with its skill interval and probability, and their
        // parameters are not stored in playerParameters.
        var friendPosition2 = _battleContext.stage.spModePosition.friendPosition2;

        // フレンド1
        for (var i = 0; i < _startData.friendParty1.Length && i < friendPosition1.Length; i++)
        {
            if (_startData.friendParty1[i] == null)
            {
                continue;
            }
            var player = GameObjectUtility.AddChild(playArea, _startData.friendParty1[i].prefab, friendPosition1[i]);
            player.layer = LayerMask.NameToLayer("Unit");
            var playerBattleUnit = player.GetComponent<BattleUnit>();
            playerBattleUnit.Init(UnitType.PLAYER, _startData.friendParty1[i].parameter, _battleContext, BattleUnitMode.Wait);
            var switcher = playerBattleUnit.gameObject.AddComponent<PartnerSkillModeSwitcher>();
            switcher.skillIntervalTime = _startData.friendParty1[i].parameter.skillIntervalTime;
            switcher.invokeSkillProbability = _startData.friendParty1[i].parameter.invokeSkillProbability;
            if (useLookAtCamera)
            {
                player.AddComponent<LookAt>().target = mainCamera;
            }
            // Friend units are keyed in _playerIndexes by their index within their own party.
            _playerIndexes[playerBattleUnit] = i;
        }

        // フレンド2
        for (var i = 0; i < _startData.friendParty2.Length && i < friendPosition2.Length; i++)
        {
            // Friend party 2 repeats the friend party 1 steps on friendPosition2.
            if (_startData.friendParty2[i] == null)
            {
                continue;
            }
            var player = GameObjectUtility.AddChild(playArea, _startData.friendParty2[i].prefab, friendPosition2[i]);
            player.layer = LayerMask.NameToLayer("Unit");
            var playerBattleUnit = player.GetComponent<BattleUnit>();
            playerBattleUnit.Init(UnitType.PLAYER, _startData.friendParty2[i].parameter, _battleContext, BattleUnitMode.Wait);
            var switcher = playerBattleUnit.gameObject.AddComponent<PartnerSkillModeSwitcher>();
            switcher.skillIntervalTime = _startData.friendParty2[i].parameter.skillIntervalTime;
            switcher.invokeSkillProbability = _startData.friendParty2[i].parameter.invokeSkillProbability;
            if (useLookAtCamera)
            {
                player.AddComponent<LookAt>().target = mainCamera;
            }
            _playerIndexes[playerBattleUnit] = i;
        }
    }

    /// <summary>
    /// Moves each unit in players back to the stage slot it was spawned on; every such unit must
    /// have an entry in _playerIndexes, otherwise the dictionary lookup throws.
    /// </summary>
    void ResetPositionPlayers()
    {
        var positions = _battleContext.stage.playersPosition;
        foreach (var unit in _battleContext.players)
        {
            var position = positions[_playerIndexes[unit]];
            unit.transform.position = position.position;
        }
    }

    /// <summary>
    /// Returns the current wave's enemies to their spawn slots by their stored index and calls
    /// ResetDropItemCount on each enemy's parameter.
    /// </summary>
    void ResetPositionNormalEnemies()
    {
        var positions = _battleContext.stage.enemiesPosition;
        foreach (var unit in _battleContext.enemies)
        {
            var position = positions[_enemyIndexes[unit]];
            unit.transform.position = position.position;
            unit.unitContext.parameter.ResetDropItemCount();
        }
    }

    /// <summary>
    /// 次のwaveにボスが居るか？
    /// </summary>
    /// <returns>The in next wave.</returns>
    bool ExistsBossInNextWave()
    {
        // waveNumber already points at the next wave because LoadNormalEnemies post-increments it.
        // With waveCount 3, waveNumber 3 returns false, while waveNumber 1 checks waves[1].
        if(_battleContext.startData.waveCount <= _battleContext.waveNumber) {
            return false;
        }
        var wave = _startData.waves[_battleContext.waveNumber];
        // True as soon as any listed enemy is a boss; the wave's optional enemy is not checked.
        foreach (var enemy in wave.enemies) {
            if (enemy.parameter.type == EnemyType.BOSS) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 敵読み込み
    /// </summary>
    void LoadNormalEnemies(BattleUnitMode mode, bool isVisibleBoss = true)
    {
        // Every call consumes one wave: it reads waves[waveNumber] and leaves waveNumber one
        // higher, so calling after the last wave indexes past the array.
        var mainCamera = _battleContext.mainCamera.transform;
        var positions = _battleContext.stage.enemiesPosition;

        var waves = _startData.waves;
        var wave = waves[_battleContext.waveNumber++];

        // dynamicなenemiesに、エネミーの結果を格納
        var dynamicEnemies = new List<BattleUnitData>(wave.enemies);

        // バトルコンテキストにドロップアイテムを格納
        _battleContext.currentDropItems = wave.dropItems;

        // オプションを格納
        if (wave.optionalEnemy != null && RandomUtility.IsHitPercent(wave.optionalEnemyAppearProbability)) {

            // The optional enemy joins only when IsHitPercent passes with the wave's probability;
            // isOption is set on its shared parameter so BattleResultRegister records it on death.
            // The list is a copy, so wave.enemies itself does not grow.
            wave.optionalEnemy.parameter.isOption = true;
            dynamicEnemies.Add(wave.optionalEnemy);
        }

        // エネミーの設定
        var index = 0;
        // index counts only spawned enemies, so a null entry uses no slot: enemies [A, null, B]
        // take slots 0 and 1. There must be at least as many enemy slots as non-null enemies.
        foreach (var enemyData in dynamicEnemies) {
            if (enemyData == null) {
                continue;
            }
            
            var enemy = GameObjectUtility.AddChild(playArea, enemyData.prefab, positions[index]);
            enemy.layer = LayerMask.NameToLayer("Unit");
            var enemyBattleUnit = enemy.GetComponent<BattleUnit>();

            // Under Deactive only bosses stay Deactive and the others become Wait. Bosses are
            // hidden only when isVisibleBoss is false, as in the opening wave from LoadInitial.
            var newMode = mode;
            if (mode == BattleUnitMode.Deactive && enemyData.parameter.type != EnemyType.BOSS) {
                newMode = BattleUnitMode.Wait;
            }
            var canVisible = isVisibleBoss || enemyData.parameter.type != EnemyType.BOSS;
            enemyBattleUnit.Init(UnitType.ENEMY, enemyData.parameter, _battleContext, newMode, canVisible);
            if (useLookAtCamera) {
                enemy.AddComponent<LookAt>().target = mainCamera;
            }
            // Kept for ResetPositionNormalEnemies on a continue.
            _enemyIndexes[enemyBattleUnit] = index;
            index += 1;
        }
    }

    /// <summary>
    /// エフェクト読み込み（animationが終了したら消える）
    /// </summary>
    void LoadAutoDestroyEffect(GameObject effect, System.Action callback = null)
    {
        // Effects are parented to the surface effect camera with rotation reset. The callback, if
        // any, is hooked to AutoDestoryAnimation's OnDestoryObject event, which is how start, lose
        // and boss effects chain into the next step.
        var effectObject = GameObjectUtility.AddChild(_battleContext.surfaceEffectCamera, effect);
        effectObject.transform.rotation = Quaternion.identity;
        var autoDestoryAnimation = effectObject.AddComponent<AutoDestoryAnimation>();
        if (callback == null) {
            return;
        }
        autoDestoryAnimation.OnDestoryObject += callback;
    }

    /// <summary>
    /// エフェクト読み込み（animationが終了したら消え、その後callbackが呼ばれる）
    /// </summary>
    void LoadEffect(GameObject effect, System.Action callback = null)
    {
        // Unlike LoadAutoDestroyEffect no auto-destroy component is added; the callback runs from
        // a coroutine that polls the effect's legacy animation, and with no callback the effect is
        // only spawned.
        var effectObject = GameObjectUtility.AddChild(_battleContext.surfaceEffectCamera, effect);
        effectObject.transform.rotation = Quaternion.identity;
        
        if (callback == null) {
            return;
        }
        StartCoroutine(CallbackOnFinishAnimation(effectObject, callback));
    }

    void LoadFeverEffect(GameObject effect)
    {
        // Spawns the fever banner; FeverTimeFinishAnimation later removes it and starts the fever
        // countdown.
        var effectObject = GameObjectUtility.AddChild(_battleContext.surfaceEffectCamera, effect);
        //in order to make UI Label visible (or UI in general) but this will also make all other assets invisible since they are inclided in all Layers
		effectObject.layer = Config.LAYER_2DGUI;
    	effectObject.transform.rotation = Quaternion.identity;
        
        StartCoroutine(FeverTimeFinishAnimation(effectObject));
    }

    /// <summary> animationが終了したら、callbackする </summary>
    IEnumerator CallbackOnFinishAnimation(GameObject go, System.Action callback)
    {
        // Waits one frame per loop while the legacy animation plays, then calls back; the effect
        // object needs an Animation component for go.animation to be usable.
        while (go.animation.isPlaying) {
            yield return 0f;
        }
        callback();
    }

    IEnumerator FeverTimeFinishAnimation(GameObject go)
    {
        // After a fixed 1.85 second wait the banner is destroyed, then the fever count UI is shown
        // and the timer flag set, so the countdown starts only once the banner is gone.
        yield return new WaitForSeconds(1.85f);
        Object.Destroy(go);
        go = null;

        _battleContext.ui.ShowFeverModeCount(true);
		_battleContext.battleFeverComponent.timeCountStart = true;

    }

    #region Battle

    /// <summary>
    /// バトル開始エフェクト
    /// </summary>
    void OnFinishStartEffect()
    { 
        // すでにボスが登場してるか
        var hasBossAppear = false;
        // Runs when the opening effect ends; each boss already among the spawned enemies gets
        // StartAnime.
        foreach (var enemy in _battleContext.enemies) {
            if (enemy.unitContext.initialParameter.type != EnemyType.BOSS) {
                continue;
            }
            enemy.brain.StartAnime();  
            hasBossAppear = true;
        }

        // With no boss the wave starts now; with a boss the boss music plays and
        // OnFinishBossUnitAppear starts the wave once the context raises OnFinishBossAppear.
        if( hasBossAppear == false ) {
            StartWave();
            return;
        } else {
            PlayBossBgm();
            _battleContext.OnFinishBossAppear += OnFinishBossUnitAppear;
        }
    }

    /// <summary>
    /// Wave開始通知（タイマーを開始させる）
    /// </summary>
    void StartWave()
    {
        // After the notice, every brain goes to Idle unless keepInactiveOnStartWave is set; the
        // flag is cleared here, so it holds back just one start.
        _battleContext.NoticeStartWave();
        if( _battleContext.keepInactiveOnStartWave ) {
            _battleContext.keepInactiveOnStartWave = false;
            return;
        }
        foreach (var brain in _battleContext.brains) {
            brain.SwitchMode(BattleUnitMode.Idle);
        }
    }

    void StartSpMode()
    {
        // Special modes have no further waves: players switch to SpMode, and a distance counter
        // and a battle manager, given this loader and the start data's enemy loop, are added to
        // this object and published on the context. Fever items may drop from now on.
        _battleContext.NoticeStartWave();

        _battleContext.ui.PauseButton.SetActive(true);

        // 味方は走りだす
        foreach (var player in _battleContext.players) {
            player.brain.SwitchMode(BattleUnitMode.SpMode);
        }

        // 各機能追加（距離計算、敵生成）
        var spDisCounter = gameObject.AddComponent<SpModeDistanceCounter>();
        spDisCounter.Init(_battleContext);

        var spBattleMgr = gameObject.AddComponent<SpModeBattleManager>();
        spBattleMgr.Init(_battleContext, this, spDisCounter, _startData.enemyLoop);

        _battleContext.spDisCounter = spDisCounter;
        _battleContext.spBattleMgr = spBattleMgr;

        // feverアイテムを落とす
        _battleContext.canDropFeverItem = true;

        _battleContext.ui.ShowSpModeCount();
    }

    void ContinueSpMode()
    {
        // Resumes a competition after a continue: players run again with the counter and manager
        // from StartSpMode, fever item drops are turned off, and NoticeFever(true) is raised.
        _battleContext.NoticeStartWave();
        
        _battleContext.ui.PauseButton.SetActive(true);
        
        // 味方は走りだす
        foreach (var player in _battleContext.players) {
            player.brain.SwitchMode(BattleUnitMode.SpMode);
        }

        _battleContext.canDropFeverItem = false;
        _battleContext.battleFeverComponent.NoticeFever(true);
    }

    /// <summary>
    /// 勝利/敗北
    /// </summary>
    /// <param name="isWin">true=勝利</param>
    void OnFinishWave(bool isWin)
    {
        // Every unit goes to Wait first, even when retired, and a retired battle stops there. A
        // win ends the battle only when waveNumber equals waveCount: with 3 waves, a win at
        // waveNumber 2 does nothing here, a win at waveNumber 3 plays the win effect.
        foreach (var brain in _battleContext.brains) {
            brain.SwitchMode(BattleUnitMode.Wait);
        }

        // クリア条件を満たしていたら、この処理は行わないように
        if (_battleContext.isRetired) {
            return;
        }

        if (isWin && _battleContext.startData.waveCount == _battleContext.waveNumber) {
            // Effects start after 0.1 s through the CoroutineUtility singleton. NoticeWinBattle
            // fires when the win animation stops, NoticeLoseBattle after the lose effect destroys
            // itself; the handler unsubscribes after the final win so it is not called again.
            Singleton<CoroutineUtility>.Instance.WaitAndExecute(0.1f, () => {
                LoadEffect(winEffect, _battleContext.NoticeWinBattle);
            });
            _battleContext.OnFinishWave -= OnFinishWave;
        } else if (isWin == false) {
            Singleton<CoroutineUtility>.Instance.WaitAndExecute(0.1f, () => {
                LoadAutoDestroyEffect(loseEffect, _battleContext.NoticeLoseBattle);
            });
        }
    }

    /// <summary>
    /// Waveをリロードする
    /// </summary>
    void RestartWave()
    {
        // Sets up the next wave without a boss: notify, move players back, spawn the wave in Wait
        // with bosses visible, and start it when the start effect ends. The camera reset is
        // invoked with zero delay rather than called directly.
        _battleContext.NoticeInitWave();
        ResetPositionPlayers();
        LoadNormalEnemies(BattleUnitMode.Wait, true);
        LoadAutoDestroyEffect(startEffect, StartWave);
        Invoke("ResetCamera", 0);
    }

    void OnFinishBattleSpMode()
    {
        // Ends a special-mode run as a loss: pause button hidden, units to Wait, enemy spawning
        // turned off, then the lose effect leads to NoticeLoseBattle. spBattleMgr is set only by
        // StartSpMode, which has to have run.
        _battleContext.ui.PauseButton.SetActive(false);

        // プレイヤと敵キャラを止める
        foreach (var brain in _battleContext.brains) {
            brain.SwitchMode(BattleUnitMode.Wait);
        }
        _battleContext.spBattleMgr.allowEnemyAppear = false;

        LoadAutoDestroyEffect(loseEffect, _battleContext.NoticeLoseBattle);
    }

    void ResetCamera()
    {
        // Called by name through Invoke from RestartWave and LoadBossUnit, and directly from
        // StartContinueCoroutine.
        _battleContext.mainCamera.moveNow = true;
    }

    /// <summary>
    /// ボス戦の場合の読み込み処理
    /// </summary>
    void LoadBoss()
    {
        // The giant boss uses its own slot and the BattleBoss component, starts Deactive, and is
        // stored on the context for ResetPositionBoss; OnFinishBossAppear later releases the
        // camera and starts the battle.
        var boss = _startData.giantBoss;
        var enemy = GameObjectUtility.AddChild(playArea, boss.prefab, _battleContext.stage.giantBossPosition);
        enemy.layer = LayerMask.NameToLayer("Unit");
        var enemyUnit = enemy.GetComponent<BattleBoss>();
        enemyUnit.Init(boss.parameter, _battleContext, BattleUnitMode.Deactive);
        _battleContext.giantBoss = enemyUnit;
        _battleContext.OnFinishBossAppear += OnFinishBossAppear;

        StartCoroutine(FixedCameraCorutine());
    }

    /// <summary>
    /// Bossの位置をリセット
    /// </summary>
    void ResetPositionBoss()
    {
        // Used on a boss continue: the boss object is kept and only moved back to its slot.
        _battleContext.giantBoss.transform.position = _battleContext.stage.giantBossPosition.position;
    }
    
    /// <summary>
    /// カメラを固定する
    /// </summary>
    /// <returns>The camera corutine.</returns>
    IEnumerator FixedCameraCorutine()
    {
        // Skips one frame before fixing the camera.
        yield return 0;
        _battleContext.mainCamera.fixedCamera = true;
    }

    /// <summary>
    /// プレイヤの登場に合わせて、カメラを通常に戻す
    /// </summary>
    void OnFinishBossAppear()
    {
        // Releases the camera fixed by FixedCameraCorutine and plays the start effect, whose end
        // calls StartWave.
        _battleContext.mainCamera.fixedCamera = false;
        LoadAutoDestroyEffect(startEffect, StartWave);
    }

    #endregion

    #region Wave

    /// <summary>
    /// Wave間のNウエーブをロードする
    /// </summary>
    void OnFinishWaveInterval()
    {
        // Starts recording if none is running, then sets up the next wave: with a boss in it, the
        // boss UI effect plays and LoadBossUnit runs after bossAppearDelayTime seconds (1.0 by
        // default); otherwise RestartWave runs at once.
        if (!Singleton<EveryplayManager>.Instance.IsRecording()) {
            Singleton<EveryplayManager>.Instance.StartRecording();
        }

        if (ExistsBossInNextWave()) {
            _battleContext.NoticeStartBossAppearUIEffect();
            LoadAutoDestroyEffect(bossAppearUIEffect);
            Invoke("LoadBossUnit", bossAppearDelayTime);
        } else {
            RestartWave();
        }
    }

    /// <summary>
    /// ボスが居ないWaveの場合、RestartWaveの代わりにHPMPを残して、ボス戦スタートにする
    /// </summary>
    void LoadBossUnit()
    {
        // Like RestartWave, but the wave loads with bosses Deactive and the boss music, and no
        // start effect plays; the wave starts from OnFinishBossUnitAppear. Players are only moved
        // back to their slots, not re-created.
        _battleContext.NoticeInitWave();
        ResetPositionPlayers();
        LoadNormalEnemies(BattleUnitMode.Deactive, true);
        PlayBossBgm();
        Invoke("ResetCamera", 0);
        _battleContext.OnFinishBossAppear += OnFinishBossUnitAppear;
    }

    /// <summary>
    /// ボスのアニメーションが終了したら次のbattleを開始する
    /// </summary>
    void OnFinishBossUnitAppear()
    {
        // Bridges the context's boss-appear event to StartWave.
        StartWave();
    }

    #endregion

    #region 継続処理

    /// <summary>
    /// 継続情報を受け取って、各種初期化
    /// </summary>
    /// <param name="continueData">Continue data.</param>
    public void Continue(BattleContinueModel continueData)
    {
        // Players are re-created and enemies or the boss are put back per battle type, then play
        // resumes one frame later; JOINT and COMPETITION share the competition enemy reset, and a
        // type not listed skips the rebuild but still resumes.
        _battleContext.NoticeContinue();
        switch (_startData.battleType) {
            case BattleType.NORMAL:
            case BattleType.CHALLENGE:
                RegenerationPlayers(continueData);
                ResetPositionNormalEnemies();
                break;
            case BattleType.BOSS:
                RegenerationPlayers(continueData);
                ResetPositionBoss();
                break;
            case BattleType.JOINT:
                RegenerationPlayersOfJoint(continueData);
                ResetPositionNormalEnemiesOfCompetition();
                break;
            case BattleType.COMPETITION:
                RegenerationPlayersOfCompetition(continueData);
                ResetPositionNormalEnemiesOfCompetition();
                break;
            case BattleType.SOCIAL_BUNDLE:
                RegenerationPlayers(continueData);
                ResetPositionNormalEnemies();
                break;
        }
        StartCoroutine(StartContinueCoroutine());
    }

    /// <summary>
    /// 継続の場合、開始までの時間差をつくる
    /// </summary>
    /// <returns>The continue coroutine.</returns>
    IEnumerator StartContinueCoroutine()
    {
        // The one-frame wait lets the regenerated units exist before the camera reset and restart;
        // COMPETITION resumes through ContinueSpMode, every other type, JOINT included, through
        // StartWave.
        yield return 0;
        ResetCamera();
        switch (_startData.battleType) {
            case BattleType.COMPETITION:
                ContinueSpMode();
                break;
            default:
                StartWave();
                break;
        }
    }

    /// <summary>
    /// 味方を再生成する
    /// </summary>
    /// <param name="continueData"> 継続に必要な情報 </param>
    void RegenerationPlayers(BattleContinueModel continueData)
    {
        // Spawns new player objects on their original slots, each initialised from both its start
        // parameter and its previous runtime parameter; _playerIndexes is cleared first so only
        // the new units are mapped.
        var mainCamera = _battleContext.mainCamera.transform;

        var positions = _battleContext.stage.playersPosition;
        // recoveryVolume is a percentage: 50 becomes 0.5, so a start HP of 1200 comes back as 600,
        // and the int cast drops any fraction.
        var recoveryVolume = continueData.recoveryVolume / 100f;
        _playerIndexes.Clear();

        var endData = _battleContext.endData;

        for (var i = 0; i < _startData.players.Length && i < positions.Length; i++){
            if(_startData.players[i] == null) {
                continue;
            }

            // guiObject
            var player = GameObjectUtility.AddChild(playArea, _startData.players[i].prefab, positions[i]);
            player.layer = LayerMask.NameToLayer("Unit");
            var playerBattleUnit = player.GetComponent<BattleUnit>();

            var parameter = _startData.players[i].parameter;
            // The previous parameter at the same index is edited in place: hp is recomputed from
            // the start hp, not from the HP at defeat.
            var prevParameter = _battleContext.playerParameters[i];
            // 開始時から比べてHP&MPを増やす
            prevParameter.hp = (int)(parameter.hp * recoveryVolume);

            if (continueData.skillBonus) {
               // skillBonus sets skillCount to a fixed 10 and ultraSkillBonus sets ultraSkillPower
               // to 1; without them the previous values carry over.
               prevParameter.skillCount = 10;
            }

            if (continueData.ultraSkillBonus) {
                prevParameter.ultraSkillPower = 1f;
            }

            // 通常Waveの場合敵が引き継がれるので、consumeを初期化する
            prevParameter.powerRecoveryItemCount = 0;
            prevParameter.allPowerRecoveryItemCount = 0;
            prevParameter.hpRecoveryItemCount = 0;

            // This Init overload receives both the start parameter and the adjusted previous one,
            // and the unit waits until StartWave switches it to Idle.
            playerBattleUnit.Init(UnitType.PLAYER, parameter, prevParameter, _battleContext, BattleUnitMode.Wait);

            if (useLookAtCamera) {
                player.AddComponent<LookAt>().target = mainCamera;
            }

            // ContinuePowerupComponent is attached only when the continue data asks for it.
            if (continueData.attachPowerupComponent) {
                playerBattleUnit.gameObject.AddComponent<ContinuePowerupComponent>().Init(playerBattleUnit);
            }
            _playerIndexes[playerBattleUnit] = i;
        }
    }

    /// <summary>
    /// Players respawn 5 units behind the distance reached: competitionDistance 120 puts them at x
    /// 115, while ResetPositionNormalEnemiesOfCompetition moves enemies to 125. The slot
    /// transform's own position is changed before spawning, and units start Idle.
    /// </summary>
    void RegenerationPlayersOfCompetition(BattleContinueModel continueData)
    {
        var mainCamera = _battleContext.mainCamera.transform;

        var positions = _battleContext.stage.playersPosition;
        var recoveryVolume = continueData.recoveryVolume / 100f;
        _playerIndexes.Clear();

        var endData = _battleContext.endData;

        var distance = endData.competitionDistance;

        for (var i = 0; i < _startData.players.Length && i < positions.Length; i++){
            if(_startData.players[i] == null) {
                continue;
            }

            var position = positions[i];
            position.position = new Vector3(distance - 5, positions[i].position.y, positions[i].position.z);

            // guiObject
            var player = GameObjectUtility.AddChild(playArea, _startData.players[i].prefab, position);
            player.layer = LayerMask.NameToLayer("Unit");
            var playerBattleUnit = player.GetComponent<BattleUnit>();

            var parameter = _startData.players[i].parameter;
            // hp is recomputed from the start hp times recoveryVolume, and skillCount is raised to
            // at least the start value: start 3 and previous 1 gives 3.
            var prevParameter = _battleContext.playerParameters[i];
            // 開始時から比べてHP&MPを増やす
            prevParameter.hp = (int)(parameter.hp * recoveryVolume);
						// スキル使用回数
            prevParameter.skillCount = Mathf.Max(parameter.skillCount, prevParameter.skillCount);
            // 通常Waveの場合敵が引き継がれるので、consumeを初期化する
            prevParameter.powerRecoveryItemCount = 0;
            prevParameter.allPowerRecoveryItemCount = 0;
            prevParameter.hpRecoveryItemCount = 0;

            playerBattleUnit.Init(UnitType.PLAYER, parameter, prevParameter, _battleContext, BattleUnitMode.Idle);

            if (useLookAtCamera) {
                player.AddComponent<LookAt>().target = mainCamera;
            }
            _playerIndexes[playerBattleUnit] = i;
        }
    }

    /// <summary>
    /// Main players use the normal slots shifted like competition and carry only the HP recovery;
    /// friends are re-created from their start parameters on their special-mode slots.
    /// </summary>
    void RegenerationPlayersOfJoint(BattleContinueModel continueData)
    {
        var mainCamera = _battleContext.mainCamera.transform;

        // 通常
        var positions = _battleContext.stage.playersPosition;
        var recoveryVolume = continueData.recoveryVolume / 100f;
        _playerIndexes.Clear();

        var endData = _battleContext.endData;
        var distance = endData.competitionDistance;

        for (var i = 0; i < _startData.players.Length && i < positions.Length; i++){
            if(_startData.players[i] == null) {
                continue;
            }

            var position = positions[i];
            position.position = new Vector3(distance - 5, positions[i].position.y, positions[i].position.z);

            // guiObject
            var player = GameObjectUtility.AddChild(playArea, _startData.players[i].prefab, position);
            player.layer = LayerMask.NameToLayer("Unit");
            var playerBattleUnit = player.GetComponent<BattleUnit>();

            var parameter = _startData.players[i].parameter;
            var prevParameter = _battleContext.playerParameters[i];
            // 開始時から比べてHP&MPを増やす
            prevParameter.hp = (int)(parameter.hp * recoveryVolume);

            playerBattleUnit.Init(UnitType.PLAYER, parameter, prevParameter, _battleContext, BattleUnitMode.Idle);

            if (useLookAtCamera) {
                player.AddComponent<LookAt>().target = mainCamera;
            }
            _playerIndexes[playerBattleUnit] = i;
        }


        // フレンド1 & 2
        var friendPosition1 = _battleContext.stage.spModePosition.friendPosition1;
        var friendPosition2 = _battleContext.stage.spModePosition.friendPosition2;

        // フレンド1
        for (var i = 0; i < _startData.friendParty1.Length && i < friendPosition1.Length; i++)
        {
            // A friend returns only while its friendMaxDistance is at least the distance reached:
            // distance 300 with a maximum of 250 skips it.
            if(_startData.friendParty1[i] == null || _startData.friendParty1[i].parameter.friendMaxDistance < distance) {
                continue;
            }

            // Friends are placed on the friend slot with the same index.
            var position = friendPosition1[i];
            position.position = new Vector3(distance - 5, friendPosition1[i].position.y, friendPosition1[i].position.z);

            // guiObject
            var player = GameObjectUtility.AddChild(playArea, _startData.friendParty1[i].prefab, position);
            player.layer = LayerMask.NameToLayer("Unit");
            var playerBattleUnit = player.GetComponent<BattleUnit>();

            playerBattleUnit.Init(UnitType.PLAYER, _startData.friendParty1[i].parameter, _battleContext, BattleUnitMode.Idle);

            if (useLookAtCamera) {
                player.AddComponent<LookAt>().target = mainCamera;
            }
            _playerIndexes[playerBattleUnit] = i;

        }

        // フレンド2
        for (var i = 0; i < _startData.friendParty2.Length && i < friendPosition2.Length; i++)
        {
            // Friend party 2 applies the same distance rule on friendPosition2.
            if(_startData.friendParty2[i] == null || _startData.friendParty2[i].parameter.friendMaxDistance < distance) {
                continue;
            }

            var position = friendPosition2[i];
            position.position = new Vector3(distance - 5, friendPosition2[i].position.y, friendPosition2[i].position.z);

            // guiObject
            var player = GameObjectUtility.AddChild(playArea, _startData.friendParty2[i].prefab, position);
            player.layer = LayerMask.NameToLayer("Unit");
            var playerBattleUnit = player.GetComponent<BattleUnit>();

            playerBattleUnit.Init(UnitType.PLAYER, _startData.friendParty2[i].parameter, _battleContext, BattleUnitMode.Idle);

            if (useLookAtCamera) {
                player.AddComponent<LookAt>().target = mainCamera;
            }
            _playerIndexes[playerBattleUnit] = i;

        }
    }

    /// <summary>
    /// Moves each remaining enemy 5 units ahead of the distance reached, keeping y and z, and
    /// switches it to Idle; distance 120 gives x 125, a 10-unit gap from players at 115.
    /// </summary>
    void ResetPositionNormalEnemiesOfCompetition()
    {
        var endData = _battleContext.endData;
        var distance = endData.competitionDistance;
        foreach (var unit in _battleContext.enemies) {
            var goUnit = unit.gameObject;
            var position = goUnit.transform;
            position.position = new Vector3(distance + 5, position.position.y, position.position.z);
            unit.brain.SwitchMode(BattleUnitMode.Idle);
        }
    }

    #endregion


    /// <summary>
    /// Plays the start data's normal clip; a missing loader or clip leaves the current music
    /// untouched.
    /// </summary>
    void playBGM ()
    {
        if (bgmLoader == null) {
            return;
        }
        if (_battleContext.startData.bgm == null) {
            return;
        }
        bgmLoader.clip = _battleContext.startData.bgm;
        bgmLoader.Play();
    }


    /// <summary>
    /// Fever start shows the fever banner and switches to the boss track; fever finish hides the
    /// fever count and returns to the normal track.
    /// </summary>
    void FeverModeStarts ()
    {
        LoadFeverEffect(feverTimeEffect);
        PlayBossBgm();
    }

    void FeverModeFinishes ()
    {
        _battleContext.ui.ShowFeverModeCount(false);
        playBGM();
    }

    /// <summary>
    /// Same guards as playBGM, with the boss clip; without one the current music keeps playing.
    /// </summary>
    void PlayBossBgm ()
    {
        if (bgmLoader == null) {
            return;
        }
        if (_battleContext.startData.bossBgm == null) {
            return;
        }
        bgmLoader.clip = _battleContext.startData.bossBgm;
        bgmLoader.Play();
    }

    void LoadDamageText ()
    {
        // The factory object is named and parented under playArea, and its DamageTextFactory is
        // published on the context, which gets null if the prefab lacks that component.
        if (_battleContext.setting.damageText.damageTextPrefab == null) {
            return;
        }
        var text = GameObjectUtility.AddChild("Damage Text Factory", playArea, _battleContext.setting.damageText.damageTextPrefab);
        _battleContext.damageTextFactory = text.GetComponent<DamageTextFactory>();
    }
}
