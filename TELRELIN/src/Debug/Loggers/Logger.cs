/*
 * One shared logger that forwards messages to the target set by Initialize. Before Initialize, or
 * with a null target, every call is dropped.
 */
namespace TELRELIN.Debug.Loggers
{
	public class Logger
	{
		private static readonly Logger g_Instance = new Logger();
		public static Logger Instance
		{
			get { return g_Instance; }
		}

		private ILogTarget m_Target;

		public void Initialize(ILogTarget target)
		{
			m_Target = target;
		}

		public void Notice(string message)
		{
			if (m_Target != null)
				m_Target.Notice(message);
		}

		public void Notice(string format, params object[] args)
		{
			// The format is applied even when no target is set.
			Notice(string.Format(format, args));
		}

		public void Error(string message)
		{
			if (m_Target != null)
				m_Target.Error(message);
		}
	}
}
