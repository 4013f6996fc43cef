/*
 * A log destination with three severity levels, which Logger forwards to.
 */
namespace TELRELIN.Debug.Loggers
{
	public interface ILogTarget
	{
		void Notice(string message);
		void Warning(string message);
		void Error(string message);
	}
}
