namespace Battle.BattleMain
{
	/// <summary>
	/// State machine of a battle object: one current state, the state it left last, and a global
	/// state that runs beside whichever state is current.
	/// </summary>
	public class BattleObjectStateMachine<T>
	{
		public BattleObjectStateMachine(T owner)
		{
			Owner = owner;
		}

		public T Owner { get; private set; }

		public BattleObjectState<T> CurrentState { get; private set; }

		private BattleObjectState<T> previousState;

		// 常に更新するステート. Set as is: its Enter is not called.
		public BattleObjectState<T> GlobalState { get; set; }

		/// <summary>
		/// Exits the current state and enters the new one. Enter runs after CurrentState is set, so
		/// a state may change state again from its own Enter.
		/// </summary>
		public void ChangeState(BattleObjectState<T> state)
		{
			previousState = CurrentState;
			if (CurrentState != null)
			{
				CurrentState.Exit(Owner);
			}
			CurrentState = state;
			if (CurrentState != null)
			{
				CurrentState.Enter(Owner);
			}
		}

		public void RevertToPreviousState()
		{
			ChangeState(previousState);
		}

		/// <summary>
		/// One frame: while battle time is stopped only the current state's ExecuteInStopped runs
		/// (the global state, which advances battle time, waits); otherwise the current state, then
		/// the global state.
		/// </summary>
		public void UpdateState()
		{
			if (GameTime.IsStopped)
			{
				if (CurrentState != null)
				{
					CurrentState.ExecuteInStopped(Owner);
				}
				return;
			}
			if (CurrentState != null)
			{
				CurrentState.Execute(Owner);
			}
			if (GlobalState != null)
			{
				GlobalState.Execute(Owner);
			}
		}

		/// <summary>
		/// The current state gets the message first, then the global state. False when neither
		/// handles it, and MessageDispatcher then queues it again.
		/// </summary>
		public bool HandleMessage(BattleObjectTelegram telegram)
		{
			if (CurrentState != null && CurrentState.OnMessage(Owner, telegram))
			{
				return true;
			}
			return GlobalState != null && GlobalState.OnMessage(Owner, telegram);
		}
	}
}
