/*
 * Keeps the castle cell objects in a dictionary keyed by board point and keeps each castle's
 * holder in step with the units. When a unit moves, the "on unit position change" notification
 * makes every castle either take the chessman now standing on its point or release its old holder,
 * and tryAddCastle does the same check for a newly placed castle. Each turn, turnStart,
 * getKeepScore and getLoseScore walk all castles to save holder camps and collect scores, passing
 * over entries that hold null. The Battlefield component on the same GameObject supplies the board
 * size and the unit lookup.
 */
using System.Collections.Generic;

using UnityEngine;

using Nomads;

public class CastleController : DCBase {
    //  objects
    private Battlefield bf;

    private Dictionary<Vector3, GamePlayCastle> _castleDictionary;

    void OnEnable() {
        bf = GetComponent<Battlefield> ();
        // The dictionary is created again on each enable, with room for one castle per board cell
        // (rowNum * columnNum).
        _castleDictionary = new Dictionary<Vector3, GamePlayCastle> (bf.rowNum * bf.columnNum);
        NotificationCenter.DefaultCenter ().onNotification ("on unit position change", null, onUnitPositionChange);
    }
    bool onUnitPositionChange(string notification, object sender, Dictionary<string, object> moreInfo) {
        GamePlayManager gm = GamePlayManager.instance;
        foreach (KeyValuePair<Vector3, GamePlayCastle> pair in _castleDictionary) {
            var point = pair.Key;
            var castle = pair.Value;
            Chessman chessman;
            // A castle whose point now has a chessman is marked as taken even if that chessman
            // already held it; release is called just for empty cells whose castle still has a
            // holder.
            if (gm.bf.unitController.tryGetChessman(point, out chessman)) {
                castle.taken(chessman);
            } else if (castle.takenBy != null) {
                castle.release();
            }
        }
        return true;
    }
    void OnDestroy() {
        NotificationCenter.DefaultCenter ().offNotification ("on unit position change", onUnitPositionChange);
    }

    //  castle
    /// <summary>
    /// 返回Castle列表
    /// </summary>
    public List<GamePlayCastle> getCastles() {
        // Returns a copy, so callers can change the list without touching the dictionary.
        List<GamePlayCastle> result = new List<GamePlayCastle> (_castleDictionary.Values);
        return result;
    }
    public void clearCastles() {
        if (_castleDictionary.Count > 0) {
            foreach (KeyValuePair<Vector3, GamePlayCastle> _kv in _castleDictionary) {
                // Castles are deactivated here rather than destroyed, unlike the replaced castle
                // in tryAddCastle.
                NGUITools.SetActiveSelf (_kv.Value.gameObject, false);
            }
            _castleDictionary.Clear ();

        }

    }
    /// <summary>
    /// 添加Castle到_castleDictionary
    /// </summary>
    public bool tryAddCastle(GamePlayCastle castle, Vector3 point) {
        // When the cell already has a castle, the old one is destroyed and the passed castle
        // takes its place.
        if (_castleDictionary.ContainsKey (point) && _castleDictionary [point] != null) {
            // previous castle will get destroyed
            UnityEngine.Object.Destroy (_castleDictionary [point].gameObject);
        }

        _castleDictionary [point] = castle;

        Chessman chessman;
        // A castle placed on an occupied cell is marked as taken at once instead of waiting for
        // the next position-change notification.
        if (bf.unitController.tryGetChessman (point, out chessman)) {
            _castleDictionary [point].taken (chessman);
        }

        return true;
    }

    /// <summary>
    /// 获取Castle
    /// </summary>
    public bool tryGetCastle(Vector3 point, out GamePlayCastle castle) {
        // A key mapped to null counts as no castle.
        if (_castleDictionary.ContainsKey (point) && _castleDictionary [point] != null) {
            castle = _castleDictionary [point];
            return true;
        }

        castle = null;
        return false;
    }

    #region keep and lose score
    /// <summary>
    /// 获取每回合所有Castle
    /// </summary>
    public List<MoraleData> getKeepScore() {
        List<MoraleData> score = new List<MoraleData> ();

        foreach (KeyValuePair<Vector3, GamePlayCastle> _kv in _castleDictionary) {
            GamePlayCastle _gamePlayCastle = _kv.Value;

            if (_gamePlayCastle != null && _gamePlayCastle.takenBy != null) {
                MoraleData _current = new MoraleData ();
                GamePlayCastle.Style style = _gamePlayCastle.getStyle ();
                // Score from a hero-held castle targets the Dungeon camp, and score from a
                // dungeon-held castle targets the Hero camp; a zero score adds no entry.
                if (_gamePlayCastle.takenBy.camp == DCPlayer.Camp.Hero) {
                    if (_gamePlayCastle.getHeroKeepScore () == 0)
                        continue;
                    _current.targetCamp = DCPlayer.Camp.Dungeon;
                    _current.hitHp = _gamePlayCastle.getHeroKeepScore ();
                    _current.fromPoint = _gamePlayCastle.point;

                    // The sprite name picks the camp prefix (p for Hero, e for Dungeon) and 1 for
                    // Castle1 or 3 for any other style.
                    if(style == GamePlayCastle.Style.Castle1)
                        _current.spriteStyle = "p1";
                    else
                        _current.spriteStyle = "p3";
                }
                else {
                    if (_gamePlayCastle.getDungeonKeepScore () == 0)
                        continue;
                    _current.targetCamp = DCPlayer.Camp.Hero;
                    _current.hitHp = _gamePlayCastle.getDungeonKeepScore ();
                    _current.fromPoint = _gamePlayCastle.point;

                    if(style == GamePlayCastle.Style.Castle1)
                        _current.spriteStyle = "e1";
                    else
                        _current.spriteStyle = "e3";
                }
                score.Add (_current);
            }
        }
        return score;
    }

    /// <summary>
    /// 更新Castle状态
    /// </summary>
    public void turnStart() {

        foreach (KeyValuePair<Vector3, GamePlayCastle> _kv in _castleDictionary) {
            GamePlayCastle _gamePlayCastle = _kv.Value;
            if (_gamePlayCastle != null) {
                // Every non-null castle saves its holder camp; null entries are passed over.
                _gamePlayCastle.saveHolderCamp ();
            }
        }
    }
    /// <summary>
    /// 获取左边和右边城堡掉血量
    /// </summary>
    public float[] getLoseScore() {
        float total = 0;
        float secondScore = 0;
        foreach (KeyValuePair<Vector3, GamePlayCastle> _kv in _castleDictionary) {
            GamePlayCastle _gamePlayCastle = _kv.Value;
            if (_gamePlayCastle != null) {
                float[] achieve = _gamePlayCastle.getLoseScore ();
                if (achieve != null) {
                    // Sums the two values across castles; castles returning {1, 0} and {2, 3} give
                    // {3, 3}, and an empty dictionary gives {0, 0}.
                    total += achieve [0];
                    secondScore += achieve [1];
                }
            }
        }
        return new float[]{ total, secondScore };
    }

    #endregion
}
