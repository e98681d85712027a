namespace TELSALIA.Process
{
	// What a state's process returns: Continue runs the top state again in the same update,
	// Yield waits for the next update, Exit pops the state.
	public enum StateStackResult
	{
		Continue,
		Yield,
		Exit,
	}
}
