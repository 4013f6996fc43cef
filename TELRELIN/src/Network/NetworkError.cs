/*
 * Error codes for network calls, with zero meaning success.
 */
namespace TELRELIN.Network
{
	public enum NetworkError
	{
		Success = 0,
		InvalidStatus,
		APIExcepted,
		Overflow,
	}
}
