using UnityEngine;

namespace Drakkar
{
	/// <summary>
	/// The script side of a state machine pair: it holds the object's cached components and hands
	/// each message it gets to the StateMachine on the same GameObject.
	/// </summary>
	public class State_Controller : MonoBehaviour
	{
		public Transform _transform;
		public Rigidbody _rigidbody;
		internal GameObject _gameObject;
		internal AudioManager _audioM;
		public SC_Params Params = new SC_Params();
		internal StateMachine machine;

		protected byte current_state
		{
			get { return machine != null ? machine.current_state : (byte)0; }
		}

		void Awake()
		{
			_transform = transform;
			_rigidbody = rigidbody;
			_gameObject = gameObject;
			SC_Awake();
		}

		protected virtual void SC_Awake()
		{
		}

		public void Get_Msg(string msg)
		{
			Get_Msg(msg, null);
		}

		public void Get_Msg(string msg, State_Controller sender)
		{
			if (machine == null)
				machine = GetComponent<StateMachine>();
			if (machine != null)
				machine.Handle_Msg(msg);
		}

		/// <summary>
		/// Sends the machine back to its initial state, so a screen shown again starts over.
		/// </summary>
		protected void Reset()
		{
			if (machine != null)
				machine.Reset();
		}
	}

	/// <summary>
	/// The values a message carries with it.
	/// </summary>
	public class SC_Params
	{
		public int P1;
	}
}
