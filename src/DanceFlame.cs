/*
 * When its own chessman enters the battlefield, this component spins a pooled fireball around that
 * chessman and then hurls it at another randomly chosen chessman, dealing damage scaled by power.
 * If that chessman is the only one listed, it burns itself instead, but only while its hp is above
 * zero. onAdd reads power from the component parameters. _activate and _deactivate subscribe and
 * unsubscribe to DidEnterBattlefield. onReceiveEvent picks between flameTarget and flameSelf, and
 * both run rotateFlame for the orbit and explosionAnimation for the impact.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DanceFlame : ChessmanComponent, IDidEnterBattlefield
{
    /// <summary>
    /// Defaults to 1.0 unless the "power" parameter overrides it in onAdd. The value is written
    /// into the damage data and substituted for {num} in the title and description.
    /// </summary>
    private float power = 1.0f;

    public DanceFlame()
        : base()
    { }

    public override void onAdd(Chessman chessman, object data, IAddonSender sender)
    {
        base.onAdd(chessman, data, sender);
        // float.Parse throws on text that is not a number and reads the text using the current
        // culture.
        if (_componentData.param != null && _componentData.param.ContainsKey("power"))
            power = float.Parse(_componentData.param["power"]);
    }

    public override string getBattleTitle()
    {
        return DCLocalization.instance.Get("battleinfo_dance_flame_title").Replace("{num}", power.ToString());
    }

    public override string getBattleDescription()
    {
        return DCLocalization.instance.Get("battleinfo_dance_flame_desc").Replace("{num}", power.ToString());
    }

    public override IEnumerator onReceiveEvent(GPEvent e)
    {
        GamePlayManager gm = GamePlayManager.instance;
        Chessman c = e.sender as Chessman;
        // Only this chessman's own entry triggers the attack, and entries by other chessmen are
        // ignored.
        if (e.type == ChessmanComponent.Type.DidEnterBattlefield && c == _chessman)
        {
            // The only filter here is the capability level, so no camp or hp check is made on the
            // possible targets.
            List<Chessman> cList = gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
            if (cList.Count > 1)
            {
                // Rerolls until the pick is not the entering chessman. For example, with three
                // chessmen and c at index 0, Random.Range(0, 3) returns 0 to 2 and any roll of 0
                // repeats. A Count above one guarantees another entry exists.
                int selectedIndex = 0;
                do
                {
                    selectedIndex = Random.Range(0, cList.Count);
                } while (cList[selectedIndex] == c);

                yield return StartCoroutine(flameTarget(gm, cList[selectedIndex]));
            }
            else if (c.hp > 0)
            {
                yield return StartCoroutine(flameSelf(gm));
            }
        }
        // Yields one final frame after the attack, or immediately when the event was not this
        // chessman's entry.
        yield return null;
    }

    protected override void _activate()
    {
        GamePlayManager gm = GamePlayManager.instance;
        gm.eventCenter.register(ChessmanComponent.Type.DidEnterBattlefield, this);
    }

    protected override void _deactivate()
    {
        GamePlayManager gm = GamePlayManager.instance;
        gm.eventCenter.unregister(ChessmanComponent.Type.DidEnterBattlefield, this);
    }

    private IEnumerator flameTarget(GamePlayManager gm, Chessman target)
    {
        Vector3 fromPosition = gm.bf.pointToLocalPosition(_chessman.point);
        Vector3 toPosition = gm.bf.pointToLocalPosition(target.point);
        GameObject ball = gm.resourcePool.getNextObject("fireball");
        float rotatingDuration = 1.0f;
        float rotatingSpeed = 800.0f;
        // The ball starts 40 units above the chessman's board position before it starts orbiting.
        float deltaYOfPosition = 40.0f;
        Vector3 centerPoint = _chessman.transform.position;

        ball.transform.localRotation = Quaternion.Euler(0, 0, 0);
        ball.placeIn(gm.bf.effectFolder, new Vector3(fromPosition.x, fromPosition.y + deltaYOfPosition, 0));
        // Orbits the chessman's world position at 800 degrees per second for about one second,
        // which is roughly two and a quarter turns.
        yield return StartCoroutine(rotateFlame(ball, centerPoint, rotatingSpeed, rotatingDuration));
        // Snaps the ball back onto the chessman's own point, so the throw starts from there and
        // not from wherever the orbit stopped.
        ball.placeIn(gm.bf.effectFolder, fromPosition);

        _chessman.attackingDepth();
        Vector3 offset = _chessman.offsetPointToOffsetVector(fromPosition, toPosition);
        // Plays the attack animation facing the target, and the 0.4667 second wait lets it reach
        // the release moment before the ball flies.
        _chessman.playSpriteFolderAnimation(_chessman.attackAnimationName(offset), null, true);
        yield return new WaitForSeconds(0.4667f);

        float speed = 960.0f;
        // Flight time grows with distance at a fixed 960 units per second. For example, 480 units
        // apart gives 0.5 seconds.
        float duration = Vector3.Distance(fromPosition, toPosition) / speed;

        ball.transform.localRotation = Quaternion.LookRotation(fromPosition - toPosition, Vector3.back);
        DCTweenPosition.Begin(ball, duration, toPosition);
        // The wait matches the tween length, so damage is applied only after the ball reaches the
        // target.
        yield return new WaitForSeconds(duration);

        ball.GetComponent<ParticleSystem>().Clear(true);
        // Particles are cleared before the ball is hidden, so no trail lingers where it landed.
        NGUITools.SetActiveSelf(ball, false);

        // Starts from the event center's default damage data and replaces only its power entry.
        Hashtable damageData = gm.eventCenter.getDefaultDamageData(_chessman, this, target);
        damageData["power"] = power;
        explosionAnimation(gm, toPosition);
        // Waiting on takeDamage keeps onReceiveEvent running until the damage has resolved.
        yield return StartCoroutine(target.takeDamage(_chessman, damageData));
    }

    /// <summary>
    /// Same orbit as flameTarget but with no flight, and the chessman is both attacker and target
    /// of the damage.
    /// </summary>
    private IEnumerator flameSelf(GamePlayManager gm)
    {
        Vector3 selfPosition = gm.bf.pointToLocalPosition(_chessman.point);
        GameObject ball = gm.resourcePool.getNextObject("fireball");
        float rotatingDuration = 1.0f;
        float rotatingSpeed = 800.0f;
        float deltaYOfPosition = 40.0f;
        Vector3 centerPoint = _chessman.transform.position;

        ball.transform.localRotation = Quaternion.Euler(0, 0, 0);
        ball.placeIn(gm.bf.effectFolder, new Vector3(selfPosition.x, selfPosition.y + deltaYOfPosition, 0));
        yield return StartCoroutine(rotateFlame(ball, centerPoint, rotatingSpeed, rotatingDuration));
        ball.placeIn(gm.bf.effectFolder, selfPosition);

        ball.GetComponent<ParticleSystem>().Clear(true);
        NGUITools.SetActiveSelf(ball, false);

        Hashtable damageData = gm.eventCenter.getDefaultDamageData(_chessman, this, _chessman);
        damageData["power"] = power;
        explosionAnimation(gm, selfPosition);
        yield return StartCoroutine(_chessman.takeDamage(_chessman, damageData));
    }

    /// <summary>
    /// Accumulates frame time and rotates about the axis facing the camera each frame. The frame
    /// that reaches duration exits without rotating, so a zero duration never moves the object.
    /// </summary>
    private IEnumerator rotateFlame(GameObject flameObject, Vector3 centerPoint, float speed, float duration)
    {
        var currentSecond = 0.0f;
        while (true)
        {
            currentSecond += Time.deltaTime;
            if (currentSecond >= duration)
            {
                yield break;
            }

            flameObject.transform.RotateAround(centerPoint, Vector3.back, Time.deltaTime * speed);
            yield return null;
        }
    }

    /// <summary>
    /// Fire and forget: it spawns the pooled explosion effect and does not wait for it.
    /// </summary>
    private void explosionAnimation(GamePlayManager gm, Vector3 targetPosition)
    {
        GameObject fxObject = gm.resourcePool.getNextObject("small explosion");
        fxObject.placeIn(gm.bf.effectFolder, targetPosition);
    }
}
