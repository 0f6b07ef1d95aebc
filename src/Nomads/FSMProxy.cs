/*
 * Registers states under string ids and drives a FiniteStateMachine through them, tracking the
 * current and previous ids alongside it. An id must be added with addState before changeState
 * names it, and a null id clears the state.
 */
using System.Collections.Generic;

namespace Nomads
{
	public class FSMProxy<T>
	{
		//FSM
		FiniteStateMachine<T> implement;		
		
		private Dictionary<string, FSMState<T>> states;
		/// <summary>
		/// Both ids start null, so currentState returns null until the first change.
		/// </summary>
		private string currentStateId;
		private string previousStateId;

		public FSMProxy(T owner)
		{			
			implement = new FiniteStateMachine<T>(owner);
			states = new  Dictionary<string,FSMState<T>>();
		}

		public string currentState()
		{
			return currentStateId;
		}
		
		public void changeState(string stateId)
		{
			if (stateId != null)
			{
				// An unknown id fails the assertion before currentStateId or the machine changes.
				Assert.Mustbe(states.ContainsKey(stateId), "The stateId MUST BE contained by the FSMProxy when changeState()!");
				previousStateId = currentStateId;
				currentStateId = stateId;
				implement.changeState(states[stateId]);
			}
			else
			{
				// A null id behaves as changeStateToNil.
				changeStateToNil();
			}
		}
		
		public void changeStateToNil()
		{
			previousStateId = currentStateId;
			currentStateId = null;
			implement.changeState(null);
		}
		
		public void revertToPreviousState()
		{
			implement.revertToPreviousState ();
			// The ids are swapped, so after changing to A then B, one revert leaves current A and
			// previous B, and a second revert restores B and A.
			string revertedId = previousStateId;
			previousStateId = currentStateId;
			currentStateId = revertedId;
		}
		
		public void update()
		{
			implement.update();
		}
		
		/// <summary>
		/// A duplicate id throws from Dictionary.Add.
		/// </summary>
		public void addState(string stateId, FSMState<T> state)
		{
			states.Add(stateId,state);
		}
		
		~FSMProxy()
		{
			states.Clear();
		}
	}
}
