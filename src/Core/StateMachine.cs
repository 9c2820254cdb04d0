// Runs one state at a time; a change asked for takes effect at the next update.
public class StateMachine : IStatedObject
{
	private static StateMachine s_lastChanged = null;

	private IState m_currentState = null;
	private IState m_previousState = null;
	private IState m_nextState = null;

	// The state that revertToPreviousState() of the machine last changed would enter
	public static IState getnextState()
	{
		return s_lastChanged != null ? s_lastChanged.m_previousState : null;
	}

	public IState getCurrentState()
	{
		return m_currentState;
	}

	public void changeState(IState _state)
	{
		m_nextState = _state;
	}

	public void revertToPreviousState()
	{
		changeState(m_previousState);
	}

	public void update(bool _execute)
	{
		if (m_nextState != null)
		{
			IState next = m_nextState;
			m_nextState = null;
			FDebug.Log("State: " + (m_currentState == null ? "none" : m_currentState.ToString()) + " -> " + next);
			if (m_currentState != null)
			{
				m_currentState.exit();
			}
			m_previousState = m_currentState;
			m_currentState = next;
			s_lastChanged = this;
			m_currentState.enter(this);
		}
		if (_execute && m_currentState != null)
		{
			m_currentState.execute();
		}
	}

	public void destroy()
	{
		if (m_currentState != null)
		{
			m_currentState.exit();
		}
		m_currentState = null;
		m_previousState = null;
		m_nextState = null;
	}
}
