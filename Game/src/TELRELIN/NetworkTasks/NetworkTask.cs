/*
 * Runs the TCP connection as a task. Screens queue outgoing protocols with PostPacket, and Update
 * flushes the queue once connected. Each received binary is unpacked and dispatched by ID, mostly
 * into GData.PlayerParams and calls on MainScreenControll.g_Instance. A request posted with a
 * target registers that screen under the request's name minus its first four characters. The
 * matching M2C_ reply removes the entry, and once none remain it destroys the NowLoading overlay.
 * The queue and target map are static, and constructing a task clears both.
 */
using System.Collections.Generic;
using UnityEngine;
using TELRELIN.Data;
using TELRELIN.Network;
using TELRELIN.Network.Protocols.GameClient.GameServer;
using TELRELIN.Tasks.Base;

namespace TELRELIN.NetworkTasks
{
	public class NetworkTask : Task
	{
		/// <summary>
		/// Static, so PostPacket works without a task reference. Protocols wait here until the
		/// endpoint reports connected.
		/// </summary>
		private static Queue<ProtocolBase> m_SendQueue = new Queue<ProtocolBase>();
		// reply suffix (C2M_X -> "X") -> the screen waiting for it
		private static Dictionary<string, MonoBehaviour> m_Targets = new Dictionary<string, MonoBehaviour>();

		private TcpEndPoint m_EndPoint;

		public NetworkTask(int priority)
			: base(TaskType.NetworkTask, priority)
		{
			// Anything posted before this task is constructed is discarded.
			m_SendQueue.Clear();
			m_Targets.Clear();
		}

		public static void PostPacket(ProtocolBase p)
		{
			m_SendQueue.Enqueue(p);
		}

		public static void PostPacket(ProtocolBase p, MonoBehaviour target)
		{
			// Example: M2C_DrawCard is looked up under DrawCard. A second request with the same
			// key replaces the earlier target.
			m_Targets[p.ID.ToString().Substring(4)] = target;
			// One overlay serves every pending request. It is created only if none exists and is
			// parented under the main panel.
			if (NowLoading.g_Instance == null)
			{
				GameObject pLoading = (GameObject)GameObject.Instantiate(Resources.Load("THSGUIEx/NowLoading/NowLoading"));
				pLoading.transform.parent = GData.m_MainPanel.transform;
			}
			PostPacket(p);
		}

		public override void Start()
		{
			m_EndPoint = new TcpEndPoint();
			m_EndPoint.BinaryReceived += OnBinaryReceived;
			// Packets posted before the connection completes stay queued until IsConnected.
			m_EndPoint.StartConnect(GData.gameMainObject.m_ServerIP, GData.gameMainObject.m_ServerPort, 10000);
		}

		public override void Update()
		{
			m_EndPoint.Think();
			// Sending stops when the connection drops, and the rest of the queue waits for a later
			// frame.
			while (m_EndPoint.IsConnected && m_SendQueue.Count > 0)
			{
				m_EndPoint.SendProtocolAsync(m_SendQueue.Dequeue());
			}
		}

		public override void Release()
		{
			m_EndPoint.CloseConnect();
			m_EndPoint.Think();
		}

		private void OnBinaryReceived(object sender, BinaryReceivedEventArgs e)
		{
			ProtocolBase pProtocol = ProtocolBase.Unpack(e.binary, e.size);
			// A packet that fails to unpack is dropped with no effect.
			if (pProtocol == null)
			{
				return;
			}
			MonoBehaviour target = null;
			string pName = pProtocol.ID.ToString();
			// Only M2C_ replies clear a target. Other prefixes, such as A2C_, leave the map
			// untouched and target stays null.
			if (pName.StartsWith("M2C_") && m_Targets.TryGetValue(pName.Substring(4), out target))
			{
				m_Targets.Remove(pName.Substring(4));
				// The overlay stays while any registered request is still waiting.
				if (m_Targets.Count == 0 && NowLoading.g_Instance != null)
				{
					GameObject.Destroy(NowLoading.g_Instance.gameObject);
				}
			}
			PlayerParams Params = GData.PlayerParams;
			MainScreenControll Main = MainScreenControll.g_Instance;
			switch (pProtocol.ID)
			{
				case ProtocolID.A2C_EntryWorld:
					// Forwarded to the title task as a message instead of being handled here.
					GData.PostMessage(TaskType.TitleTask, 0, pProtocol);
					break;
				case ProtocolID.M2C_SelfData:
					Params.SetSelfData(((M2C_SelfData)pProtocol).data);
					// serverTime is read as DateTime ticks. GetEnergy, GetResumeTime and
					// GetExploreEnd measure against it.
					GData.ServerTime = new System.DateTime(((M2C_SelfData)pProtocol).serverTime);
					if (Main != null) { Main.LoadSelfData(); }
					break;
				case ProtocolID.M2C_NothingToDo:
					// Only refreshes the server clock.
					GData.ServerTime = new System.DateTime(((M2C_NothingToDo)pProtocol).serverTime);
					break;
				case ProtocolID.M2C_Heros:
					// A full list replaces the old contents: the dictionary is cleared, then
					// refilled keyed by unique ID, so entries the server dropped do not remain.
					Params.m_Heros.Clear();
					foreach (DB_HERO_DATA Hero in ((M2C_Heros)pProtocol).heros) { Params.m_Heros[Hero.uniqID] = Hero; }
					if (Main != null) { Main.SetLeaderIcon(); }
					break;
				case ProtocolID.M2C_Items:
					Params.m_Items.Clear();
					foreach (DB_ITEM_DATA Item in ((M2C_Items)pProtocol).items) { Params.m_Items[Item.UniqID] = Item; }
					break;
				case ProtocolID.M2C_Government:
					Params.m_GovernmentList.Clear();
					foreach (M2C_DB_GOVERNMENT_DATA Data in ((M2C_Government)pProtocol).list) { Params.m_GovernmentList[Data.uID] = Data; }
					if (Main != null) { Main.UpdatePlayer(); }
					break;
				case ProtocolID.M2C_SelfMember:
					Params.m_lLeader = ((M2C_SelfMember)pProtocol).leader;
					if (Main != null) { Main.SetLeaderIcon(); }
					break;
				case ProtocolID.M2C_GetNotifyData:
					M2C_GetNotifyData Notify = (M2C_GetNotifyData)pProtocol;
					Params.m_Friends.Clear();
					foreach (M2C_DB_FRIEND_DATA Friend in Notify.friends) { Params.m_Friends[Friend.lUniqueID] = Friend; }
					Params.m_Mails.Clear();
					foreach (M2C_DB_MAIL_DATA Mail in Notify.mails) { Params.m_Mails[Mail.lMailID] = Mail; }
					// The reply's list object is stored as is, not copied.
					Params.m_CheckFriendList = Notify.checkFriends;
					if (Main != null) { Main.SetNewsIcon(); }
					break;
				case ProtocolID.M2C_GetActivity:
					Params.SetActivity((M2C_GetActivity)pProtocol);
					if (Main != null) { Main.SetNewAwardIcon(); }
					break;
				case ProtocolID.M2C_GetAward:
					Params.m_Awards = ((M2C_GetAward)pProtocol).awards;
					if (Main != null) { Main.SetNewAwardIcon(); }
					break;
				case ProtocolID.M2C_PointRecord:
					// A new dictionary is assigned instead of clearing the old one, so code
					// holding the previous reference keeps the old records.
					Params.m_PointRecords = new Dictionary<uint, DB_POINT_RECORD>();
					foreach (DB_POINT_RECORD Record in ((M2C_PointRecord)pProtocol).records) { Params.m_PointRecords[Record.point] = Record; }
					break;
				case ProtocolID.M2C_AwardReocrd:
					Params.m_AwardRecords = new Dictionary<byte, DB_AWARD_RECORD>();
					foreach (DB_AWARD_RECORD Record in ((M2C_AwardReocrd)pProtocol).records) { Params.m_AwardRecords[Record.AwardType] = Record; }
					if (Main != null) { Main.SetNewAwardIcon(); }
					break;
				case ProtocolID.M2C_MONTHLOGIN:
					DB_AWARD_RECORD Month = ((M2C_MONTHLOGIN)pProtocol).record;
					// A single record is merged in by AwardType instead of replacing the set.
					Params.m_AwardRecords[Month.AwardType] = Month;
					if (Main != null) { Main.MonthLogin(Month); }
					break;
				case ProtocolID.M2C_CreateBattle:
					// Only a result of 0 starts the battle. Any other value is ignored.
					if (((M2C_CreateBattle)pProtocol).result == 0 && Main != null) { Main.BattleStart(); }
					break;
				case ProtocolID.M2C_BattleResult:
					M2C_BattleResult Battle = (M2C_BattleResult)pProtocol;
					if (Main != null) { Main.BattleOver(Battle); }
					break;
				case ProtocolID.M2C_EnergyResume:
					if (((M2C_EnergyResume)pProtocol).result == 0 && Main != null) { Main.EnergyResumeResponse(); }
					break;
				case ProtocolID.M2C_FenceExpand:
					// The hero limit is stored before the main screen is told. Item and friend
					// limits are not stored in this handler.
					Params.m_nHeroLimit = ((M2C_FenceExpand)pProtocol).nFenceLimit;
					if (Main != null) { Main.FenceExpandResponse((M2C_FenceExpand)pProtocol); }
					break;
				case ProtocolID.M2C_ItemExpand:
					if (Main != null) { Main.ItemExpandResponse((M2C_ItemExpand)pProtocol); }
					break;
				case ProtocolID.M2C_FriendExpand:
					if (Main != null) { Main.FriendExpandResponse((M2C_FriendExpand)pProtocol); }
					break;
				case ProtocolID.M2C_DrawCard:
					// Drawn heroes are added or overwritten, and none are removed.
					foreach (DB_HERO_DATA Hero in ((M2C_DrawCard)pProtocol).heros) { Params.m_Heros[Hero.uniqID] = Hero; }
					// The screen registered under DrawCard must be a DrawWndControl, or this cast
					// throws InvalidCastException.
					if (target != null) { ((DrawWndControl)target).DrawCardResponse((M2C_DrawCard)pProtocol); }
					break;
				case ProtocolID.M2C_UPdateFriendNumber:
					Params.m_lFriendNumber = ((M2C_UPdateFriendNumber)pProtocol).lFriendNumber;
					if (Main != null) { Main.SetNewsIcon(); }
					break;
				case ProtocolID.M2C_ReadMail:
					M2C_DB_MAIL_DATA Read;
					// An unknown mail ID is ignored. A known mail is marked read in place.
					if (Params.m_Mails.TryGetValue(((M2C_ReadMail)pProtocol).lMailID, out Read)) { Read.cRead = 1; }
					if (Main != null) { Main.SetNewsIcon(); }
					break;
				case ProtocolID.M2C_ModifyFlag:
					Params.m_uFlag = ((M2C_ModifyFlag)pProtocol).uFlag;
					if (Main != null) { Main.UpdatePlayer(); }
					break;
				case ProtocolID.M2C_CombineHero:
					M2C_CombineHero Combine = (M2C_CombineHero)pProtocol;
					// On failure PlayerParams is left unchanged and the target gets OnTimeout
					// through SendMessage.
					if (Combine.result != 0) { if (target != null) { target.SendMessage("OnTimeout"); } break; }
					// Consumed heroes are removed before the result is stored, so a result sharing
					// a consumed ID survives.
					foreach (long lFood in Combine.Foods) { Params.m_Heros.Remove(lFood); }
					Params.m_Heros[Combine.Hero.uniqID] = Combine.Hero;
					Params.m_lMoney = Combine.lMoney;
					if (target != null) { ((HeroCombineControl)target).CombineHeroResponse(Combine.Hero); }
					break;
				case ProtocolID.M2C_SellHeros:
					M2C_SellHeros SellHeros = (M2C_SellHeros)pProtocol;
					foreach (long lHero in SellHeros.Heros) { Params.m_Heros.Remove(lHero); }
					Params.m_lMoney = SellHeros.lMoney;
					if (target != null) { ((HeroWndControl)target).SellHerosResponse(); }
					break;
				case ProtocolID.M2C_SellItem:
					// The item is removed only on result 0, but money is overwritten whatever the
					// result.
					if (((M2C_SellItem)pProtocol).result == 0) { Params.m_Items.Remove(((M2C_SellItem)pProtocol).UniqID); }
					Params.m_lMoney = ((M2C_SellItem)pProtocol).lMoney;
					if (target != null) { ((HeroWndControl)target).ItemResponse(); }
					break;
				case ProtocolID.M2C_UseItem:
					M2C_UseItem UseItem = (M2C_UseItem)pProtocol;
					if (UseItem.result == 0) { Params.m_Items.Remove(UseItem.UniqID); }
					// A hero returned in the reply replaces the stored copy, whatever the result.
					if (UseItem.Hero != null) { Params.m_Heros[UseItem.Hero.uniqID] = UseItem.Hero; }
					if (target != null) { ((HeroWndControl)target).ItemResponse(); }
					break;
				default:
					break;
			}
		}
	}
}
