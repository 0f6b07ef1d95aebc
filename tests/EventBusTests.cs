using System.Collections.Generic;
using Nomads;
using Xunit;
using Assert = Xunit.Assert;

/// <summary>The notification centre and the state machines every scene's flow runs on.</summary>
public class EventBusTests
{
	/// <summary>
	/// Logs every callback with its state's name, so the expected list shows the exact call order.
	/// </summary>
	sealed class Recorder : FSMState<List<string>>
	{
		readonly string name;

		public Recorder(string name) {
			this.name = name;
		}

		public void enter(List<string> log) { log.Add("enter " + name); }
		public void update(List<string> log) { log.Add("update " + name); }
		public void exit(List<string> log) { log.Add("exit " + name); }
	}

	[Fact]
	public void handlersRunInOrderUntilOneSaysStop() {
		NotificationCenter center = new NotificationCenter();
		List<string> heard = new List<string>();
		object me = new object();
		center.onNotification("turn", null, (n, s, info) => { heard.Add("first"); return true; });
		center.onNotification("turn", me, (n, s, info) => { heard.Add("mine"); return true; });
		center.onNotification("turn", null, (n, s, info) => { heard.Add("stop"); return false; });
		// This handler comes after the one that returns false, so it is never reached.
		center.onNotification("turn", null, (n, s, info) => { heard.Add("never"); return true; });

		// Posted by me, so the handler bound to me runs between the unbound ones, in registration
		// order.
		center.postNotification("turn", me);
		Assert.Equal(new[] { "first", "mine", "stop" }, heard.ToArray());

		// A handler bound to a sender hears only that sender.
		heard.Clear();
		center.postNotification("turn", new object());
		Assert.Equal(new[] { "first", "stop" }, heard.ToArray());
	}

	[Fact]
	public void changingStateExitsTheOldOneFirst() {
		List<string> log = new List<string>();
		FSMProxy<List<string>> fsm = new FSMProxy<List<string>>(log);
		fsm.addState("heroIdle", new Recorder("heroIdle"));
		fsm.addState("battleStart", new Recorder("battleStart"));

		fsm.changeState("heroIdle");
		fsm.update();
		// The new state is entered at once, after the old one exits, without waiting for update.
		fsm.changeState("battleStart");
		fsm.changeStateToNil();
		// With no current state, update adds nothing to the log.
		fsm.update();

		Assert.Equal(new[] { "enter heroIdle", "update heroIdle", "exit heroIdle", "enter battleStart", "exit battleStart" }, log.ToArray());
		Assert.Null(fsm.currentState());
	}
}
