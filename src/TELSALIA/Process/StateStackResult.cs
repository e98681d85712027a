namespace TELSALIA.Process
{
	// What a state's process returns: Continue runs the top state again in the same update,
	// Yield and Exit both end this update (a state leaves the stack only by Pull or Swap).
	public enum StateStackResult
	{
		Continue,
		Yield,
		Exit,
	}
}
