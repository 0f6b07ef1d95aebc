/*
 * Extends UnitEnterListener by overriding checkTarget and perform. checkTarget accepts only
 * living, non-enemy chessmen tagged as goblins whose capability filter level is at most 1. perform
 * plays the caster's attack animation and a series of effects, then gives the target an ExtraPower
 * condition carrying additionPower and a FirstAttack condition.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GoblinSavior : UnitEnterListener
{
    /// <summary>
    /// Defaults to 1 unless the "additionPower" parameter overrides it. It is passed on as a string
    /// in the ExtraPower condition's parameters.
    /// </summary>
    private float additionPower = 1f;

    public GoblinSavior()
        : base()
    { }

    public override void onAdd(Chessman chessman, object data, IAddonSender sender)
    {
        base.onAdd(chessman, data, sender);
        if (_componentData.param != null && _componentData.param.ContainsKey("additionPower"))
            additionPower = float.Parse(_componentData.param["additionPower"]);
    }

    public override string getBattleTitle()
    {
        return DCLocalization.instance.Get("battleinfo_goblin_savior_title").Replace("{num}", additionPower.ToString());
    }

    public override string getBattleDescription()
    {
        DCLocalization dcL = DCLocalization.instance;
        // The localized goblin tag is wrapped by the localized "tag_format" pattern and
        // substituted for {tag_goblin} in the description.
        string tagName = string.Format(dcL.Get("tag_format"), dcL.Get("tag_goblin"));
        return dcL.Get("battleinfo_goblin_savior_desc").Replace("{num}", additionPower.ToString())
            .Replace("{tag_goblin}", tagName);
    }

    protected override bool checkTarget(Chessman target)
    {
        // Checks run in order and return false at the first failure: dead, enemy, capability level
        // above 1, or no goblin tag.
        if (target.hp <= 0)
            return false;

        if (_chessman.isEnemy(target))
            return false;

        if (target.cm.getCapabilityFilterLevel() > 1)
            return false;

        if (!target.hasTag("tag_goblin"))
            return false;

        return true;
    }

    protected override IEnumerator perform(GamePlayManager gm, Chessman target)
    {
        _chessman.attackingDepth();
        // Waits until the caster's attack animation finishes before any effect appears.
        yield return StartCoroutine(_chessman.playSpriteFolderAnimation(_chessman.attackAnimationName(Vector3.zero), false));

        GameObject fx = gm.resourcePool.getNextObject("power aura");
        // The aura is placed at the caster, and its particles keep running until they are stopped
        // after the conditions are applied.
        fx.placeIn(gm.bf.effectFolder, _chessman.transform.localPosition);

        yield return new WaitForSeconds(0.5f);

        ConditionData extraPower = new ConditionData();
        extraPower.name = "ExtraPower";
        extraPower.param = new Dictionary<string, string>();
        extraPower.param["additionPower"] = additionPower.ToString();
        ConditionData firstAttack = new ConditionData();
        firstAttack.name = "FirstAttack";

        
        GameObject targetFx = gm.resourcePool.getNextObject("ground impact");
        targetFx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(target.point));
        // Each of the two target effects is followed by a 0.5-second pause, so the buff lands
        // about one second after the ground impact.
        yield return new WaitForSeconds(0.5f);

        GameObject fx2 = gm.resourcePool.getNextObject("firework blue");
        fx2.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(target.point));
        yield return new WaitForSeconds(0.5f);

        target.cm.addCondition(extraPower, _chessman);
        // ExtraPower is added before FirstAttack, and both list this chessman as their source.
        target.cm.addCondition(firstAttack, _chessman);

        fx.GetComponent<ParticleSystem>().Stop();

        // The sprite reverts over 0.2 seconds and resetDepth is passed as the callback, undoing
        // the depth change made by attackingDepth.
        _chessman.revertSpriteFolder(0.2f, _chessman.resetDepth);

        yield return null;
    }
}
