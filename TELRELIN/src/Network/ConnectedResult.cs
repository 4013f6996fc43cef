/*
 * Outcome of a connection attempt: zero is success, the other value is a timeout.
 */
namespace TELRELIN.Network
{
	public enum ConnectedResult
	{
		Success = 0,
		TimeOut,
	}
}
