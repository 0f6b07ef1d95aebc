using System.Collections;

/// <summary>
/// Base component that reacts when some other chessman enters the battlefield while this one is
/// alive. Subclasses override checkTarget to filter the newcomer and perform to act on it. By
/// default every newcomer passes and nothing happens.
/// </summary>
public class UnitEnterListener : ChessmanComponent, IDidEnterBattlefield {
    // Override
    protected override void _activate() {
        GamePlayManager gm = GamePlayManager.instance;
        gm.eventCenter.register(ChessmanComponent.Type.DidEnterBattlefield, this);
    }
    
    protected override void _deactivate() {
        GamePlayManager gm = GamePlayManager.instance;
        gm.eventCenter.unregister(ChessmanComponent.Type.DidEnterBattlefield, this);
    }
    
    public override IEnumerator onReceiveEvent(GPEvent e) {
        Chessman c = e.sender as Chessman;
        // Its own entry and non-Chessman senders are ignored, as are entries while this chessman
        // has no hp left.
        if (c != null && c != _chessman && _chessman.hp > 0f && checkTarget(c)) {
            yield return StartCoroutine(perform(GamePlayManager.instance, c));
        }
        
        yield return null;
    }

    // Special Method
    protected virtual bool checkTarget(Chessman target) {
        return true;
    }
    
    protected virtual IEnumerator perform(GamePlayManager gm, Chessman target) {
        yield return null;
    }
}
