/*
 * Dispatches gameplay events to handlers registered per ChessmanComponent.Type, running the
 * handlers one after another as coroutines while the UI is held. An event either runs at once
 * through startImmediateEvent or is queued with pushEvent and drained by startEvent, and handlers
 * may push further events that run in the same drain. For each event, runEvent runs the handlers
 * tied to the sender first, then the rest in registration order. unregister only nulls a slot so
 * indices stay stable during a dispatch, and removeNullReference compacts the lists later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public interface IGPEventHandler {
	IEnumerator onReceiveEvent(GPEvent e);
}

public class GPEvent {
	public ChessmanComponent.Type type;
	public object sender;
	public Hashtable data;

	public GPEvent() {}

	public GPEvent(ChessmanComponent.Type eventType, object eventSender, Hashtable param) {
		type = eventType;
		sender = eventSender;
		data = param;
	}

	public override string ToString () {
		return string.Format ("[GPEvent]{0}", type);
	}
}

public class GamePlayEventCenter : DCBase {
	Dictionary<ChessmanComponent.Type, List<IGPEventHandler>> _registerDictionary = new Dictionary<ChessmanComponent.Type, List<IGPEventHandler>>();
	Queue<GPEvent> _eventQueue = new Queue<GPEvent>();
	
	/// <summary>
	/// Builds the parameter table for an event type with its expected keys and default values;
	/// types not listed get an empty table.
	/// </summary>
	public Hashtable defaultData(ChessmanComponent.Type type) {
		Hashtable cb = new Hashtable();
		switch(type) {
		case ChessmanComponent.Type.OnLeaderSkill:
			cb.Add("chessman", null);
			cb.Add("actionAddon", null);
			break;

		case ChessmanComponent.Type.StageStart:
			cb.Add("camp", DCPlayer.Camp.Hero);
			break;
			
		case ChessmanComponent.Type.WillEnterBattlefield:
			cb.Add("canSummonUnit", true);
			cb.Add("tweenSet", null);
			break;

		case ChessmanComponent.Type.DidEnterBattlefield:
			cb.Add("chessman", null);
			break;
			
		case ChessmanComponent.Type.UnitCombat:
			cb.Add("targetList", null);
			cb.Add("isCounter", false);
			break;

		case ChessmanComponent.Type.DidActivateItem:
			cb.Add("item", null);
			break;
			
		case ChessmanComponent.Type.BattleStart:
			// 目前沒有參數
			break;
			
		case ChessmanComponent.Type.BattleEnd:
			// 目前沒有參數
			break;
			
		case ChessmanComponent.Type.DidTakeDamage:
			cb.Add("attacker", null);
			cb.Add("attackerAddon", null);
			cb.Add("target", null);
			cb.Add("power", 0f);
			cb.Add("critical", 0f);
			cb.Add("isMiss", false);
			cb.Add("canceled", false);
			break;

		case ChessmanComponent.Type.WillDie:
			cb.Add("attacker", null);
			cb.Add("canceled", false);
			break;
	
		case ChessmanComponent.Type.DidDie:
			cb.Add("attacker", null);
			cb.Add("attackerAddon", null);
			cb.Add("target", null);
			cb.Add("power", 0f);
			cb.Add("critical", 0f);
			cb.Add("isMiss", false);
			cb.Add("point", Vector3.zero);
			break;

		case ChessmanComponent.Type.LeaveBattlefield:
			cb.Add("chessman", null);
			cb.Add("point", Vector3.zero);
			break;
		}
		
		return cb;
	}

	public Hashtable getDefaultDamageData(Chessman attacker, IAddon attackerAddon, Chessman target) {
		Hashtable damageData = defaultData(ChessmanComponent.Type.DidTakeDamage);
		damageData["attacker"] = attacker;
		damageData["attackerAddon"] = attackerAddon;
		damageData["target"] = target;
		return damageData;
	}

	public IEnumerator startImmediateEvent(ChessmanComponent.Type type, object sender, Hashtable data) {
		GamePlayManager gm = GamePlayManager.instance;
		// releaseUI is called on every exit, including when no handler is registered for the type.
		gm.holdUI();

		GPEvent e = new GPEvent(type, sender, data);
		List<IGPEventHandler> registers;
		if (!_registerDictionary.TryGetValue(e.type, out registers)) {
			gm.releaseUI();
			yield break;
		}
		
		if (registers == null || registers.Count == 0) {
			gm.releaseUI();
			yield break;
		}

		yield return StartCoroutine(runEvent(e, registers));
		
		gm.releaseUI();
		yield return null;
	}

	public IEnumerator startEvent() {
		if (_eventQueue.Count > 0) {
			GamePlayManager gm = GamePlayManager.instance;
			gm.holdUI();

			// Handlers may call pushEvent during the drain, and the loop keeps going until the
			// queue is empty.
			while (_eventQueue.Count > 0) {
				yield return StartCoroutine(coExecuteNextEvent(_eventQueue));
			}

			gm.releaseUI();
		}
		
		yield return null;
	}

	public IEnumerator startEvent(ChessmanComponent.Type type, object sender, Hashtable data) {
		// Starts only from an empty queue; otherwise it logs the pending events, and the new event
		// is neither queued nor run.
		if (_eventQueue.Count != 0) {
			UnityEngine.Debug.LogError("[GamePlayEventCenter][startEvent] Should start event from a empty queue. " + type.ToString());
			UnityEngine.Debug.LogError(string.Format("Still {0} events in queue", _eventQueue.Count));
			Queue<GPEvent>.Enumerator enumerator = _eventQueue.GetEnumerator();
			while (enumerator.MoveNext()) {
				UnityEngine.Debug.Log(enumerator.Current.ToString());
			}
			yield return null;
		} else {
			GamePlayManager gm = GamePlayManager.instance;
			gm.holdUI();

			_eventQueue.Enqueue(new GPEvent(type, sender, data));
			while (_eventQueue.Count > 0) {
				yield return StartCoroutine(coExecuteNextEvent(_eventQueue));
			}
			
			gm.releaseUI();
			yield return null;
		}
	}

	public void pushEvent(ChessmanComponent.Type type, object sender, Hashtable data) {
		_eventQueue.Enqueue(new GPEvent(type, sender, data));
	}

	public void register(ChessmanComponent.Type type, IGPEventHandler handler) {
		if (!_registerDictionary.ContainsKey(type) || _registerDictionary[type] == null) {
			_registerDictionary[type] = new List<IGPEventHandler>();
		}
		
		// A handler is added once per type, and duplicates are ignored.
		if (!_registerDictionary[type].Contains(handler)) {
			_registerDictionary[type].Add(handler);
		}
	}

	public void unregister(ChessmanComponent.Type type, IGPEventHandler handler) {
		if (_registerDictionary.ContainsKey(type) && _registerDictionary[type] != null) {
			int index = _registerDictionary[type].IndexOf(handler);
			if (index >= 0) {
				// 不直接從 List 移除是因為有時會有迭代交錯修改問題
				_registerDictionary[type][index] = null;
			}
		}
	}

	public void removeNullReference() {
		foreach (KeyValuePair< ChessmanComponent.Type, List<IGPEventHandler> > pair in _registerDictionary) {
			if (pair.Value != null) {
				for (int i = pair.Value.Count - 1; i >= 0; i--) {
					if (pair.Value[i] == null) {
						pair.Value.RemoveAt(i);
					}
				}
			}
		}
	}

	private IEnumerator coExecuteNextEvent(Queue<GPEvent> queue) {
		if (queue.Count == 0) {
			yield break;
		}
		
		// The event is peeked rather than dequeued, so it stays at the head while its handlers run
		// and events pushed meanwhile wait behind it.
		GPEvent e = queue.Peek();
		List<IGPEventHandler> registers;
		if (!_registerDictionary.TryGetValue(e.type, out registers)) {
		 	queue.Dequeue();
			yield break;
		}

		if (registers == null || registers.Count == 0) {
			queue.Dequeue();
			yield break;
		}

		yield return StartCoroutine(runEvent(e, registers));

		queue.Dequeue();
		yield return null;
	}

	private IEnumerator runEvent(GPEvent e, List<IGPEventHandler> registers) {
		// 發送端需要特別處理
		IGPEventHandler sender = e.sender as IGPEventHandler;
		Chessman chessmanSender = e.sender as Chessman;
		// indices of registers that has the same referece as sender
		List<int> senderIndices = new List<int>(2);
		if (chessmanSender != null) {
			for (int i = 0, count = registers.Count; i < count; i++) {
				if (registers[i] == null) { continue; }

				IAddon addonRegister = registers[i] as IAddon;
				if (addonRegister != null && addonRegister.getChessman().Equals(chessmanSender)) {
					// 若是發送者，先執行自己
					senderIndices.Add(i);
				}
			} // for (int i = 0, count = registers.Count; i < count; i++)
		} else if (sender != null) {
			for (int i = 0, count = registers.Count; i < count; i++) {
				if (registers[i] == null) { continue; }
				
				if (registers[i].Equals(sender)) {
					senderIndices.Add(i);
				}
			}
		}

		// then handles sender
		for (int i = 0, count = senderIndices.Count; i < count; i++) {
			int index = senderIndices[i];
			if (registers[index] != null) {
				yield return StartCoroutine(registers[index].onReceiveEvent(e));
			}
		}

		int registerIndex = 0;
		// The list and its Count are read again on every step, so handlers registered during the
		// event are reached too. This depends on unregister nulling slots rather than removing
		// them, which keeps senderIndices pointing at the same handlers.
		while (registerIndex < _registerDictionary[e.type].Count) {
			registers = _registerDictionary[e.type];
			if (senderIndices.Contains(registerIndex)) {
				// 跳過發送者
				++registerIndex;
				continue;
			}
			
			if (registers[registerIndex] == null) {
				++registerIndex;
				continue;
			}
			
			yield return StartCoroutine(registers[registerIndex].onReceiveEvent(e));
			++registerIndex;
		}
	}
}
