// What a state machine's owner is; the states get it on enter.
public interface IStatedObject
{
}

public interface IState
{
	void enter(IStatedObject _parent);
	void execute();
	void exit();
}

public abstract class State : IState
{
	public abstract void enter(IStatedObject _parent);
	public abstract void execute();
	public abstract void exit();
}
