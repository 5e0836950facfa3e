/*
 * Runs numbered states through a table of callers indexed by state and event. Init_StateMachine
 * needs a State_Controller on the same object, links it back through machine, sizes the table and
 * calls Setup_States. Only then does it enter the initial state, so subclasses must fill the table
 * in Setup_States. Edit_State picks the row that the next Set_State_Event calls fill. Change_State
 * runs the current exit, then the new enter, even when the state is the same. Messages are stored
 * in msg before the state's message caller runs.
 */
using UnityEngine;

namespace Drakkar
{
	public delegate void Caller();

	public enum SM_STATE_EVENT
	{
		STATE_ENTER,
		STATE_UPDATE,
		STATE_EXIT,
		STATE_MSG
	}

	/// <summary>
	/// States are numbered from 0; each one may have a caller for entering, updating every frame,
	/// leaving, and for the messages its State_Controller receives (read from msg).
	/// </summary>
	public class StateMachine : MonoBehaviour
	{
		protected State_Controller sc;
		internal byte current_state;
		protected string msg;

		private Caller[,] events;
		private byte editing;
		private byte initialState;
		private bool running;

		protected void Init_StateMachine(byte numStates, byte initialState)
		{
			sc = GetComponent<State_Controller>();
			sc.machine = this;
			events = new Caller[numStates, 4];
			this.initialState = initialState;
			Setup_States();
			Change_State(initialState);
		}

		protected virtual void Setup_States()
		{
		}

		protected void Edit_State(byte state)
		{
			editing = state;
		}

		protected void Set_State_Event(SM_STATE_EVENT ev, Caller c)
		{
			events[editing, (int)ev] = c;
		}

		protected void Change_State(byte state)
		{
			// running is false until the first entry, so the initial state never calls an exit for
			// state 0.
			if (running && events[current_state, (int)SM_STATE_EVENT.STATE_EXIT] != null)
				events[current_state, (int)SM_STATE_EVENT.STATE_EXIT]();
			current_state = state;
			running = true;
			if (events[state, (int)SM_STATE_EVENT.STATE_ENTER] != null)
				events[state, (int)SM_STATE_EVENT.STATE_ENTER]();
		}

		internal void Reset()
		{
			// Before Init_StateMachine has run, Reset does nothing; afterwards it leaves the
			// current state through its exit caller.
			if (events != null)
				Change_State(initialState);
		}

		internal void Handle_Msg(string message)
		{
			// A state with no message caller drops the message, and msg keeps its last value.
			if (events == null || events[current_state, (int)SM_STATE_EVENT.STATE_MSG] == null)
				return;
			msg = message;
			events[current_state, (int)SM_STATE_EVENT.STATE_MSG]();
		}

		void Update()
		{
			if (events != null && events[current_state, (int)SM_STATE_EVENT.STATE_UPDATE] != null)
				events[current_state, (int)SM_STATE_EVENT.STATE_UPDATE]();
		}
	}
}
