/*
 * Generic state contract with enter, update and exit, each given the owner.
 */
namespace Nomads
{
	public interface FSMState<T>
	{
		void enter (T owner);
		void update (T owner);
		void exit (T owner);
	}
}
