/// <summary>
/// Container object for the user's reward timer information.
/// </summary>
public class RewardTimerState {

	/// <summary>
	/// The server time at start. This is always set to seconds.
	/// </summary>
	public double serverTimeAtTimerStart;

	/// <summary>
	/// The local time that the drop started. This is always set to seconds.
	/// </summary>
	public double dropLocalTime;

	/// <summary>
	/// The length of the timer in seconds.
	/// </summary>
	public int lengthOfTimer;
}
