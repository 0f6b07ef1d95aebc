/*
 * Summons retinue units around its chessman once, when that chessman enters the battlefield. onAdd
 * reads localization keys, the effect name, the range and a JSON array of id groups. On entry,
 * getValidPoints gathers free squares, and the summon flow spends one random square per group on
 * one random id from that group. The component then deactivates itself.
 */
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;

public class SummonRetinue : ChessmanComponent, IDidEnterBattlefield {
    public enum Range {Near, All};
    
    /// <summary>
    /// Stays at Near, the enum default, when no range param is given.
    /// </summary>
    protected Range range;
    /// <summary>
    /// Each inner array is one summon slot holding alternative unit ids; the field is null when the
    /// param is absent or cannot be parsed.
    /// </summary>
    protected string[][] summonData = null;
    protected string battleTitleKey;
    protected string battleDescKey;
    protected string effect = "CircularLightWall";

    public override void onAdd(Chessman chessman, object data, IAddonSender sender) {
        base.onAdd(chessman, data, sender);

        ChessmanComponentData d = data as ChessmanComponentData;
        if (d.param != null) {
            if (d.param.ContainsKey("battleTitleKey")) {
                battleTitleKey = d.param["battleTitleKey"];
            }
            if (d.param.ContainsKey("battleDescKey")) {
                battleDescKey = d.param["battleDescKey"];
            }
            if (d.param.ContainsKey("effect")) {
                effect = d.param["effect"];
            }

            if (d.param.ContainsKey("range")) {
                // Enum.Parse is case-sensitive and throws for any name other than Near or All.
                range = (Range)System.Enum.Parse(typeof(Range), d.param["range"]);
            }
            if (d.param.ContainsKey("summonData") && !string.IsNullOrEmpty(d.param["summonData"])) {
                try {
                    summonData = JsonReader.Deserialize<string[][]>(d.param["summonData"]);
                } catch (System.Exception e) {
                    Debug.LogError("[SummonRetinue][onAdd] Parsing summonData failed. " + e.Message);
                    Debug.LogError(d.param["summonData"]);
                    summonData = null;
                }
            }
        }
    }

    public override string getBattleTitle() {
        return DCLocalization.instance.Get(battleTitleKey);
    }

    public override string getBattleDescription() {
        return DCLocalization.instance.Get(battleDescKey);
    }

    public override IEnumerator onReceiveEvent(GPEvent e) {
        Chessman c = e.sender as Chessman;
        if (c == _chessman) {
            if (summonData != null) {
                GamePlayManager gm = GamePlayManager.instance;
                List<Vector3> validPoints = getValidPoints(gm);
                // Only the CircularLightWall effect has a summon flow; any other effect name, or
                // having no free square, skips summoning.
                if (validPoints.Count > 0 && effect == "CircularLightWall") {
                    yield return StartCoroutine(circularLightWallSummonFlow(gm, validPoints));
                }
            }
            // Runs whether or not anything was summoned, so the ability does not fire on later
            // entries unless the component is activated again.
            deactivateComponent();
        }

        yield return null;
    }

    protected override void _activate() {
        GamePlayManager gm = GamePlayManager.instance;
        gm.eventCenter.register(ChessmanComponent.Type.DidEnterBattlefield, this);
    }

    protected override void _deactivate() {
        GamePlayManager gm = GamePlayManager.instance;
        gm.eventCenter.unregister(ChessmanComponent.Type.DidEnterBattlefield, this);
    }

    protected virtual IEnumerator circularLightWallSummonFlow(GamePlayManager gm, List<Vector3> validPoints) {
        yield return new WaitForSeconds(0.3f); // wait for chessman attack flow show up
        GameObject fx = gm.resourcePool.getNextObject("circular light");
        fx.placeIn(gm.bf.effectFolder, _chessman.transform.localPosition);
        yield return new WaitForSeconds(0.2f);

        for (int i = 0; i < summonData.Length; i++) {
            if (summonData[i] == null) { continue; }
            // Running out of squares ends the loop, and the remaining groups are not summoned.
            // Example: groups [["a","b"],["c"],["d"]] with two free squares summon a or b and then
            // c.
            if (validPoints.Count == 0) { break; }

            int randomIdIndex = Random.Range(0, summonData[i].Length);
            string id = summonData[i][randomIdIndex];
            if (id == null) { continue; }

            int randomIndex = Random.Range(0, validPoints.Count);
            Vector3 summonPoint = validPoints[randomIndex];
            // Removing the used square keeps two summons off the same point.
            validPoints.RemoveAt(randomIndex);

            yield return StartCoroutine(gm.summonFlow.startSummonRetinueFlow(gm.getPlayer(_chessman.camp), _chessman, ResourceLoader.instance.getChessmanData(id), summonPoint));
        }

        ParticleSystem particleSystem = fx.GetComponent<ParticleSystem>();
        particleSystem.Stop();

        yield return null;
    }

    protected List<Vector3> getValidPoints(GamePlayManager gm) {
        List<Vector3> validPoints = new List<Vector3>();

        if (range == Range.All) {
            validPoints = gm.bf.unitController.getEmptyPoints();
        } else if (range == Range.Near) {
            Battlefield bf = gm.bf;
            UnitController controller = bf.unitController;
            // Near checks the 3×3 block around the chessman and keeps squares that are inside the
            // board and hold no chessman.
            for (int y = -1; y < 2; y++) {
                for (int x = -1; x < 2; x++) {
                    Vector3 p = _chessman.point + new Vector3(x, y);
                    Chessman dummy = null;
                    if (!bf.isOutside(p) && !controller.tryGetChessman(p, out dummy)) {
                        validPoints.Add(p);
                    }
                }
            }
        }

        return validPoints;
    }
}
