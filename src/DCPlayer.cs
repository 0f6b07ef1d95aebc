/*
 * Holds one side's state in a match: its camp, HP, leaders, a four-slot hand and a draw stack,
 * plus the AI strategies when the side is the dungeon. init builds the leaders and the stack. The
 * draw methods move pieces from the stack into the hand slots, run the UI animations and report
 * through a done callback. The turn methods switch hand and leader UI modes and track what was
 * played this turn. Slots 0 and 1 are the playable hand, and slots 2 and 3 hold queued pieces that
 * later shift into them.
 */
using UnityEngine;
using System.Collections.Generic;

public class DCPlayer : DCBase
{
    public enum Camp
    {
        Hero = 0,
        Dungeon = 1
    }

    public UISlider hpBar;
    public UILabel hpLabel;
    public IDungeonStrategy[] dungeonStrategy;
    public DungeonHeroBehaviorController heroBehaviorController;

    private Camp _camp;
    private List<Chessman> _leader;
    /// <summary>
    /// Kept at four entries once initChessmanList has run; an empty slot holds null rather than
    /// being removed.
    /// </summary>
    private List<Chessman> _handChessman;
    /// <summary>
    /// Index 0 is drawn next and returned pieces are appended, so between shuffles the list works
    /// as a queue.
    /// </summary>
    private List<Chessman> _chessmanStack;
    private float _maxHp;
    private float _currentHp;
    private float _hpBarValue;
    private bool _didPlayChessmanInTurn = true;
    /// <summary>
    /// One flag per leader, indexed like _leader. Two exist by default; a dungeon side resizes the
    /// array to its leader count when its leaders are set up.
    /// </summary>
    private bool[] _leaderPlayedInTurn = new bool[2]{true, true};

    public Camp camp { get { return _camp; } }
    public Camp againstCamp { get { return _camp == Camp.Dungeon ? Camp.Hero : Camp.Dungeon; } }
    public float campHp
    {
        get { return _currentHp; }
        set
        {
            // Clamped to 0..max, so with max 100 setting 150 stores 100 and setting -5 stores 0;
            // the bar ratio is recomputed from the clamped value.
            _currentHp = Mathf.Clamp(value, 0, _maxHp);
            _hpBarValue = _currentHp / _maxHp;
        }
    }
    public float maxCampHp { get { return _maxHp; } }
    public List<Chessman> leader { get { return _leader; } }
    public List<Chessman> hand { get { return _handChessman; } }
    public List<Chessman> stack { get { return _chessmanStack; } }

    /// <summary>
    /// リーダーと積み上げのデータを設定
    /// 主人公と敵で位置・配置方向が逆のため、初期化時に場所と方向を取得する
    /// </summary>
    public void init(GamePlayManager gm,
                     Camp playerCamp,
                     List<ChessmanData> leaderData,
                     List<ChessmanData> stackData,
                     float maxHP)
    {
        // The camp must be set first, because the leader and stack builders pass the camp property
        // to the factory.
        _camp = playerCamp;
        Transform unitParent = playerCamp == Camp.Hero ? gm.heroStack.transform : gm.dungeonStack.transform;

        _currentHp = _maxHp = maxHP;

        // Dungeon sides take any number of leaders, hidden, and resize the played flags; hero
        // sides take at most two, laid out at stack positions 4 and 5.
        if (playerCamp == Camp.Dungeon)
        {
            initDungeonLeader(gm, unitParent, leaderData);
        }
        else
        {
            initLeader(gm, unitParent, leaderData);
        }

        initChessmanList(unitParent, stackData);
    }

    #region Dungeon Api
    public void setDungeonStrategy(DungeonData.StrategyData[] strategy)
    {
        // With no data a single FooStrategy is used. init is not called on it, so its id list
        // stays null and it accepts every chessman with a zero skip rate.
        if (strategy == null)
        {
            dungeonStrategy = new IDungeonStrategy[]{ScriptableObject.CreateInstance("FooStrategy") as IDungeonStrategy};
            return;
        }

        dungeonStrategy = new IDungeonStrategy[strategy.Length];
        for (int i = 0; i < strategy.Length; i++)
        {
            // Strategies are created by type name. A name that does not yield an IDungeonStrategy
            // gives null here and is replaced by RandomStrategy after an error is logged.
            IDungeonStrategy s = ScriptableObject.CreateInstance(strategy[i].name) as IDungeonStrategy;
            if (s == null)
            {
                Debug.LogError("[DCPlayer][setDungeonStrategy] Cannot create strategy " + strategy[i].name + ". Use default strategy");
                s = ScriptableObject.CreateInstance("RandomStrategy") as IDungeonStrategy;
            }
            dungeonStrategy[i] = s;
            dungeonStrategy[i].init(strategy[i].chesspieces, strategy[i].param, strategy[i].skipRate);
        }
    }

    public void setDungeonHeroBehavior(DungeonBehaviorData[] behaviorData)
    {
        // Any previous controller is destroyed before a new component is added, so repeated calls
        // don't pile up controllers.
        if (heroBehaviorController != null)
        {
            Destroy(heroBehaviorController);
        }

        heroBehaviorController = gameObject.AddComponent<DungeonHeroBehaviorController>();
        heroBehaviorController.init(behaviorData);
    }
    #endregion

    #region Draw Chessman API
    public void shuffle()
    {
        // Swaps each index with a random index anywhere in the list, then posts "player shuffle"
        // so that listeners can react.
        for (int i = 0; i < _chessmanStack.Count; i++)
        {
            int r = Random.Range(0, _chessmanStack.Count);
            Chessman temp = _chessmanStack[i];
            _chessmanStack[i] = _chessmanStack[r];
            _chessmanStack[r] = temp;
        }
        Nomads.NotificationCenter.DefaultCenter().postNotification("player shuffle", this, null);
    }

    /// <summary>
    /// 把目前的手牌放回牌堆
    /// 並重新洗牌再抽
    /// </summary>
    public void redrawFullChessman(GamePlayManager gm, System.Action done)
    {
        StartCoroutine(_redrawFull(gm, done));
    }

    private System.Collections.IEnumerator _redrawFull(GamePlayManager gm, System.Action done)
    {
        float duration = 0.5f;
        float delay = 0.1f;
        int count = 0;
        int finished = 0;

        yield return new WaitForSeconds(0.2f);
        for (int i = 0; i < 4; i++)
        {
            if (_handChessman[i] != null)
            {
                Chessman c = _handChessman[i];
                _handChessman[i] = null;
                // Each piece starts flying back 0.1 s after the previous one; count is raised
                // after the call, so the delays run 0, 0.1, 0.2. Its callback appends it to the
                // stack, and the arrival that brings finished up to count triggers the shuffle and
                // the full redraw.
                gm.uiController.chessmanMoveBackToStack(c, (GamePlayUIController.StackIndex)i, delegate(Chessman x)
                {
                    finished++;
                    pushChessmanStack(x);
                    if (finished == count)
                    {
                        didMoveBackChessman(gm, done);
                    }
                }, duration, delay * count);
                count++;
            }
        }
    }

    private void didMoveBackChessman(GamePlayManager gm, System.Action done)
    {
        shuffle();
        StartCoroutine(_didMoveBackChessman(gm, done));
    }

    private System.Collections.IEnumerator _didMoveBackChessman(GamePlayManager gm, System.Action done)
    {
        yield return new WaitForSeconds(0.1f);
        drawFullChessman(gm, done);
    }

    /// <summary>
    /// 把牌抽滿
    /// </summary>
    public void drawFullChessman(GamePlayManager gm, System.Action done)
    {
        float duration = 0.5f;
        float delay = 0.1f;
        int totalNum = 0;
        Chessman target = null;
        // Pops up to four pieces from the front of the stack into slots 0 to 3 in order,
        // overwriting them. When the stack runs out, later slots keep whatever they held, so this
        // expects an emptied hand, as _redrawFull leaves it.
        for (int i = 0; i < 4; i++)
        {
            if (tryPopChessmanStack(out target))
            {
                _handChessman[i] = target;
            }
            else
            {
                break;
            }
        }
        // Every occupied slot is animated with a delay of 0.1 s times its index; totalNum counts
        // the animations still running, and done fires when it drops to zero or at once if nothing
        // moved.
        for (int i = 0; i < 4; i++)
        {
            if (_handChessman[i] != null)
            {
                totalNum++;
                gm.uiController.moveStackChessman(_handChessman[i], true, (GamePlayUIController.StackIndex)i,
                                                  delegate(){
                                                      totalNum--;
                                                      if (totalNum == 0 && done != null)
                                                      {
                                                          done();
                                                      }
                                                  }, duration, delay * i);
            }
        }
        if (totalNum == 0 && done != null)
        {
            done();
        }
    }

    public void drawChessman(GamePlayManager gm, System.Action done)
    {
        // Both draw paths index slots 0 to 3 directly, so a hand of any other size is rejected
        // with an error and done is not called.
        if (_handChessman.Count != 4)
        {
            Debug.LogError("[DCPlayer][drawChessman] Length of hand chesspieces isn't 4");
            return;
        }

        if (_camp == Camp.Hero)
        {
            heroDrawChessman(gm, done);
        }
        else
        {
            dungeonDrawChessman(gm, done);
        }

    }
    #endregion

    #region Turn related
    /// <summary>
    /// Turns off input on the two playable slots, 0 and 1, and leaves their layout as it is.
    /// </summary>
    public void disableHandUIEvent()
    {
        // 不打開大圖
        for (int i = 0; i < 2; i++)
        {
            if (_handChessman[i] != null)
            {
                _handChessman[i].uiEventDisabled();
            }
        }
    }

    public void activateHandChessman()
    {
        // Opens a new turn for the hand: clears the played flag and gives slots 0 and 1 the hand
        // layout and hand input.
        _didPlayChessmanInTurn = false;
        for (int i = 0; i < 2; i++)
        {
            if (_handChessman[i] != null)
            {
                _handChessman[i].handLayout();
                _handChessman[i].uiEventHand();
            }
        }
    }

    public void enableHandChessmanDetail()
    {
        if (_handChessman == null)
        {
            return;
        }

        for (int i = 0; i < 2; i++)
        {
            if (_handChessman[i] != null)
            {
                _handChessman[i].uiEventDetailOnly();
            }
        }
    }

    public void inactivateHandChessman()
    {
        if (_handChessman == null)
        {
            return;
        }
        for (int i = 0; i < 2; i++)
        {
            if (_handChessman[i] != null)
            {
                _handChessman[i].disabledLayout();
                _handChessman[i].uiEventDisabled();
            }
        }
    }

    public void activateLeader()
    {
        // 打開所有上場的leader
        if (_leader != null)
        {
            // Starts the leaders' turn. Every played flag is reset, leaders in battle become
            // playable, and the others stay hidden. Flags are indexed by leader position, so the
            // flag array must be at least as long as the leader list.
            for (int i = 0; i < _leader.Count; i++)
            {
                _leaderPlayedInTurn[i] = false;

                if (_leader[i].inBattle)
                {
                    _leader[i].uiEventHand();
                    _leader[i].battlefieldLayout(true);
                }
                else
                {
                    _leader[i].uiEventDisabled();
                    _leader[i].hiddenLayout();
                }
            }
        }
    }

    /// <summary>
    /// Restores leader UI after holdLeaderUI and leaves the played flags alone. A leader already
    /// played this turn gets only the detail view back, and an unplayed one is treated as in
    /// activateLeader.
    /// </summary>
    public void releaseLeaderUI()
    {
        if (_leader != null)
        {
            for (int i = 0; i < _leader.Count; i++)
            {
                if (_leaderPlayedInTurn[i])
                {
                    // disable按鈕事件，但維持battlefield的layout
                    if (_leader[i].inBattle)
                    {
                        _leader[i].uiEventDetailOnly();
                    }
                } else {
                    if (_leader[i].inBattle)
                    {
                        _leader[i].uiEventHand();
                        _leader[i].battlefieldLayout(true);
                    }
                    else
                    {
                        _leader[i].uiEventDisabled();
                        _leader[i].hiddenLayout();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Disables every leader for a while; the played flags are kept so that releaseLeaderUI can
    /// restore the turn state.
    /// </summary>
    public void holdLeaderUI()
    {
        if (_leader != null)
        {
            for (int i = 0; i < _leader.Count; i++)
            {
                inactivateLeader(_leader[i]);
            }
        }
    }

    private void inactivateLeader(Chessman leaderChessman)
    {
        // disable按鈕事件
        // 入場狀態不會被放回牌堆，保持入場狀態
        if (leaderChessman.inBattle)
        {
            leaderChessman.uiEventDisabled();
            leaderChessman.disabledLayout();
        }
        else
        {
            leaderChessman.uiEventDisabled();
            leaderChessman.hiddenLayout();
        }
    }

    /// <summary>
    /// 確認是否有任何可以動作的棋子
    /// 手牌 與 主將
    /// </summary>
    public bool canDoSomething()
    {
        // The hand is checked only while no hand piece has been played this turn, and only in
        // slots 0 and 1; any action whose canPlay is true is enough.
        List<IChessmanAction> actions;
        if (!didPlayChessmanInTurn)
        {
            for (int i = 0; i < 2; i++)
            {
                if (hand[i] != null)
                {
                    actions = hand[i].getComponents<IChessmanAction>();
                    if (actions != null)
                    {
                        for (int j = 0; j < actions.Count; j++)
                        {
                            if (actions[j].canPlay())
                            {
                                return true;
                            }
                        }
                    }
                }
            }
        }
        // A leader not yet played counts if one of its actions is playable and its sp covers that
        // action's actionSP; sp 3 allows a cost of 3 but not 4. Whether the leader is in battle is
        // not checked here.
        if (_leader != null)
        {
            for (int i = 0; i < _leader.Count; i++)
            {
                if (!_leaderPlayedInTurn[i])
                {
                    actions = _leader[i].getComponents<IChessmanAction>();
                    if (actions != null)
                    {
                        for (int j = 0; j < actions.Count; j++)
                        {
                            if (actions[j].canPlay() && _leader[i].sp >= actions[j].actionSP())
                            {
                                return true;
                            }
                        }
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// 已經打出手牌
    /// 在此回合不能再打出任何手牌
    /// </summary>
    public void didPlayChessman(Chessman playedChessman)
    {
        _didPlayChessmanInTurn = true;
        // removeHandChessman empties the slot and detaches the piece's UI handler.
        removeHandChessman(playedChessman);
    }

    public bool didPlayChessmanInTurn
    {
        get
        {
            return _didPlayChessmanInTurn;
        }
    }

    /// <summary>
    /// 已經打出leader
    /// 這個回合不能再打出此leader
    /// </summary>
    public void didPlayedLeader(Chessman leaderChessman)
    {
        if (_leader == null)
        {
            return;
        }
        // A chessman not in the leader list is ignored. A played leader in battle keeps the detail
        // view with a disabled layout, and one out of battle is hidden.
        int index = _leader.IndexOf(leaderChessman);
        if (index >= 0)
        {
            _leaderPlayedInTurn[index] = true;
            if (leaderChessman.inBattle)
            {
                leaderChessman.uiEventDetailOnly();
                leaderChessman.disabledLayout();
            }
            else
            {
                leaderChessman.uiEventDisabled();
                leaderChessman.hiddenLayout();
            }
        }
    }

    public bool didPlayAnyLeader
    {
        get
        {
            if (_leader == null)
            {
                return false;
            }
            else
            {
                // Flags are true after init until activateLeader clears them, so this reads true
                // before the first leader turn.
                for (int i = 0; i < _leader.Count; i++)
                {
                    if (_leaderPlayedInTurn[i])
                    {
                        return true;
                    }
                }
                return false;
            }
        }
    }
    #endregion

    #region Draw Methods
    private void heroDrawChessman(GamePlayManager gm, System.Action done)
    {
        // 已沒有手牌的牌堆，再由主牌堆補滿
        fillHandSlot(gm, 0, delegate(){
            fillHandSlot(gm, 1, delegate(){
                fillNextSlot(gm, done);
            });
        });
    }

    private void dungeonDrawChessman(GamePlayManager gm, System.Action done)
    {
        // Each null slot found is removed and a null appended, so the list keeps four entries and
        // later pieces move forward. Then every null slot is filled from the stack in order until
        // the stack runs out. Nothing is animated and done is called synchronously.
        for (int i = 0; i < 4; i++)
        {
            if (_handChessman[i] == null)
            {
                _handChessman.RemoveAt(i);
                _handChessman.Add(null);
            }
        }

        Chessman target = null;
        for (int i = 0; i < 4; i++)
        {
            if (_handChessman[i] == null)
            {
                if (tryPopChessmanStack(out target))
                {
                    _handChessman[i] = target;
                }
                else
                {
                    break;
                }
            }
        }
        if (done != null)
        {
            done();
        }
    }

    private void removeHandChessman(Chessman chessman)
    {
        int index = _handChessman.IndexOf(chessman);
        if (index >= 0)
        {
            // A piece not in the hand only logs a warning.
            _handChessman[index].setUIHandler(null);
            _handChessman[index] = null;
        }
        else
        {
            Debug.LogWarning("[DCPlayer][removeHandChessman] Cannot remove hand chessman since it isn't in hand list");
        }
    }

    private void fillHandSlot(GamePlayManager gm, int index, System.Action done)
    {
        if (_handChessman[index] == null)
        {
            float duration = 0.5f;
            float delay = 0.0f;
            GamePlayUIController uiController = gm.uiController;
            GamePlayUIController.StackIndex uiIndex = (GamePlayUIController.StackIndex)index;

            // An empty playable slot takes the piece in slot 2, else the one in slot 3, else a new
            // piece popped from the stack. The second argument to moveStackChessman is true only
            // for a piece just popped. If the stack is empty too, the slot stays null and done
            // still fires.
            if (_handChessman[2] == null)
            {
                Chessman target = null;

                if (_handChessman[3] == null)
                {
                    if (tryPopChessmanStack(out target))
                    {
                        _handChessman[index] = target;
                        uiController.moveStackChessman(_handChessman[index], true, uiIndex, done, duration, delay);
                    }
                    else
                    {
                        if (done != null)
                        {
                            done();
                        }
                    }
                }
                else
                {
                    _handChessman[index] = _handChessman[3];
                    _handChessman[3] = null;
                    uiController.moveStackChessman(_handChessman[index], false, uiIndex, done, duration, delay);
                }
            }
            else
            {
                _handChessman[index] = _handChessman[2];
                _handChessman[2] = null;
                uiController.moveStackChessman(_handChessman[index], false, uiIndex, done, duration, delay);
            }
        }
        else
        {
            if (done != null)
            {
                done();
            }
        }
    }

    private void fillNextSlot(GamePlayManager gm, System.Action done)
    {
        // 單純補牌堆到底
        float duration = 0.5f;
        float delay = 0.1f;
        // Moves slot 3 forward into an empty slot 2, then pops new pieces into whichever of 2 and
        // 3 are still empty; a pop on an empty stack leaves the slot null.
        if (_handChessman[2] == null)
        {
            if (_handChessman[3] == null)
            {
                Chessman target = null;
                tryPopChessmanStack(out target);
                _handChessman[2] = target;
            }
            else
            {
                _handChessman[2] = _handChessman[3];
                _handChessman[3] = null;
            }
        }

        if (_handChessman[3] == null)
        {
            Chessman target = null;
            tryPopChessmanStack(out target);
            _handChessman[3] = target;
        }

        int total = 0;
        // Both queued slots are animated, even ones that did not change, with delays 0 and 0.1 s;
        // done fires when the last one finishes, or at once if both are empty.
        for (int i = 2; i < 4; i++)
        {
            if (_handChessman[i] != null)
            {
                total++;
                gm.uiController.moveStackChessman(_handChessman[i], true, (GamePlayUIController.StackIndex)i,
                                                  delegate(){
                                                      total--;
                                                      if (total == 0 && done != null)
                                                      {
                                                          done();
                                                      }
                                                  }, duration, delay * (i-2));
            }
        }

        if (total == 0 && done != null)
        {
            done();
        }
    }
    #endregion

    #region Init
    private void initLeader(GamePlayManager gm, Transform parent, List<ChessmanData> leaderData)
    {
        // For the hero the list always exists, even with no data, and at most two leaders are
        // created, matching the two default played flags.
        _leader = new List<Chessman>(2);
        if (leaderData == null)
        {
            return;
        }

        for (int i = 0; i < 2 && i < leaderData.Count; i++)
        {
            Chessman c = ChessmanFactory.instance.createChessman(leaderData[i], parent, camp);
            NGUITools.SetActiveSelf(c.gameObject, true);
            c.disabledLayout();
            gm.uiController.moveStackChessman(c, false, (GamePlayUIController.StackIndex)(i + 4), null, 0f, 0f);
            c.resetDepth();
            c.inBattle = true;
            _leader.Add(c);
        }        
    }

    private void initDungeonLeader(GamePlayManager gm, Transform parent, List<ChessmanData> leaderData)
    {
        // With no data _leader is left as it was, so on a first init it stays null and every
        // leader method skips its loop.
        if (leaderData == null || leaderData.Count == 0)
        {
            return;
        }

        _leader = new List<Chessman>(leaderData.Count);
        // The flag array is resized to the leader count and every flag set to true, so nothing is
        // playable until activateLeader.
        _leaderPlayedInTurn = new bool[leaderData.Count];

        for (int i = 0; i < leaderData.Count; i++)
        {
            Chessman c = ChessmanFactory.instance.createChessman(leaderData[i], parent, camp);
            NGUITools.SetActiveSelf(c.gameObject, true);
            c.hiddenLayout();
            c.transform.localPosition = Vector3.zero;
            c.transform.localScale = Vector3.one;
            _leaderPlayedInTurn[i] = true;
            c.resetDepth();
            c.inBattle = true;
            _leader.Add(c);
        }        
    }

    private void initChessmanList(Transform parent, List<ChessmanData> stackData)
    {
        if (stackData == null)
        {
            stackData = new List<ChessmanData>();
        }

        if (_chessmanStack == null)
        {
            _chessmanStack = new List<Chessman>();
        }
        else
        {
            _chessmanStack.Clear();
        }

        for (int i = 0; i < stackData.Count; i++)
        {
            _chessmanStack.Add(ChessmanFactory.instance.createChessman(stackData[i], parent, camp));
        }

        // The hand is created only once with four null slots; a later init keeps the existing hand
        // contents.
        if (_handChessman == null)
        {
            _handChessman = new List<Chessman>(4);
            for (int i = 0; i < 4; i++)
            {
                _handChessman.Add(null);
            }
        }
    }
    #endregion

    public bool tryPopChessmanStack(out Chessman chessman)
    {
        // Draws from the front and reactivates the GameObject that pushChessmanStack hid; on an
        // empty stack it returns false with a null chessman.
        if (_chessmanStack.Count > 0)
        {
            chessman = _chessmanStack[0];
            NGUITools.SetActiveSelf(chessman.gameObject, true);
            _chessmanStack.RemoveAt(0);
            return true;
        }
        else
        {
            chessman = null;
            return false;
        }
    }

    public void pushChessmanStack(Chessman chessman)
    {
        _chessmanStack.Add(chessman);
        NGUITools.SetActiveSelf(chessman.gameObject, false);
    }

    #region HP api
    void Update()
    {
        // Moves the bar toward the target ratio by 3.5 times the frame time per frame. The label
        // shows the HP the bar represents with no fractional digits, so with max 200 and the bar
        // at 0.5 it reads 100.
        if (_hpBarValue != hpBar.value)
        {
            hpBar.value = Mathf.Lerp(hpBar.value, _hpBarValue, Time.deltaTime * 3.5f);
            hpLabel.text = (hpBar.value * _maxHp).ToString("0.");
        }
    }
    #endregion
}
