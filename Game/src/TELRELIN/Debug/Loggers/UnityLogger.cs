using TELRELIN.Debug.Loggers;
using UnityEngine;
using System;
using System.IO;

namespace TELRELIN.Debug.Loggers
{
	public class LogTargetUnityClient : ILogTarget
	{
		private readonly string LogsDirectoryPath = Application.persistentDataPath + "/logs/";
		public LogTargetUnityClient() {}
		
		public void Notice(string message)
		{
			AddToConsole(message,"Notice");
			Write (message,"Notice");
		}
		public void Warning(string message)
		{
			UnityEngine.Debug.LogWarning(message);
			AddToConsole(message,"Warning");
			Write (message,"Warning");
		}
		public void Error(string message)
		{
			UnityEngine.Debug.LogError(message);
			AddToConsole(message,"Error");
			Write (message,"Error");
		}
		
		private void AddToConsole(string message,string type)
		{
		}
		
		private void Write(string message,string type)
		{
#if UNITY_EDITOR
			UnityEngine.Debug.Log(message);			
#endif
			
			if(!Directory.Exists(LogsDirectoryPath))
			{
				Directory.CreateDirectory(LogsDirectoryPath);
			}
			using (StreamWriter sw = new StreamWriter(LogsDirectoryPath + DateTime.Now.ToString("yyyyMMdd") + ".log", true))
			{
				sw.WriteLine("[" + type + "] " + message);
			}
		}
	}
	
	public class UnityLogger
	{
		static Logger InitializeLogger()
		{
			Logger.Instance.Initialize(new LogTargetUnityClient());
			return Logger.Instance;
		}
		
		private static readonly Logger logger = InitializeLogger();
		
		public static Logger Instance
		{
			get
			{
				return logger;
			}
		}
	}
}
