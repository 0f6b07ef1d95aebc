/*
 * Holds one current state for an owner and forwards enter, exit and update calls to it, passing
 * the owner each time; a null state means nothing runs.
 */
namespace Nomads
{
	//最开始的state里并不知道谁owner,需要一个外界对象承载（这个外界对象应该是一个游戏对象，以便承载多种类型的对象）
	public class FiniteStateMachine<T>
	{		
		private T owner;
		private FSMState<T> previousState;
		private FSMState<T> currentState;
			
		
		
		public FiniteStateMachine(T owner)
		{			
			this.owner = owner;		
			
		}
		

		
		public void changeState(FSMState<T> newState)
		{
			// Recorded before the switch so that revertToPreviousState can swap back; reverting
			// twice returns to the state that was reverted from.
			previousState = currentState;
			if (currentState != null)
			{
				currentState.exit(owner);
			}
			
			currentState = newState;
			if (currentState != null)
			{
				currentState.enter(owner);
			}
			
		}
		
		public void changeStateToNil()
		{
			changeState(null);
		}
		
		public void revertToPreviousState()
		{
			changeState(previousState);
		}
		
		public void update()
		{
			if (currentState != null)
			{
				currentState.update(owner);
			}
		}
		
	}
}
