/*
 * Sends the login packet once from Update, unless the patcher object reports maintenance. On the
 * reply message it stores and saves the account, sends the stored notify token, and builds the
 * switching and main screens.
 */
using UnityEngine;
using TELRELIN.NetworkTasks;
using TELRELIN.Network.Protocols.GameClient.GameServer;
using TELRELIN.Tasks.Base;

namespace TELRELIN.Tasks
{
	public class TitleTask : Task
	{
		/// <summary>
		/// Set before the packet goes out, so this task posts the login at most once.
		/// </summary>
		private bool m_bLogin;

		public TitleTask(int priority)
			: base(TaskType.TitleTask, priority)
		{
		}

		public override void Update()
		{
			// 維護中不進login
			if (m_bLogin || (GData.m_PatcherMainObject != null && GData.m_PatcherMainObject.m_nIsMaintain != 0))
			{
				return;
			}
			m_bLogin = true;
			C2A_Login Login = new C2A_Login();
			Login.account = GData.g_pAccount;
			NetworkTask.PostPacket(Login);
		}

		// A2C_EntryWorld: the player's data has come before it
		public override object OnMessage(Message msg)
		{
			GData.g_pAccount = ((A2C_EntryWorld)msg.m_Param).account;
			// PlayerPrefs.Save writes the account to disk, so it is still there on the next
			// launch.
			PlayerPrefs.SetString("Account", GData.g_pAccount);
			PlayerPrefs.Save();
			NetworkTask.PostPacket(GData.g_NotifyToken);

			GameObject pSwitching = (GameObject)GameObject.Instantiate(Resources.Load("THSGUIEx/Switching/Switching"));
			pSwitching.transform.parent = GData.m_MainPanel.transform;
			GameObject pMain = (GameObject)GameObject.Instantiate(GData.dataLoadManager.LoadObject("THSGUIEx/MainScreen/MainScreen"));
			pMain.transform.parent = GData.m_MainPanel.transform;
			MainScreenControll.g_Instance.LoadSelfData();
			return null;
		}
	}
}
