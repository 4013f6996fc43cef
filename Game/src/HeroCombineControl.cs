/*
 * Runs a three-stage hero enhancement UI. In the main hero grid the player picks a target hero.
 * The combine panel shows that hero's stats and the committed fodder. The food grid picks up to
 * ten fodder heroes. m_NowScene records which panel or overlay has focus, so TouchBack and
 * ChangeScene send back and next requests to the right handler. Leave takes m_MenuLock and starts
 * a slide-out coroutine, which releases the lock and opens the next panel named by a string tag.
 * CombineHero posts the request; CombineHeroResponse plays effects and ExpRunEffect counts the
 * experience up before SetData redraws the panel from the hero the server returned.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using TELRELIN;
using TELRELIN.Network.Protocols.GameClient;
using TELRELIN.Network.Protocols.GameClient.GameServer;
using TELRELIN.NetworkTasks;
using TELRELIN.GameData;

public class HeroCombineControl : MonoBehaviour
{
	/// <summary>
	/// Cap on fodder heroes, used for both the pending and committed lists, and the declared length
	/// of m_CombineHeroSets. CombineInit and SetData dereference every element of that array, so
	/// each one must reference a slot.
	/// </summary>
	private const int MAX_FOOD_LIMIT = 10;
	
	//主英雄界面的最大速度
	public float m_MoveTimeDelta = 0.05f;
	/// <summary>
	/// Used as the duration in seconds of every slide-in and slide-out coroutine: Factor = elapsed
	/// / m_MoveSpeed, so 0.1 gives a 0.1 s slide.
	/// </summary>
	public float m_MoveSpeed = 0.1f;
	/// <summary>
	/// Copied onto each hero slot's m_PressWaitTime in Load, FoodLoad and CombineInit.
	/// </summary>
	public float m_PressWaitTime = 1.5f;
	
	/// <summary>
	/// Focus states. Leave slides out only the three panel states MAINHERO, COMBINE and FOODHERO;
	/// the other states are overlays that close themselves. TIP is set while the money prompt is
	/// shown, and TouchBack does nothing in it.
	/// </summary>
	public enum Scene
	{
		MAINHERO,
		MAINHERO_MSG,
		MAINHERO_ORDER,
		COMBINE,
		FOODHERO,
		FOODHERO_ORDER,
		DETAIL,
		TIP,
	}
	
	/// <summary>
	/// Which host reference is set decides where navigation returns to; CombineLeaveEffect goes
	/// back to the organize screen only when this one is null.
	/// </summary>
	[HideInInspector]
	public HeroWndControl m_HeroWndControl;
	[HideInInspector]
	public HeroOrganizeControl m_HeroOrganizeControl;
	
	/// <summary>
	/// Set by Leave and CombineHero; while it is set, both return at once. It is cleared when a
	/// leave coroutine ends, in IsCancel, in OnTimeout and at the end of ExpRunEffect.
	/// </summary>
	private bool m_MenuLock;
	public HeroDetail m_HeroDetail;
	/// <summary>
	/// The slot that was long-pressed. The detail close handlers restore its m_IsDetail and
	/// m_EventBox.
	/// </summary>
	public HeroSet m_NowHeroDetail;
	
	//主英雄
	public GameObject m_MainHeroTitle;
	public GameObject m_MainHeroMsg;
	public CommonList m_MainHeroCommonList;
	public HeroMsgControl m_HeroMsgControl;
	public Order m_MainHeroOrder;
	/// <summary>
	/// Keyed by the hero's index in the list. SortedList keeps Values in index order, which
	/// HeroUpdate relies on to pair Values[i] with Heros[i].
	/// </summary>
	private SortedList<int, HeroSet> m_MainHeros = new SortedList<int, HeroSet>();
	
	/// <summary>
	/// Captured by Init before the panel is pushed offscreen; the slide coroutines and Resume
	/// return to these positions.
	/// </summary>
	private Vector3 m_MainHeroTitleStartPos;
	private Vector3 m_MainHeroMenuStartPos;
	
	//融合界面
	public GameObject m_CombineTitle;
	public GameObject m_CombineMenu;
	public UISprite m_EnterSprite;
	public BoxCollider m_EnterBoxCollider;
	public BoxCollider m_JumpExpRun;
	
	private Vector3 m_CombineTitleStartPos;
	private Vector3 m_CombineMenuStartPos;
	
	/// <summary>
	/// Main-grid slot of the chosen hero; ExpRunEffect redraws it with the upgraded hero.
	/// </summary>
	public HeroSet m_NowHeroSet;
	public HeroSet[] m_CombineHeroSets = new HeroSet[MAX_FOOD_LIMIT];
	/// <summary>
	/// Target hero. HeroClick, IntoCombine and OrganizeOpen set it, and at the end of ExpRunEffect
	/// it is replaced by the hero the server returned.
	/// </summary>
	public DB_HERO_DATA m_NowSelectHero;
	/// <summary>
	/// Committed fodder, filled only by FoodEnter and cleared after a combine finishes. Its order
	/// is the slot order on the combine panel and the order sent to the server.
	/// </summary>
	private List<DB_HERO_DATA> m_CombineHeros = new List<DB_HERO_DATA>();
	/// <summary>
	/// Experience still needed for the next level, or 0 at the level cap; Update blinks the stat
	/// preview only when it is positive.
	/// </summary>
	private long m_NextExp;
	/// <summary>
	/// Before a request, the predicted sum of GetCombineExp over the fodder. After the response,
	/// the actual gain, which ExpRunEffect counts up to.
	/// </summary>
	public long m_GetExp;
	private long m_NeedMoney;
	
	public UILabel m_HP;
	public UILabel m_ATK;
	public UILabel m_WIS;
	public UILabel m_LV;
	public UILabel m_SkillLV;
	public UILabel m_Rank;
	public UILabel m_NowExpLabel;
	public UILabel m_NextExpLabel;
	public UILabel m_GetExpLabel;
	public UILabel m_NeedMoneyLabel;
	public UISprite m_Type;
	public UISprite m_Element;

	public UISprite m_HeroSD;
	public UISpriteAnimation m_HeroSDAnime;
	public UISprite m_ExpBar;
	public GameObject m_Par;
	
	//观赏界面
	public GameObject m_CombineTip;
	public TweenScale m_SDScale;
	public GameObject m_Text;
	public GameObject m_Background;
	
	public UISprite m_SD;
	public UISpriteAnimation m_SDAnime;
	
	/// <summary>
	/// 1 while ExpRunEffect plays. JumpExpRun sets it to 2, and every wait loop in ExpRunEffect
	/// stops as soon as it is no longer 1.
	/// </summary>
	private int m_Step;
	/// <summary>
	/// True from the response until the count-up ends; it suppresses the preview blink in Update.
	/// </summary>
	public bool m_ExpRunning;
	private GameObject m_Success;
	private GameObject m_SkillUp;
	private ParticleEmitter m_Bulin;
	
	private GameObject m_MagicCircle;
	private ParticleSystem m_MagicLight;
	private ParticleEmitter m_BigSuccess;
	private ParticleEmitter m_SuperSuccess;
	
	//食物界面
	public GameObject m_FoodHeroTitle;
	public GameObject m_FoodHeroMsg;
	public CommonList m_FoodHeroCommonList;
	public Order m_FoodHeroOrder;
	public UILabel m_FoodNeedMoney;
	public UILabel m_FoodGetExp;
	public UILabel m_TotalHeroNumbers;
	
	/// <summary>
	/// Food-grid slots keyed by list index, like m_MainHeros.
	/// </summary>
	private SortedList<int, HeroSet> m_FoodHeros = new SortedList<int, HeroSet>();
	/// <summary>
	/// Pending fodder selection in click order. A slot's m_SelectNumber is its 1-based position in
	/// this list.
	/// </summary>
	private List<DB_HERO_DATA> m_SelectFoodHeros = new List<DB_HERO_DATA>();
	
	private Vector3 m_FoodHeroTitleStartPos;
	private Vector3 m_FoodHeroMenuStartPos;
	
	public Scene m_NowScene;
	/// <summary>
	/// Set when a combine response arrives and cleared on entering the combine panel from the main
	/// grid. CombineLeaveEffect's Back path then reloads the grid fully, because hero data changed.
	/// </summary>
	private bool m_IsUpdate;
	
	/// <summary>
	/// Gray copy of the enter button material, built once in SetEnterSprite and destroyed in
	/// OnDestroy.
	/// </summary>
	private Material m_GrayMat;
	
	/// <summary>
	/// Only the three panel states leave. In an overlay or TIP the request is dropped rather than
	/// queued.
	/// </summary>
	public void ChangeScene(string pNextWnd)
	{
		switch(m_NowScene)
		{
		case Scene.MAINHERO:
		case Scene.COMBINE:
		case Scene.FOODHERO:
			Leave(pNextWnd);
			break;
		case Scene.MAINHERO_MSG:
		case Scene.MAINHERO_ORDER:
		case Scene.FOODHERO_ORDER:
		default:
			break;
		}
	}
	
	/// <summary>
	/// Each state undoes one level. DETAIL is closed through m_HeroDetail, whose m_Close callback
	/// was chosen for the state it was opened from. TIP is ignored, so the prompt must be answered.
	/// </summary>
	public void TouchBack()
	{
		switch(m_NowScene)
		{
		case Scene.MAINHERO:
			Back();
			break;
		case Scene.MAINHERO_MSG:
			HeroMsgClose();
			break;
		case Scene.MAINHERO_ORDER:
			m_MainHeroOrder.Back();
			break;
		case Scene.COMBINE:
			Back();
			break;
		case Scene.FOODHERO:
			Back();
			break;
		case Scene.FOODHERO_ORDER:
			m_FoodHeroOrder.Back();
			break;
		case Scene.DETAIL:
			m_HeroDetail.Back();
			break;
		default:
			break;
		}
	}
	
	/// <summary>
	/// The lock blocks a second transition while a slide is running. The default case releases it,
	/// because no coroutine will.
	/// </summary>
	private void Leave(string pNextWnd)
	{
		if (m_MenuLock)
			return;
		m_MenuLock = true;
		switch (m_NowScene)
		{
		case Scene.MAINHERO:
			StartCoroutine(LeaveEffect(pNextWnd));
			break;
			
		case Scene.COMBINE:
			StartCoroutine(CombineLeaveEffect(pNextWnd));
			break;
			
		case Scene.FOODHERO:
			StartCoroutine(FoodLeaveEffect(pNextWnd));
			break;
				
		default:
			m_MenuLock = false;
			break;
		}
	}

	private void Back()
	{
		Leave("Back");
	}
	
	/// <summary>
	/// A Material made with new belongs to no asset, so it is destroyed here with its owner.
	/// </summary>
	private void OnDestroy()
	{
		if (m_GrayMat != null)
			Destroy(m_GrayMat);
	}
	
	/// <summary>
	/// Releases the menu lock so input is accepted again.
	/// </summary>
	private void OnTimeout()
	{
		m_MenuLock = false;
	}
	
	/// <summary>
	/// The close callback is chosen from m_NowScene before that field is overwritten with DETAIL,
	/// so closing returns to the panel the press came from. The main camera stays off until that
	/// callback turns it back on.
	/// </summary>
	private void PressDetail(DB_HERO_DATA Hero, HeroSet NowHero)
	{
		switch(m_NowScene)
		{
		case Scene.MAINHERO:
			m_HeroDetail.m_Close = PressDetailClose;
			break;
		case Scene.COMBINE:
			m_HeroDetail.m_Close = CombineDetailClose;
			break;
		case Scene.FOODHERO:
			m_HeroDetail.m_Close = FoodDetailClose;
			break;
		default:
			break;
		}
		m_NowScene = Scene.DETAIL;
		m_NowHeroDetail = NowHero;
		GData.m_CameraMain.gameObject.SetActive(false);
		m_HeroDetail.gameObject.SetActive(true);
		m_HeroDetail.SetData(Hero);
		m_HeroDetail.StartTextRun();
	}
	
	private void DragMainHero()
	{
		// The clip rectangle's centre ± half its size is converted into grid-local space by
		// subtracting the grid's offset, then widened by 66 on each side. Example: clip x 0, width
		// 700, grid x -840 gives left 0 - 350 + 840 - 66 = 424 and right 1256.
		float fUILeft = m_MainHeroCommonList.m_ListPanel.clipRange.x
			- m_MainHeroCommonList.m_ListPanel.clipRange.z / 2
			- m_MainHeroCommonList.m_Grid.transform.localPosition.x
			- 66f;
		float fUIRight = m_MainHeroCommonList.m_ListPanel.clipRange.x
			+ m_MainHeroCommonList.m_ListPanel.clipRange.z / 2
			- m_MainHeroCommonList.m_Grid.transform.localPosition.x
			+ 66f;
		float fUIButtom = m_MainHeroCommonList.m_ListPanel.clipRange.y
			- m_MainHeroCommonList.m_ListPanel.clipRange.w / 2
			- m_MainHeroCommonList.m_Grid.transform.localPosition.y
			- 66f;
		float fUITop = m_MainHeroCommonList.m_ListPanel.clipRange.y
			+ m_MainHeroCommonList.m_ListPanel.clipRange.w / 2
			- m_MainHeroCommonList.m_Grid.transform.localPosition.y
			+ 66f;
		
		// 物件可視範圍處理
		HeroSet[] pHeroSets = m_MainHeroCommonList.m_Grid.GetComponentsInChildren<HeroSet>(true);
		// Slots are culled by disabling the component, not the GameObject, so they stay in the
		// grid. Only slots inside the bounds are redrawn through SetData and snapped back to
		// Center.
		foreach (HeroSet pHeroSet in pHeroSets)
		{
			pHeroSet.enabled = pHeroSet.Center.x >= fUILeft
				&& pHeroSet.Center.x <= fUIRight
				&& pHeroSet.Center.y >= fUIButtom
				&& pHeroSet.Center.y <= fUITop;
			if (pHeroSet.enabled)
			{
				pHeroSet.SetData(pHeroSet.m_HeroData);
				pHeroSet.transform.localPosition = pHeroSet.Center;
			}
		}
		
		m_MainHeroCommonList.m_ListPanel.Refresh();
	}
	
	private void DragFoodHero()
	{
		float fUILeft = m_FoodHeroCommonList.m_ListPanel.clipRange.x
			- m_FoodHeroCommonList.m_ListPanel.clipRange.z / 2
			- m_FoodHeroCommonList.m_Grid.transform.localPosition.x
			- 66f;
		float fUIRight = m_FoodHeroCommonList.m_ListPanel.clipRange.x
			+ m_FoodHeroCommonList.m_ListPanel.clipRange.z / 2
			- m_FoodHeroCommonList.m_Grid.transform.localPosition.x
			+ 66f;
		float fUIButtom = m_FoodHeroCommonList.m_ListPanel.clipRange.y
			- m_FoodHeroCommonList.m_ListPanel.clipRange.w / 2
			- m_FoodHeroCommonList.m_Grid.transform.localPosition.y
			- 66f;
		float fUITop = m_FoodHeroCommonList.m_ListPanel.clipRange.y
			+ m_FoodHeroCommonList.m_ListPanel.clipRange.w / 2
			- m_FoodHeroCommonList.m_Grid.transform.localPosition.y
			+ 66f;
		
		// 物件可視範圍處理
		HeroSet[] pHeroSets = m_FoodHeroCommonList.m_Grid.GetComponentsInChildren<HeroSet>(true);
		foreach (HeroSet pHeroSet in pHeroSets)
		{
			pHeroSet.enabled = pHeroSet.Center.x >= fUILeft
				&& pHeroSet.Center.x <= fUIRight
				&& pHeroSet.Center.y >= fUIButtom
				&& pHeroSet.Center.y <= fUITop;
			if (pHeroSet.enabled)
			{	
				pHeroSet.SetData(pHeroSet.m_HeroData);
				pHeroSet.transform.localPosition = pHeroSet.Center;
				// Food slots also reapply their selection display, since selection numbers can
				// change while a slot is off screen.
				pHeroSet.SetSelect();
			}
		}
		
		m_FoodHeroCommonList.m_ListPanel.Refresh();
	}
	
	/// <summary>
	/// Runs after input each frame, and only for a list that is active and whose panel reports
	/// CheckVisibility.
	/// </summary>
	private void LateUpdate()
	{
		if (m_MainHeroCommonList.gameObject.activeInHierarchy
     		&& m_MainHeroCommonList.m_ListPanel.CheckVisibility)
		{
			DragMainHero();
		}
		if (m_FoodHeroCommonList.gameObject.activeInHierarchy
			&& m_FoodHeroCommonList.m_ListPanel.CheckVisibility)
		{
			DragFoodHero();
		}
	}
	
	////////////////////////////////////////////////////////////////////////////////
	////////////////////////////////MAINHERO/////////////////////////////////////////
	////////////////////////////////////////////////////////////////////////////////
	
	private void Init()
	{
		// Start positions must be captured before the 750-unit offsets; otherwise Resume and the
		// slide coroutines would return the panel to the offscreen spot.
		m_MainHeroTitleStartPos = m_MainHeroTitle.transform.position;
		m_MainHeroMenuStartPos = m_MainHeroCommonList.gameObject.transform.position;
		
		m_MainHeroTitle.transform.position += new Vector3(-750f, 0f, 0f);
		m_MainHeroCommonList.gameObject.transform.position += new Vector3(750f, 0f, 0f);
		
		m_MainHeroTitle.SetActive(true);
		m_MainHeroCommonList.gameObject.SetActive(true);
		m_MainHeroMsg.SetActive(true);
	}
	
	/// <summary>
	/// Positions are restored before hiding, so the next Init records the true layout again.
	/// </summary>
	private void Resume()
	{
		m_MainHeroTitle.transform.position = m_MainHeroTitleStartPos;
		m_MainHeroCommonList.gameObject.transform.position = m_MainHeroMenuStartPos;
		
		m_MainHeroTitle.SetActive(false);
		m_MainHeroCommonList.gameObject.SetActive(false);
		m_MainHeroMsg.SetActive(false);
	}
	public void Open()
	{
		m_NowScene = Scene.MAINHERO;
		Init();
		Load();
		
		//回到參數一開始設定時的狀態
		m_MainHeroCommonList.DragPanelRecordPos = m_MainHeroCommonList.PanelStartPosition;
		m_MainHeroCommonList.checkPageBtn();
		
		StartCoroutine(OpenEffect());
	}
	
	/// <summary>
	/// Reuses existing slots. Visible ones are redrawn so that HeroSetFilter marks them against the
	/// current m_CombineHeros.
	/// </summary>
	private void OpenNoLoad()
	{
		m_NowScene = Scene.MAINHERO;
		Init();
		foreach (HeroSet pHeroSet in m_MainHeros.Values)
		{
			if (pHeroSet.enabled)
				pHeroSet.SetData(pHeroSet.m_HeroData);
		}
		StartCoroutine(OpenEffect());
	}
	
	/// <summary>
	/// Rebuilds the whole grid from the player's heroes. Each cell gets one of three prefabs, and
	/// the first visibility pass runs at the end.
	/// </summary>
	public void Load()
	{
		m_MainHeros.Clear();
		
		List<DB_HERO_DATA> Heros = Filter(GData.PlayerParams.GetHeroList());
		int nHeroLimit = 0;
		// Capacity is the larger of the hero count and the player's limit, rounded up to pages of
		// 20, with 0 giving one page. Examples: 45 heroes and limit 40 give 3 pages; 0 and 40 give
		// 2; 0 and 0 give 1.
		if (Heros.Count > GData.PlayerParams.m_nHeroLimit)
			nHeroLimit = Heros.Count;
		else
			nHeroLimit = GData.PlayerParams.m_nHeroLimit;

		if (nHeroLimit % 20 != 0 || nHeroLimit == 0)
			nHeroLimit = nHeroLimit / 20 + 1;
		else
			nHeroLimit = nHeroLimit / 20;

		// Tells the list how many 20-slot pages to provide.
		m_MainHeroCommonList.LoadData(nHeroLimit);
		
		Object pHero = Resources.Load("THSGUIEx/HeroWnd/Hero");
		Object pNullHero = Resources.Load("THSGUIEx/HeroWnd/NullHero");
		Object pNotExpand = Resources.Load("THSGUIEx/HeroWnd/NotExpand");

		// i walks 24 cells, 6 columns by 4 rows, and j walks screens. With global column c = j*6 +
		// i%6 and row r = i/6, the index is (c/5)*20 + r*5 + c%5, so pages of 5×4 run left to
		// right and x is c*140. Example: i=7, j=1 gives c=7 and r=1, so the index is 20 + 5 + 2 =
		// 27.
		for (int i = 0; i < 24; ++i)
		{
			HeroSet pHeroSet = null;
			HeroSet pNullHeroSet = null;
			HeroSet pNotExpandHeroSet = null;
			// The index rises strictly with j for a fixed i, so the loop ends at the first index
			// past the page capacity. Each (i, j) gives a distinct index, so m_MainHeros.Add never
			// meets a duplicate key.
			for (int j = 0;; j++)
			{
				int nHeroCount = ((j * 6 + i % 6) / 5) * 20
					+ (i / 6) * 5 + ((j * 6 + i % 6) % 5);
				if (nHeroCount >= nHeroLimit * 20)
					break;
				Vector3 stHeroPosition = new Vector3(j * 840f + (i % 6) * 140f
					, (i / 6) * -137f, 0f);
					
				// Owned heroes get a Hero slot. Empty slots under the player's own limit get
				// NullHero, and cells beyond that limit get NotExpand.
				if (nHeroCount < Heros.Count)
				{
					// The first slot in each cell row is instantiated from the prefab and parented
					// to the grid; later ones come from Clone() of the previous slot. Only the
					// first is drawn with SetData here, and DragMainHero draws the others that are
					// visible.
					if (pHeroSet == null)
					{
						pHeroSet = (Instantiate(pHero) as GameObject).GetComponent<HeroSet>();
						pHeroSet.transform.parent = m_MainHeroCommonList.m_Grid;
						pHeroSet.transform.localPosition = stHeroPosition;
						pHeroSet.m_FilterFunc = HeroSetFilter;
						pHeroSet.SetData(Heros[nHeroCount]);
					}
					else
					{
						pHeroSet = pHeroSet.Clone();
						pHeroSet.m_FilterFunc = HeroSetFilter;
						pHeroSet.SetHeroData(Heros[nHeroCount]);
					}
					pHeroSet.Center = stHeroPosition;
					pHeroSet.m_ClickFunc = HeroClick;
					pHeroSet.m_PressFunc = PressDetail;
					pHeroSet.m_DragFunc = m_MainHeroCommonList.Drag;
					pHeroSet.m_ReleaseFunc = m_MainHeroCommonList.Release;
					pHeroSet.m_PressWaitTime = m_PressWaitTime;
					m_MainHeros.Add(nHeroCount, pHeroSet);
				}
				else if (nHeroCount < GData.PlayerParams.m_nHeroLimit)
				{
					if (pNullHeroSet == null)
					{
						pNullHeroSet = (Instantiate(pNullHero) as GameObject).GetComponent<HeroSet>();
						pNullHeroSet.transform.parent = m_MainHeroCommonList.m_Grid;
						pNullHeroSet.transform.localPosition = stHeroPosition;
					}
					else
					{
						pNullHeroSet = pNullHeroSet.Clone();
					}
					pNullHeroSet.Center = stHeroPosition;
					pNullHeroSet.m_DragFunc = m_MainHeroCommonList.Drag;
					pNullHeroSet.m_ReleaseFunc = m_MainHeroCommonList.Release;
				}
				else
				{
					if (pNotExpandHeroSet == null)
					{
						pNotExpandHeroSet = (Instantiate(pNotExpand) as GameObject).GetComponent<HeroSet>();
						pNotExpandHeroSet.transform.parent = m_MainHeroCommonList.m_Grid;
						pNotExpandHeroSet.transform.localPosition = stHeroPosition;
					}
					else
					{
						pNotExpandHeroSet = pNotExpandHeroSet.Clone();
					}
					pNotExpandHeroSet.Center = stHeroPosition;
					pNotExpandHeroSet.m_DragFunc = m_MainHeroCommonList.Drag;
					pNotExpandHeroSet.m_ReleaseFunc = m_MainHeroCommonList.Release;
				}
			}
		}
		
		// Removes every UIButtonOffset under the grid, inactive slots included, once all slots
		// exist.
		foreach (UIButtonOffset pUIButtonOffset in m_MainHeroCommonList.m_Grid.GetComponentsInChildren<UIButtonOffset>(true))
		{
			Destroy(pUIButtonOffset);
		}
		
		// First visibility pass, so the slots on screen are drawn at once.
		DragMainHero();
	}
	
	/// <summary>
	/// Opens the message overlay for the tapped hero and rewires its callbacks each time, since the
	/// same overlay serves every slot.
	/// </summary>
	private void HeroClick(DB_HERO_DATA Hero, HeroSet NowHero)
	{
		m_NowScene = Scene.MAINHERO_MSG;
		m_NowSelectHero = Hero;
		m_NowHeroSet = NowHero;
		m_HeroMsgControl.SetData(Hero);
		m_HeroMsgControl.m_Eneter = IntoCombine;
		m_HeroMsgControl.m_Close = HeroMsgClose;
		m_HeroMsgControl.m_Detail = DetailOpen;
		m_HeroMsgControl.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Returns true and sets a marker text for any hero already in the committed fodder; any other
	/// hero gets an empty marker.
	/// </summary>
	private bool HeroSetFilter(DB_HERO_DATA HeroData, HeroSet Hero)
	{
		bool bResult = false;
		int nIndex = m_CombineHeros.FindIndex(x => x.uniqID == HeroData.uniqID);
		if (nIndex >= 0)
		{
			Hero.m_MarkMsg.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(467).pString;
			bResult = true;
		}
		else
		{
			Hero.m_MarkMsg.text = string.Empty;
		}
		return bResult;
	}
	
	private void HeroMsgClose()
	{
		m_NowScene = Scene.MAINHERO;
		m_HeroMsgControl.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Detail opened from the message overlay; DetailClose returns focus to that overlay, not to
	/// the grid.
	/// </summary>
	private void DetailOpen(DB_HERO_DATA Hero)
	{
		m_NowScene = Scene.DETAIL;
		GData.m_CameraMain.gameObject.SetActive(false);
		m_HeroDetail.gameObject.SetActive(true);
		m_HeroDetail.m_Close = DetailClose;
		m_HeroDetail.SetData(Hero);
		m_HeroDetail.StartTextRun();
	}
	
	private void DetailClose()
	{
		m_NowScene = Scene.MAINHERO_MSG;
		GData.m_CameraMain.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Restores the long-pressed slot's flags and event box, so it responds to touch again.
	/// </summary>
	private void PressDetailClose()
	{
		m_NowScene = Scene.MAINHERO;
		m_NowHeroDetail.m_IsDetail = false;
		if (m_NowHeroDetail.m_EventBox != null)
			m_NowHeroDetail.m_EventBox.enabled = true;
		GData.m_CameraMain.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// HeroMsgClose must run first: it sets m_NowScene back to MAINHERO, so Leave takes the
	/// slide-out branch instead of the default case.
	/// </summary>
	private void IntoCombine(DB_HERO_DATA Hero)
	{
		m_NowSelectHero = Hero;
		HeroMsgClose();
		Leave("Combine");
	}
	
	/// <summary>
	/// Opens the sort overlay; HeroUpdate rebinds slots after a new order is chosen.
	/// </summary>
	private void OrderOpen()
	{
		m_MainHeroOrder.m_UpdateFunc = HeroUpdate;
		m_MainHeroOrder.m_CloseFunc = OrderClose;
		m_MainHeroOrder.SetButtonSprite();
		m_MainHeroOrder.gameObject.SetActive(true);
		m_NowScene = Scene.MAINHERO_ORDER;
	}
	
	private void OrderClose()
	{
		m_NowScene = Scene.MAINHERO;
	}
	
	/// <summary>
	/// Rebinds slot data in the new order only when the counts still match; otherwise the grid is
	/// left as it is. Visible slots are fully redrawn, hidden ones only receive data.
	/// </summary>
	private void HeroUpdate()
	{
		List<DB_HERO_DATA> Heros = Filter(GData.PlayerParams.GetHeroList());
		
		if (Heros.Count == m_MainHeros.Count)
		{
			for (int i = 0; i < Heros.Count; ++i)
			{
				if (m_MainHeros.Values[i].enabled)
					m_MainHeros.Values[i].SetData(Heros[i]);
				else
					m_MainHeros.Values[i].SetHeroData(Heros[i]);
			}
		}
	}
	
	/// <summary>
	/// Returns the list unchanged; every load and update goes through it.
	/// </summary>
	private List<DB_HERO_DATA> Filter(List<DB_HERO_DATA> Heros)
	{
		return Heros;
	}
	
	/// <summary>
	/// Moves from the offscreen offset to the start position. Example: with m_MoveSpeed 0.1, after
	/// 0.05 s Factor is 0.5 and the title is 375 units left of its start. The final assignment
	/// snaps exactly, since the last frame's Factor is below 1.
	/// </summary>
	private IEnumerator OpenEffect()
	{
		Vector3 TitleMoveDis = new Vector3(-750f, 0f, 0f);
		Vector3 MenuMoveDis = new Vector3(750f, 0f, 0f);
		float StartTime = Time.time;
		while (Time.time - StartTime < m_MoveSpeed)
		{
			float Factor = (Time.time - StartTime) / m_MoveSpeed;
			m_MainHeroTitle.transform.position = m_MainHeroTitleStartPos + TitleMoveDis * (1f - Factor);
			m_MainHeroCommonList.gameObject.transform.position = m_MainHeroMenuStartPos + MenuMoveDis * (1f - Factor);
			yield return new WaitForEndOfFrame();
		}
		
		m_MainHeroTitle.transform.position = m_MainHeroTitleStartPos;
		m_MainHeroCommonList.gameObject.transform.position = m_MainHeroMenuStartPos;
		yield break;
	}
	
	/// <summary>
	/// Mirror of OpenEffect. After the slide, Resume hides the panel and restores its positions.
	/// The lock is released before the next panel opens, so that panel accepts input.
	/// </summary>
	private IEnumerator LeaveEffect(string pNextWnd)
	{
		Vector3 TitleMoveDis = new Vector3(-750f, 0f, 0f);
		Vector3 MenuMoveDis = new Vector3(750f, 0f, 0f);
		float StartTime = Time.time;
		while (Time.time - StartTime < m_MoveSpeed)
		{
			float Factor = (Time.time - StartTime) / m_MoveSpeed;
			m_MainHeroTitle.transform.position = m_MainHeroTitleStartPos + TitleMoveDis * Factor;
			m_MainHeroCommonList.gameObject.transform.position = m_MainHeroMenuStartPos + MenuMoveDis * Factor;
			yield return new WaitForEndOfFrame();
		}
		
		m_MainHeroTitle.transform.position = m_MainHeroTitleStartPos + TitleMoveDis;
		m_MainHeroCommonList.gameObject.transform.position = m_MainHeroMenuStartPos + MenuMoveDis;
		
		Resume();
		
		m_MenuLock = false;
		switch (pNextWnd)
		{
		// Returns to the hero window and removes this controller.
		case "Back":
			m_HeroWndControl.Open();
			Destroy(gameObject);
			break;
		case "Combine":
			m_IsUpdate = false;
			CombineOpen();
			break;
		// Any other tag is handed to the main screen, and the whole hero window is destroyed.
		default:
			m_HeroWndControl.m_MainScreenControll.LoadNextWnd(pNextWnd);
			Destroy(m_HeroWndControl.gameObject);
			break;
		}
		
		yield break;
	}
	
	////////////////////////////////////////////////////////////////////////////////
	////////////////////////////////COMBINE/////////////////////////////////////////
	////////////////////////////////////////////////////////////////////////////////
	
	private void CombineInit()
	{
		// Same capture-then-offset pattern as Init. Every fodder slot is wired to open the food
		// grid on tap and the detail view on a long press.
		m_CombineTitleStartPos = m_CombineTitle.transform.position;
		m_CombineMenuStartPos = m_CombineMenu.transform.position;
		
		m_CombineTitle.transform.position += new Vector3(-750f, 0f, 0f);
		m_CombineMenu.transform.position += new Vector3(750f, 0f, 0f);
		
		m_CombineTitle.SetActive(true);
		m_CombineMenu.SetActive(true);
		foreach(HeroSet pHeroSet in m_CombineHeroSets)
		{
			pHeroSet.m_ClickFunc = CombineHeroClick;
			pHeroSet.m_PressFunc = PressDetail;
			pHeroSet.m_PressWaitTime = m_PressWaitTime;
		}
	}
	
	private void CombineResume()
	{
		m_CombineTitle.transform.position = m_CombineTitleStartPos;
		m_CombineMenu.transform.position = m_CombineMenuStartPos;
		
		m_CombineTitle.SetActive(false);
		m_CombineMenu.SetActive(false);
	}
	
	/// <summary>
	/// Entry from the organize screen. Init then Resume records the main grid's start positions and
	/// leaves it hidden, so only the combine panel slides in.
	/// </summary>
	public void OrganizeOpen(DB_HERO_DATA Hero)
	{
		Init();
		Resume();
		
		m_NowSelectHero = Hero;
		CombineOpen();
	}
	
	public void CombineOpen()
	{
		m_NowScene = Scene.COMBINE;
		CombineInit();
		SetData();
		
		StartCoroutine(CombineOpenEffect());
	}
	
	/// <summary>
	/// When predicted experience reaches the next level, the labels blink between current and
	/// predicted stats. With t = (realtime - m_GlobalTime) % 2, sin(t·π) is positive for t in (0,1)
	/// and negative for (1,2). At t=0.5 they show current stats in white at full alpha; at t=1.5,
	/// predicted stats in green.
	/// </summary>
	private void Update()
	{
		if (m_GetExp > 0 && m_GetExp >= m_NextExp && !m_ExpRunning && m_NextExp > 0)
		{
			if (Mathf.Sin((Time.realtimeSinceStartup - GData.PlayerParams.m_GlobalTime) % 2f / 1f * Mathf.PI) > 0f)
			{
				m_HP.color = new Color(1f, 1f, 1f, Mathf.Abs(Mathf.Sin((Time.realtimeSinceStartup - GData.PlayerParams.m_GlobalTime) % 2f / 1f * Mathf.PI)));
				m_ATK.color = new Color(1f, 1f, 1f, Mathf.Abs(Mathf.Sin((Time.realtimeSinceStartup - GData.PlayerParams.m_GlobalTime) % 2f / 1f * Mathf.PI)));
				m_WIS.color = new Color(1f, 1f, 1f, Mathf.Abs(Mathf.Sin((Time.realtimeSinceStartup - GData.PlayerParams.m_GlobalTime) % 2f / 1f * Mathf.PI)));
				m_LV.color = new Color(1f, 1f, 1f, Mathf.Abs(Mathf.Sin((Time.realtimeSinceStartup - GData.PlayerParams.m_GlobalTime) % 2f / 1f * Mathf.PI)));
				
				m_HP.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(440).pString, m_NowSelectHero.Attr.nMaxHP);
				m_ATK.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(441).pString, m_NowSelectHero.Attr.nATK);
				m_WIS.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(442).pString, m_NowSelectHero.Attr.nResume);
				m_LV.text = "LV." + m_NowSelectHero.level.ToString();
			}
			else
			{
				// Predicted level from the total experience, held at the hero's level limit.
				byte nLevel = _EXPDATA_.g_HeroExp.FindLevel(m_NowSelectHero.exp + m_GetExp);
				if (nLevel >= m_NowSelectHero.GetLevelLimit())
				{
					m_LV.text = "LV MAX";
					nLevel = m_NowSelectHero.GetLevelLimit();
				}
				else
				{
					m_LV.text = "LV." + nLevel.ToString();
				}
				
				//再強化吸收組織所獲得的經驗值的狀態時的文字顏色
				m_HP.color = new Color(0, 1f, 0, Mathf.Abs(Mathf.Sin((Time.realtimeSinceStartup - GData.PlayerParams.m_GlobalTime) % 2f / 1f * Mathf.PI)));
				m_ATK.color = new Color(0, 1f, 0, Mathf.Abs(Mathf.Sin((Time.realtimeSinceStartup - GData.PlayerParams.m_GlobalTime) % 2f / 1f * Mathf.PI)));
				m_WIS.color = new Color(0, 1f, 0, Mathf.Abs(Mathf.Sin((Time.realtimeSinceStartup - GData.PlayerParams.m_GlobalTime) % 2f / 1f * Mathf.PI)));
				m_LV.color = new Color(0, 1f, 0, Mathf.Abs(Mathf.Sin((Time.realtimeSinceStartup - GData.PlayerParams.m_GlobalTime) % 2f / 1f * Mathf.PI)));
				
				//血,攻,靈力的值
				m_HP.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(440).pString, DB_HERO_DATA.GetAttr(m_NowSelectHero.HeroData, nLevel, m_NowSelectHero.rank, m_NowSelectHero.element).nMaxHP);
				m_ATK.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(441).pString, DB_HERO_DATA.GetAttr(m_NowSelectHero.HeroData, nLevel, m_NowSelectHero.rank, m_NowSelectHero.element).nATK);
				m_WIS.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(442).pString, DB_HERO_DATA.GetAttr(m_NowSelectHero.HeroData, nLevel, m_NowSelectHero.rank, m_NowSelectHero.element).nResume);
			}
		}
	}
	
	/// <summary>
	/// Redraws the combine panel from m_NowSelectHero and m_CombineHeros, and recomputes m_NextExp,
	/// m_NeedMoney, m_GetExp and the enter button's state. Without a target, only the fodder part
	/// runs.
	/// </summary>
	private void SetData()
	{
		if(m_NowSelectHero != null && m_NowSelectHero.HeroData != null)
		{
			// Resets the colours the blink in Update may have left partly transparent or green.
			m_HP.color = new Color(1f, 1f, 1f, 1f);
			m_ATK.color = new Color(1f, 1f, 1f, 1f);
			m_WIS.color = new Color(1f, 1f, 1f, 1f);
			m_LV.color = new Color(1f, 1f, 1f, 1f);
		
			//英雄觀賞介面文字
			m_HP.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(440).pString, m_NowSelectHero.Attr.nMaxHP);
			m_ATK.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(441).pString, m_NowSelectHero.Attr.nATK);
			m_WIS.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(442).pString, m_NowSelectHero.Attr.nResume);
			m_SkillLV.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(487).pString + "LV." + m_NowSelectHero.MagicData.cLevel.ToString();
			m_Rank.text = m_NowSelectHero.rank.ToString();
		
			m_Type.atlas = GData.dataLoadManager.LoadObject("Atlas/atlas2").GetComponent<UIAtlas>();
			m_Type.spriteName = _HERODATA_.GetHeroType(m_NowSelectHero.type);
			m_Type.MakePixelPerfect();
		
			m_Element.atlas = GData.dataLoadManager.LoadObject("Atlas/atlas2").GetComponent<UIAtlas>();
			m_Element.spriteName = _HERODATA_.GetHeroElement(m_NowSelectHero.element);
			m_Element.MakePixelPerfect();
		
			string pAtlas = m_NowSelectHero.HeroData.pAtlas;
			string pSprite = m_NowSelectHero.HeroData.pSprite;
			// A non-null skin record replaces the hero's default atlas and sprite.
			_COLORDATA_ pSkinData = _COLORDATA_.Range(m_NowSelectHero.heroID, m_NowSelectHero.element, m_NowSelectHero.rank);
			if (pSkinData != null)
			{
				pAtlas = pSkinData.pAtlas;
				pSprite = pSkinData.pSprite;
			}
			m_HeroSD.atlas = GData.dataLoadManager.LoadObject(pAtlas).GetComponent<UIAtlas>();
			m_HeroSDAnime.namePrefix = pSprite + "fight";
		
			// A scale of 0 is treated as unset and leaves the parent's scale as it was.
			if (m_NowSelectHero.HeroData.fScale != 0)
			{	
				m_HeroSD.gameObject.transform.parent.localScale = new Vector3(m_NowSelectHero.HeroData.fScale,m_NowSelectHero.HeroData.fScale,1);
			}
		
			// Any aura from an earlier call is destroyed first, so redraws never stack effects.
			if (m_Par != null)
				Destroy(m_Par);
			int nRank = m_NowSelectHero.rank;
			// Rank 4 and up gets an aura effect, with rank capped at 6. The effect number is 490 +
			// (rank-3) + element*10. Example: rank 5, element 2 gives 512, loaded as par0512.
			if (nRank >= 4)
			{
				if (nRank > 6)
					nRank = 6;
				int nLevel = (nRank - 3); 
				int nMagic = 490 + nLevel + m_NowSelectHero.element * 10;
				m_Par = GData.dataLoadManager.LoadObject("Data/par" + nMagic.ToString("0000") + "/par" + nMagic.ToString("0000"));
				if (m_Par != null)
				{
					m_Par = Instantiate(m_Par) as GameObject;
					m_Par.transform.parent = m_HeroSD.transform.parent;
					NGUITools.SetLayer(m_Par, m_HeroSD.transform.parent.gameObject.layer);
					m_Par.transform.localPosition = Vector3.zero;
					foreach (ParticleSystem OnceMagicParticle in m_Par.GetComponentsInChildren<ParticleSystem>())
					{
						// A ParticleScaler is added to each particle system in the aura.
						OnceMagicParticle.gameObject.AddComponent<ParticleScaler>();		//scale
					}
				}
			}
		
			if (m_NowSelectHero.level < m_NowSelectHero.GetLevelLimit())
			{
				m_LV.text = "LV." + m_NowSelectHero.level.ToString();
				m_NowExpLabel.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(443).pString, m_NowSelectHero.exp);

				// Distance to the next threshold. Example: GetExp(6)=1000 and exp 850 at level 5
				// give 150.
				m_NextExp = _EXPDATA_.g_HeroExp.GetExp((byte)(m_NowSelectHero.level + 1)) - m_NowSelectHero.exp;
			
				//當前根據這個level的EXP，是經過了多少EXP到下一個LevelEXp
				long NowLevelExp = _EXPDATA_.g_HeroExp.GetExp((byte)(m_NowSelectHero.level + 1)) - _EXPDATA_.g_HeroExp.GetExp(m_NowSelectHero.level);
				long NowHeroExp = m_NowSelectHero.exp - _EXPDATA_.g_HeroExp.GetExp(m_NowSelectHero.level);
				//根據這個level的EXP比值吧
				m_ExpBar.fillAmount = NowHeroExp / (float)NowLevelExp;
			}
			else
			{
				// At the cap the label shows the cap's experience. m_NextExp is 0, which turns the
				// blink in Update off.
				m_LV.text = "LV MAX";
				m_NowExpLabel.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(443).pString, _EXPDATA_.g_HeroExp.GetExp(m_NowSelectHero.GetLevelLimit()));
			
				m_NextExp = 0;
				m_ExpBar.fillAmount = 0f;
			}
		
			m_NextExpLabel.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(444).pString, m_NextExp);
		
			// The cost depends on how many fodder heroes are committed.
			m_NeedMoney = m_NowSelectHero.GetNeedMoney(m_CombineHeros.Count);
			m_NeedMoneyLabel.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(448).pString, m_NeedMoney);
		}
		
		// The predicted gain is the sum of each fodder's combine experience against the target's
		// element. Slots past the fodder count are hidden.
		m_GetExp = 0;
		for (int i = 0; i < m_CombineHeroSets.Length; ++i)
		{
			if (i >= m_CombineHeros.Count)
			{
				m_CombineHeroSets[i].gameObject.SetActive(false);
			}
			else
			{
				m_CombineHeroSets[i].gameObject.SetActive(true);
				m_CombineHeroSets[i].SetData(m_CombineHeros[i]);
				
				m_GetExp +=
					m_CombineHeros[i].GetCombineExp(m_NowSelectHero.element);
			}
		}
		m_GetExpLabel.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(445).pString, m_GetExp);
		
		SetEnterSprite();
	}
	
	/// <summary>
	/// Enter is usable only with at least one fodder. Otherwise its collider is off and it is drawn
	/// with a gray shader copy of its current material, built on first need.
	/// </summary>
	private void SetEnterSprite()
	{
		if (m_CombineHeros.Count > 0)
		{
			m_EnterBoxCollider.enabled = true;
			m_EnterSprite.material = m_EnterSprite.atlas.spriteMaterial;
		}
		else
		{
			if(m_GrayMat == null)
			{
				m_GrayMat = new Material(m_EnterSprite.material);
				m_GrayMat.shader = Shader.Find("TELRELIN/GuiGray");				
			}
			
			m_EnterBoxCollider.enabled = false;
			m_EnterSprite.material = m_GrayMat;
		}
	}
	
	/// <summary>
	/// Tapping any fodder slot opens the food grid, whichever slot it is.
	/// </summary>
	private void CombineHeroClick(DB_HERO_DATA Hero, HeroSet NowHero)
	{
		IntoFood();
	}
	
	private void IntoFood()
	{
		Leave("Food");
	}
	
	private void CombineDetailClose()
	{
		m_NowScene = Scene.COMBINE;
		m_NowHeroDetail.m_IsDetail = false;
		if (m_NowHeroDetail.m_EventBox != null)
			m_NowHeroDetail.m_EventBox.enabled = true;
		GData.m_CameraMain.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Handler for both buttons of the money prompt. It releases the lock CombineHero took and
	/// returns focus to the combine panel.
	/// </summary>
	private bool IsCancel()
	{
		m_MenuLock = false;
		m_NowScene = Scene.COMBINE;
		return true;
	}
	
	/// <summary>
	/// Does nothing without fodder. The lock is taken before the money check and held until
	/// ExpRunEffect ends or the prompt is answered.
	/// </summary>
	private void CombineHero()
	{
		if (m_CombineHeros.Count > 0)
		{
			if (m_MenuLock)
				return;
			m_MenuLock = true;

			// The request is sent when money covers the cost or when bit 0 of m_uFlag is clear;
			// otherwise the prompt opens.
			if (GData.PlayerParams.m_lMoney >= m_NeedMoney || (GData.PlayerParams.m_uFlag & 1u) == 0u)
			{
				// Carries the target's uniqID and the fodder uniqIDs in committed order.
				C2M_CombineHero sndCombineHero = new C2M_CombineHero();
				sndCombineHero.Eater = m_NowSelectHero.uniqID;
				sndCombineHero.Foods = new long[m_CombineHeros.Count];
				for (int i = 0; i < m_CombineHeros.Count; i++)
				{
					sndCombineHero.Foods[i] = m_CombineHeros[i].uniqID;
				}
				NetworkTask.PostPacket(sndCombineHero, this);
			}

			else
			{
				m_NowScene = Scene.TIP;
				CommonAskWnd.CreateCommonAskWnd(string.Empty,
					_GAMEDATA_<uint, _STRINGDATA_>.GetData(451).pString,
					IsCancel, IsCancel);
			}
		}
	}
	
	/// <summary>
	/// Server reply with the updated hero. Achievement type 12 is counted on the local record, and
	/// a new record is added to m_AwardRecords.
	/// </summary>
	public void CombineHeroResponse(DB_HERO_DATA Hero)
	{
		// Marks hero data as changed, so leaving to the main grid triggers a full reload.
		m_IsUpdate = true;
		
		//獲得成就
		DB_AWARD_RECORD AWARD_RECORD;
		if (GData.PlayerParams.m_AwardRecords.TryGetValue(12, out AWARD_RECORD))
		{
			AWARD_RECORD.Count += 1;
			AWARD_RECORD.UpdateTime = GData.ServerTime.Ticks;
		}
		else
		{
			AWARD_RECORD = new DB_AWARD_RECORD();
			AWARD_RECORD.AwardType = 12;
			AWARD_RECORD.Count = 1;
			AWARD_RECORD.UpdateTime = GData.ServerTime.Ticks;
			GData.PlayerParams.m_AwardRecords.Add(AWARD_RECORD.AwardType, AWARD_RECORD);
		}
		
		// Refreshes the award icon on whichever host screen exists.
		if (m_HeroWndControl != null)
			m_HeroWndControl.m_MainScreenControll.SetNewAwardIcon();
		if (m_HeroOrganizeControl != null)
			m_HeroOrganizeControl.m_HeroWndControl.m_MainScreenControll.SetNewAwardIcon();
		
		// Labels are reset to the pre-combine values, so the count-up starts from the old stats.
		// m_ExpRunning keeps Update from overwriting them.
		m_ExpRunning = true;
		
		m_HP.color = new Color(1f, 1f, 1f, 1f);
		m_ATK.color = new Color(1f, 1f, 1f, 1f);
		m_WIS.color = new Color(1f, 1f, 1f, 1f);
		m_LV.color = new Color(1f, 1f, 1f, 1f);
		
		m_HP.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(440).pString, m_NowSelectHero.Attr.nMaxHP);
		m_ATK.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(441).pString, m_NowSelectHero.Attr.nATK);
		m_WIS.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(442).pString, m_NowSelectHero.Attr.nResume);
		m_LV.text = "LV." + m_NowSelectHero.level.ToString();
		
		// Actual gain from the server, compared below with the predicted m_GetExp.
		long AddExp = Hero.exp - m_NowSelectHero.exp;
		
		// Starting scale for the tip sprite's tween; ClearPartical later resets the tween to run
		// from 0.1 to 1.
		m_SDScale.gameObject.transform.localScale = new Vector3(0.1f, 0.1f, 1);
		if (Hero.HeroData != null)
		{
			// A hero scale of exactly 1 enlarges the tip sprite's parent to 1.3.
			if (Hero.HeroData.fScale == 1)
			{
				m_SD.gameObject.transform.parent.localScale = new Vector3(1.3f,1.3f,1);
			}
			
			m_SD.atlas = GData.dataLoadManager.LoadObject(Hero.HeroData.pAtlas).GetComponent<UIAtlas>();
			m_SDAnime.namePrefix = Hero.HeroData.pSprite + "fight";
		}
		
		//Partical 強化次數(加強時間出現)
		if (m_Bulin != null)
		{
			// Each effect field holds one instance. A leftover from an earlier combine is
			// destroyed before the new one is made, so repeated combines never stack effects.
			Destroy(m_Bulin.gameObject);
			m_Bulin = null;
		}
		m_Bulin = (Instantiate(GData.dataLoadManager.LoadObject("Data/par0076/par0076")) as GameObject).GetComponent<ParticleEmitter>();
		m_Bulin.gameObject.SetActive(true);
		m_Bulin.gameObject.AddComponent<ParticleScaler>();		//scale
		m_Bulin.transform.parent = m_Text.transform;
		m_Bulin.gameObject.layer = m_Text.layer;
		m_Bulin.transform.localPosition = new Vector3(0f,140f,-20f);
		
		//Partical 技能等級升級
		if (m_SkillUp != null)
		{
			Destroy(m_SkillUp.gameObject);
			m_SkillUp = null;
		}
		// The skill-up effect appears only when the returned skill differs from the old one.
		if (Hero.skill != m_NowSelectHero.skill)
		{
			m_SkillUp = Instantiate(GData.dataLoadManager.LoadObject("Data/par0166/par0166")) as GameObject;
			m_SkillUp.SetActive(true);
			m_SkillUp.transform.parent = m_Text.transform;
			m_SkillUp.layer = m_Text.layer;
			m_SkillUp.transform.localPosition = new Vector3(0f, 0f, -15f);
		}
		
		//Partical 魔法陣
		if (m_MagicCircle != null)
		{
			Destroy(m_MagicCircle);
			m_MagicCircle = null;
		}
		m_MagicCircle = Instantiate(GData.dataLoadManager.LoadObject("Data/par0172/par0172")) as GameObject;
		m_MagicCircle.SetActive(true);
		m_MagicCircle.transform.parent = m_Background.transform;
		m_MagicCircle.gameObject.layer = m_Background.layer;
		// The magic circle sits 200 units below the tip sprite and behind it.
		m_MagicCircle.transform.localPosition = new Vector3(
			m_SDScale.gameObject.transform.localPosition.x,
			m_SDScale.gameObject.transform.localPosition.y - 200f,
			200f);
		
		//Partical 魔法陣內的光柱
		if (m_MagicLight != null)
		{
			Destroy(m_MagicLight.gameObject);
			m_MagicLight = null;
		}
		m_MagicLight = (Instantiate(GData.dataLoadManager.LoadObject("Data/par0173/par0173")) as GameObject).GetComponent<ParticleSystem>();
		m_MagicLight.gameObject.SetActive(true);
		m_MagicLight.transform.parent = m_Background.transform;
		m_MagicLight.gameObject.layer = m_Background.layer;
		m_MagicLight.transform.localPosition = new Vector3(
			m_SDScale.gameObject.transform.localPosition.x,
			m_SDScale.gameObject.transform.localPosition.y + 100f,
			-100f);
		
		// Result tiers from actual versus predicted gain. With a prediction of 1000, a gain of
		// 2000 or more is the top tier with three effects, 1500–1999 the middle tier, and less the
		// base tier. The casts truncate, so a prediction of 1001 sets the middle threshold at
		// 1501.
		if (AddExp >= (long)(m_GetExp *2))//大成功
		{
			//Partical 成功 (在強化次數下方那行字: EX '大成功! ")
			if (m_Success != null)
			{
				Destroy(m_Success);
				m_Success = null;
			}
			m_Success = Instantiate(GData.dataLoadManager.LoadObject("Data/par0169/par0169")) as GameObject;
			m_Success.SetActive(true);
			m_Success.transform.parent = m_Text.transform;
			m_Success.layer = m_Text.layer;
			m_Success.transform.localPosition = new Vector3(0f, 150f, -15f);
			
			//Partical 大成功!
			if (m_SuperSuccess != null)
			{
				Destroy(m_SuperSuccess.gameObject);
				m_SuperSuccess = null;
			}
			m_SuperSuccess = (Instantiate(GData.dataLoadManager.LoadObject("Data/par0170/par0170")) as GameObject).GetComponent<ParticleEmitter>();
			m_SuperSuccess.gameObject.SetActive(true);
			m_SuperSuccess.gameObject.AddComponent<ParticleScaler>();		//scale
			m_SuperSuccess.transform.parent = m_Text.transform;
			m_SuperSuccess.gameObject.layer = m_Text.layer;
			m_SuperSuccess.transform.localPosition = new Vector3(0f, 
				m_SDScale.gameObject.transform.localPosition.y, -80f);
			
			//Partical 爆炸
			if (m_BigSuccess != null)
			{
				Destroy(m_BigSuccess.gameObject);
				m_BigSuccess = null;
			}
			m_BigSuccess = (Instantiate(GData.dataLoadManager.LoadObject("Data/par0171/par0171")) as GameObject).GetComponent<ParticleEmitter>();
			m_BigSuccess.gameObject.SetActive(true);
			m_BigSuccess.gameObject.AddComponent<ParticleScaler>();		//scale
			m_BigSuccess.transform.parent = m_Text.transform;
			m_BigSuccess.gameObject.layer = m_Text.layer;
			m_BigSuccess.transform.localPosition = new Vector3(0f, 
				m_SDScale.gameObject.transform.localPosition.y, -70f);
		}
		else if (AddExp >= (long)(m_GetExp *1.5f))//中成功
		{
			//Partical 成功
			if (m_Success != null)
			{
				Destroy(m_Success);
				m_Success = null;
			}
			m_Success = Instantiate(GData.dataLoadManager.LoadObject("Data/par0168/par0168")) as GameObject;
			m_Success.SetActive(true);
			m_Success.transform.parent = m_Text.transform;
			m_Success.layer = m_Text.layer;
			m_Success.transform.localPosition = new Vector3(20f, 150f, -15f);
			
			//Partical 爆炸
			if (m_BigSuccess != null)
			{
				Destroy(m_BigSuccess.gameObject);
				m_BigSuccess = null;
			}
			m_BigSuccess = (Instantiate(GData.dataLoadManager.LoadObject("Data/par0171/par0171")) as GameObject).GetComponent<ParticleEmitter>();
			m_BigSuccess.gameObject.SetActive(true);
			m_BigSuccess.gameObject.AddComponent<ParticleScaler>();		//scale
			m_BigSuccess.transform.parent = m_Text.transform;
			m_BigSuccess.gameObject.layer = m_Text.layer;
			m_BigSuccess.transform.localPosition = new Vector3(0f, 
				m_SDScale.gameObject.transform.localPosition.y, -70f);
		}
		else//小成功
		{
			//Partical 小成功! (在強化次數下方那行字: EX "主様有努力増強一些呢！加油！")
			if (m_Success != null)
			{
				Destroy(m_Success);
				m_Success = null;
			}
			m_Success = Instantiate(GData.dataLoadManager.LoadObject("Data/par0167/par0167")) as GameObject;
			m_Success.SetActive(true);
			m_Success.transform.parent = m_Text.transform;
			m_Success.layer = m_Text.layer;
			m_Success.transform.localPosition = new Vector3(60f, 150f, -15f);
		}
		
		// From here m_GetExp holds the actual gain, which ExpRunEffect counts up to.
		m_GetExp = AddExp;
		m_GetExpLabel.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(445).pString, m_GetExp);
		StartCoroutine(ExpRunEffect(Hero));
	}
	
	/// <summary>
	/// Hides the tip text and sprite, resets the scale tween for the next run and destroys every
	/// tracked effect instance.
	/// </summary>
	private void ClearPartical()
	{
		//Clear Partical
		m_Text.SetActive(false);
		m_SDScale.enabled = false;
		m_SDScale.from = new Vector3(0.1f, 0.1f, 1f);
		m_SDScale.to = new Vector3(1f, 1f, 1f);
		m_SDScale.gameObject.SetActive(false);
		if (m_Bulin != null)
		{
			Destroy(m_Bulin.gameObject);
			m_Bulin = null;
		}
		if (m_SkillUp != null)
		{
			Destroy(m_SkillUp);
			m_SkillUp = null;
		}
		if (m_Success != null)
		{
			Destroy(m_Success);
			m_Success = null;
		}
		if (m_MagicCircle != null)
		{
			Destroy(m_MagicCircle);
			m_MagicCircle = null;
		}
		if (m_MagicLight != null)
		{
			Destroy(m_MagicLight.gameObject);
			m_MagicLight = null;
		}
		if (m_BigSuccess != null)
		{
			Destroy(m_BigSuccess.gameObject);
			m_BigSuccess = null;
		}
		if (m_SuperSuccess != null)
		{
			Destroy(m_SuperSuccess.gameObject);
			m_SuperSuccess = null;
		}
	}

	/// <summary>
	/// Bound to the skip collider, which is enabled only during the count-up. Setting 2 ends every
	/// remaining wait loop in ExpRunEffect.
	/// </summary>
	private void JumpExpRun()
	{
		m_Step = 2;
	}
	
	private IEnumerator CombineOpenEffect()
	{
		Vector3 TitleMoveDis = new Vector3(-750f, 0f, 0f);
		Vector3 MenuMoveDis = new Vector3(750f, 0f, 0f);
		float StartTime = Time.time;
		while (Time.time - StartTime < m_MoveSpeed)
		{
			float Factor = (Time.time - StartTime) / m_MoveSpeed;
			m_CombineTitle.transform.position = m_CombineTitleStartPos + TitleMoveDis * (1f - Factor);
			m_CombineMenu.transform.position = m_CombineMenuStartPos + MenuMoveDis * (1f - Factor);
			yield return new WaitForEndOfFrame();
		}
		
		m_CombineTitle.transform.position = m_CombineTitleStartPos;
		m_CombineMenu.transform.position = m_CombineMenuStartPos;
		
		yield break;
	}
	
	/// <summary>
	/// Mirror of CombineOpenEffect, followed by routing on the tag.
	/// </summary>
	private IEnumerator CombineLeaveEffect(string pNextWnd)
	{
		Vector3 TitleMoveDis = new Vector3(-750f, 0f, 0f);
		Vector3 MenuMoveDis = new Vector3(750f, 0f, 0f);
		float StartTime = Time.time;
		while (Time.time - StartTime < m_MoveSpeed)
		{
			float fFactor = (Time.time - StartTime) / m_MoveSpeed;
			m_CombineTitle.transform.position = m_CombineTitleStartPos + TitleMoveDis * fFactor;
			m_CombineMenu.transform.position = m_CombineMenuStartPos + MenuMoveDis * fFactor;
			yield return new WaitForEndOfFrame();
		}
		
		m_CombineTitle.transform.position = m_CombineTitleStartPos + TitleMoveDis;
		m_CombineMenu.transform.position = m_CombineMenuStartPos + MenuMoveDis;
		
		CombineResume();
		
		m_MenuLock = false;
		switch (pNextWnd)
		{
		case "Back":
			// Opened from the organize screen with no hero window: the organize screen comes back
			// and this controller is destroyed. Otherwise the main grid reopens, with a full
			// reload only if a combine happened.
			if (m_HeroOrganizeControl != null
				&& m_HeroWndControl == null)
			{
				m_HeroOrganizeControl.gameObject.SetActive(true);
				m_HeroOrganizeControl.Open();
				Destroy(gameObject);
			}				
			else if (m_IsUpdate)
				Open();
			else
				OpenNoLoad();
			break;
		case "Food":
			FoodOpen();
			break;
		// Either host that exists hands off to the main screen and has its hero window destroyed.
		default:
			if(m_HeroWndControl != null)
			{
				m_HeroWndControl.m_MainScreenControll.LoadNextWnd(pNextWnd);
				Destroy(m_HeroWndControl.gameObject);
			}
			if(m_HeroOrganizeControl != null)
			{
				m_HeroOrganizeControl.m_HeroWndControl.m_MainScreenControll.LoadNextWnd(pNextWnd);
				Destroy(m_HeroOrganizeControl.m_HeroWndControl.gameObject);
			}
			break;
		}
		yield break;
	}
	
	/// <summary>
	/// Plays the tip with sounds and effects, then a 2 s wait, a squash-and-stretch on the sprite
	/// and another 2 s wait. It then counts experience up and finally adopts the server's hero.
	/// Each loop also checks m_Step, so a skip jumps straight to adopting the returned hero and
	/// redrawing through SetData.
	/// </summary>
	private IEnumerator ExpRunEffect(DB_HERO_DATA Hero)
	{
		m_Step = 1;
		m_CombineTip.SetActive(true);
		if (m_Step == 1)
		{
			AudioClip clip = GData.dataLoadManager.LoadAsAudioClip("Data/snd927");
			if(clip != null)
				NGUITools.PlaySound(clip);
		}
		float StartTime = Time.time;
		while (Time.time - StartTime < 2f && m_Step == 1)
		{
			yield return null;
		}
		
		if (m_Step == 1)
		{
			//Partical 光芒
			AudioClip clip = GData.dataLoadManager.LoadAsAudioClip("Data/snd004");
			if(clip != null)
				NGUITools.PlaySound(clip);
			
			ParticleEmitter tmpParticle_Up = (Instantiate(GData.dataLoadManager.LoadObject("Data/par0174/par0174")) as GameObject).GetComponent<ParticleEmitter>();
			ParticleAnimator tmpParticleAnime = tmpParticle_Up.gameObject.GetComponent<ParticleAnimator>();
			// Autodestruct lets the light burst remove itself, so no field tracks it.
			tmpParticleAnime.autodestruct = true;
			tmpParticle_Up.gameObject.AddComponent<ParticleScaler>();		//scale
			tmpParticle_Up.transform.parent = m_Background.transform;
			tmpParticle_Up.gameObject.layer = m_Background.layer;
			tmpParticle_Up.transform.localPosition = new Vector3(
				m_SDScale.gameObject.transform.localPosition.x,
				m_SDScale.gameObject.transform.localPosition.y + 20f,
				-90f);
		}
		
		//Action
		m_Text.SetActive(true);
		m_SDScale.gameObject.SetActive(true);
		m_SDScale.enabled = true;
		
		// Six 0.05 s steps between fixed scales; each ends with a snap to its target, so a skipped
		// step still leaves the exact scale.
		float DeltaTime = 0.05f;
		StartTime = Time.time;
		while (Time.time - StartTime < DeltaTime && m_Step == 1)
		{
			m_SDScale.gameObject.transform.localScale = Vector3.Lerp(
				new Vector3(1f, 1f, 1f),
				new Vector3(0.85f, 1.25f, 1f),
				(Time.time - StartTime) / DeltaTime);
			yield return null;
		}
		
		m_SDScale.gameObject.transform.localScale = new Vector3(0.85f, 1.25f, 1f);
		
		StartTime = Time.time;
		while (Time.time - StartTime < DeltaTime && m_Step == 1)
		{
			m_SDScale.gameObject.transform.localScale = Vector3.Lerp(
				new Vector3(0.85f, 1.25f, 1f),
				new Vector3(1.4f, 0.85f, 1f),
				(Time.time - StartTime) / DeltaTime);
			yield return null;
		}
		
		m_SDScale.gameObject.transform.localScale = new Vector3(1.4f, 0.85f, 1f);
		
		StartTime = Time.time;
		while (Time.time - StartTime < DeltaTime && m_Step == 1)
		{
			m_SDScale.gameObject.transform.localScale = Vector3.Lerp(
				new Vector3(1.4f, 0.85f, 1f),
				new Vector3(1f, 1f, 1f),
				(Time.time - StartTime) / DeltaTime);
			yield return null;
		}
		
		m_SDScale.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
		
		StartTime = Time.time;
		while (Time.time - StartTime < DeltaTime && m_Step == 1)
		{
			m_SDScale.gameObject.transform.localScale = Vector3.Lerp(
				new Vector3(1f, 1f, 1f),
				new Vector3(0.95f, 1.15f, 1f),
				(Time.time - StartTime) / DeltaTime);
			yield return null;
		}
		
		m_SDScale.gameObject.transform.localScale = new Vector3(0.95f, 1.15f, 1f);
		
		StartTime = Time.time;
		while (Time.time - StartTime < DeltaTime && m_Step == 1)
		{
			m_SDScale.gameObject.transform.localScale = Vector3.Lerp(
				new Vector3(0.95f, 1.15f, 1f),
				new Vector3(1.15f, 0.95f, 1f),
				(Time.time - StartTime) / DeltaTime);
			yield return null;
		}
		
		m_SDScale.gameObject.transform.localScale = new Vector3(1.15f, 0.95f, 1f);
		
		StartTime = Time.time;
		while (Time.time - StartTime < DeltaTime && m_Step == 1)
		{
			m_SDScale.gameObject.transform.localScale = Vector3.Lerp(
				new Vector3(1.15f, 0.95f, 1f),
				new Vector3(1f, 1f, 1f),
				(Time.time - StartTime) / DeltaTime);
			yield return null;
		}
		m_SDScale.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
		
		if (m_Step == 1)
		{
			AudioClip clip = GData.dataLoadManager.LoadAsAudioClip("Data/snd028");
			if(clip != null)
				NGUITools.PlaySound(clip);
		}
		StartTime = Time.time;
		while (Time.time - StartTime < 2f && m_Step == 1)
		{
			yield return null;
		}
		ClearPartical();
		m_CombineTip.SetActive(false);
		
		long HighExp = 0;
		long LowExp = 0;
		long CheckExp = 0;
		long NowAddExp = 0;
		long StartExp = m_NowSelectHero.exp;
		byte StartLevel = m_NowSelectHero.level;
		_EXPDATA_ HeroExp = _EXPDATA_.g_HeroExp;
		
		// The skip collider is live only while the count-up runs.
		m_JumpExpRun.enabled = true;
		
		// StartTime is set 0.2 s back, so the first frame already passes the 0.1 s gate and plays
		// the tick sound.
		StartTime = Time.time - 0.2f;
		while (NowAddExp < m_GetExp && m_Step == 1)
		{
			AudioClip clip = GData.dataLoadManager.LoadAsAudioClip("THSGUIEx/Sound/NumberJump");
			// The tick sound plays at most once per 0.1 s.
			if(Time.time - StartTime > 0.1f && clip != null)
			{
				NGUITools.PlaySound(clip);
				StartTime = Time.time;
			}
			
			// Adds 20 experience per frame, and the last step lands exactly on m_GetExp. Example:
			// a gain of 50 shows 20, 40, 50 over three frames.
			if (NowAddExp + 20 < m_GetExp)
				NowAddExp += 20;
			else
			{
				m_Step = 1;
				NowAddExp = m_GetExp;
			}
			
			CheckExp = StartExp + NowAddExp;
			
			LowExp = HeroExp.GetExp(StartLevel);
			
			HighExp = HeroExp.GetExp((byte)(StartLevel + 1));
		
			// When the running total passes the next threshold, the level rises by one. The
			// bounds, labels and stats are then recomputed for the new level.
			if (CheckExp >= HighExp)
			{
				StartLevel += 1;
				
				LowExp = HeroExp.GetExp(StartLevel);
				
				HighExp = HeroExp.GetExp((byte)(StartLevel + 1));
				
				m_NowExpLabel.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(443).pString, CheckExp);
				m_NextExpLabel.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(444).pString, HighExp - CheckExp);
				m_GetExpLabel.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(445).pString, m_GetExp - NowAddExp);
				m_ExpBar.fillAmount = (CheckExp - LowExp) / (float)(HighExp - LowExp);
				
				_ATTRIBDATA_ attr = DB_HERO_DATA.GetAttr(m_NowSelectHero.HeroData, StartLevel, m_NowSelectHero.rank, m_NowSelectHero.element);
				
				if(StartLevel >= m_NowSelectHero.GetLevelLimit())
				{
					m_LV.text = "LV MAX";
				}
				else
				{
					m_LV.text = "LV." + StartLevel.ToString();
				}
				
				m_HP.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(440).pString, attr.nMaxHP);
				m_ATK.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(441).pString, attr.nATK);
				m_WIS.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(442).pString, attr.nResume);
			}
			else
			{
				m_NowExpLabel.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(443).pString, CheckExp);
				m_NextExpLabel.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(444).pString, HighExp - CheckExp);
				m_GetExpLabel.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(445).pString, m_GetExp - NowAddExp);
				m_ExpBar.fillAmount = (CheckExp - LowExp) / (float)(HighExp - LowExp);
			}
			yield return new WaitForEndOfFrame();
		}
		m_JumpExpRun.enabled = false;
		
		// The count-up is done: fodder is cleared and the returned hero becomes the target.
		// SetData then redraws with no fodder, which sets m_GetExp to 0 and grays the enter
		// button.
		m_CombineHeros.Clear();
		m_NowSelectHero = Hero;
		if(m_NowHeroSet != null)
		{
			m_NowHeroSet.SetData(Hero);
		}
		
		SetData();
		
		if(m_HeroWndControl != null)
		{
			m_HeroWndControl.m_MainScreenControll.UpdatePlayer();
		}
		if(m_HeroOrganizeControl != null)
		{
			m_HeroOrganizeControl.m_HeroWndControl.m_MainScreenControll.UpdatePlayer();
		}
		
		// Releases the lock CombineHero took.
		m_ExpRunning = false;
		m_MenuLock = false;
		yield break;
	}

	////////////////////////////////////////////////////////////////////////////////
	////////////////////////////////FOODHERO////////////////////////////////////////
	////////////////////////////////////////////////////////////////////////////////	
	
	private void FoodInit()
	{
		// Same capture-then-offset pattern as Init, for the food grid.
		m_FoodHeroTitleStartPos = m_FoodHeroTitle.transform.position;
		m_FoodHeroMenuStartPos = m_FoodHeroCommonList.gameObject.transform.position;
		
		m_FoodHeroTitle.transform.position += new Vector3(-750f, 0f, 0f);
		m_FoodHeroCommonList.gameObject.transform.position += new Vector3(750f, 0f, 0f);
		
		m_FoodHeroTitle.SetActive(true);
		m_FoodHeroCommonList.gameObject.SetActive(true);
		m_FoodHeroMsg.SetActive(true);
	}
	
	private void FoodResume()
	{
		m_FoodHeroTitle.transform.position = m_FoodHeroTitleStartPos;
		m_FoodHeroCommonList.gameObject.transform.position = m_FoodHeroMenuStartPos;
		
		m_FoodHeroTitle.SetActive(false);
		m_FoodHeroCommonList.gameObject.SetActive(false);
		m_FoodHeroMsg.SetActive(false);
	}
	
	/// <summary>
	/// CalData runs after FoodLoad because it reads m_SelectFoodHeros, which FoodLoad rebuilds.
	/// </summary>
	public void FoodOpen()
	{
		m_NowScene = Scene.FOODHERO;
		FoodInit();
		FoodLoad();
		
		//回到一開始的設定值
		m_FoodHeroCommonList.DragPanelRecordPos = m_FoodHeroCommonList.PanelStartPosition;
		m_FoodHeroCommonList.checkPageBtn();
		
		CalData();
		
		StartCoroutine(FoodOpenEffect());	
	}
	
	/// <summary>
	/// Lists heroes that cannot be fodder first: organized, exploring, locked, or the target
	/// itself. Usable heroes follow, each group keeping its own order. The pending selection is
	/// rebuilt from the committed fodder.
	/// </summary>
	public void FoodLoad()
	{
		m_FoodHeros.Clear();
		m_SelectFoodHeros.Clear();
		List<DB_HERO_DATA> Heros = new List<DB_HERO_DATA>();
		List<DB_HERO_DATA> AllHeros = Filter(GData.PlayerParams.GetHeroList());
		List<DB_HERO_DATA> CanUseHeros = new List<DB_HERO_DATA>();
		foreach (DB_HERO_DATA Hero in AllHeros)
		{
			if (Hero.IsOrganize() || Hero.IsExplore() || Hero.uniqID == m_NowSelectHero.uniqID || Hero.IsLock())
				Heros.Add(Hero);
			else
				CanUseHeros.Add(Hero);
		}
		Heros.AddRange(CanUseHeros);
		
		// Same page rounding as Load: capacity is the larger of count and limit, in pages of 20.
		int nHeroLimit = 0;
		if (Heros.Count > GData.PlayerParams.m_nHeroLimit)
			nHeroLimit = Heros.Count;
		else
			nHeroLimit = GData.PlayerParams.m_nHeroLimit;

		if (nHeroLimit % 20 != 0 || nHeroLimit == 0)
			nHeroLimit = nHeroLimit / 20 + 1;
		else
			nHeroLimit = nHeroLimit / 20;
		
		m_FoodHeroCommonList.LoadData(nHeroLimit);
		
		Object pHero = Resources.Load("THSGUIEx/HeroWnd/Hero");
		Object pNullHero = Resources.Load("THSGUIEx/HeroWnd/NullHero");
		Object pNotExpand = Resources.Load("THSGUIEx/HeroWnd/NotExpand");
		SortedList<int, DB_HERO_DATA> NowSelectHeros = new SortedList<int, DB_HERO_DATA>();
		for (int i = 0; i < 24; ++i)
		{
			HeroSet pHeroSet = null;
			HeroSet pNullHeroSet = null;
			HeroSet pNotExpandHeroSet = null;
			for (int j = 0;; j++)
			{
				// Same index mapping as in Load: global column c = j*6 + i%6, index = (c/5)*20 +
				// (i/6)*5 + c%5.
				int nHeroCount = ((j * 6 + i % 6) / 5) * 20
					+ (i / 6) * 5 + ((j * 6 + i % 6) % 5);
				if (nHeroCount >= nHeroLimit * 20)
					break;
				Vector3 stHeroPosition = new Vector3(j * 840f + (i % 6) * 140f
					, (i / 6) * -137f, 0f);
				if (nHeroCount < Heros.Count)
				{
					if (pHeroSet == null)
					{
						pHeroSet = (Instantiate(pHero) as GameObject).GetComponent<HeroSet>();
						pHeroSet.transform.parent = m_FoodHeroCommonList.m_Grid;
						pHeroSet.transform.localPosition = stHeroPosition;
						pHeroSet.m_FilterFunc = FoodHeroSetFilter;
						pHeroSet.SetData(Heros[nHeroCount]);
					}
					else
					{
						pHeroSet = pHeroSet.Clone();
						pHeroSet.m_FilterFunc = FoodHeroSetFilter;
						pHeroSet.SetHeroData(Heros[nHeroCount]);
					}
					pHeroSet.Center = stHeroPosition;
					pHeroSet.m_ClickFunc = FoodHeroClick;
					pHeroSet.m_PressFunc = PressDetail;
					pHeroSet.m_DragFunc = m_FoodHeroCommonList.Drag;
					pHeroSet.m_ReleaseFunc = m_FoodHeroCommonList.Release;
					pHeroSet.m_PressWaitTime = m_PressWaitTime;
					// A committed fodder slot is numbered by its 1-based committed position and
					// collected by that position, so the pending list keeps the committed order.
					int nIndex = m_CombineHeros.FindIndex(x => x.uniqID == Heros[nHeroCount].uniqID);
					if (nIndex >= 0)
					{
						pHeroSet.SetSelect(true, nIndex + 1);
						NowSelectHeros.Add(nIndex, Heros[nHeroCount]);
					}
					// When the committed list is already full, each slot is marked against the
					// cap.
					if (m_CombineHeros.Count >= MAX_FOOD_LIMIT)
					{
						pHeroSet.SetMark(m_CombineHeros.Count, MAX_FOOD_LIMIT);
					}
					m_FoodHeros.Add(nHeroCount, pHeroSet);
				}
				else if (nHeroCount < GData.PlayerParams.m_nHeroLimit)
				{
					if (pNullHeroSet == null)
					{
						pNullHeroSet = (Instantiate(pNullHero) as GameObject).GetComponent<HeroSet>();
						pNullHeroSet.transform.parent = m_FoodHeroCommonList.m_Grid;
						pNullHeroSet.transform.localPosition = stHeroPosition;
					}
					else
					{
						pNullHeroSet = pNullHeroSet.Clone();
					}
					pNullHeroSet.Center = stHeroPosition;
					pNullHeroSet.m_DragFunc = m_FoodHeroCommonList.Drag;
					pNullHeroSet.m_ReleaseFunc = m_FoodHeroCommonList.Release;
				}
				else
				{
					if (pNotExpandHeroSet == null)
					{
						pNotExpandHeroSet = (Instantiate(pNotExpand) as GameObject).GetComponent<HeroSet>();
						pNotExpandHeroSet.transform.parent = m_FoodHeroCommonList.m_Grid;
						pNotExpandHeroSet.transform.localPosition = stHeroPosition;
					}
					else
					{
						pNotExpandHeroSet = pNotExpandHeroSet.Clone();
					}
					pNotExpandHeroSet.Center = stHeroPosition;
					pNotExpandHeroSet.m_DragFunc = m_FoodHeroCommonList.Drag;
					pNotExpandHeroSet.m_ReleaseFunc = m_FoodHeroCommonList.Release;
				}
			}
		}
		
		foreach (UIButtonOffset pUIButtonOffset in m_FoodHeroCommonList.m_Grid.GetComponentsInChildren<UIButtonOffset>(true))
		{
			Destroy(pUIButtonOffset);
		}
		
		// SortedList values come out in ascending committed index, which rebuilds
		// m_SelectFoodHeros in order.
		foreach(DB_HERO_DATA Hero in NowSelectHeros.Values)
		{
			m_SelectFoodHeros.Add(Hero);
		}
		
		DragFoodHero();
	}
	
	/// <summary>
	/// Returns true to block a slot. Checks run in this order: organized, locked, exploring, then
	/// the target itself, each with its own marker text. A selected slot is never blocked, and its
	/// marker is left as is. Any other slot is blocked only once the selection is full.
	/// </summary>
	private bool FoodHeroSetFilter(DB_HERO_DATA HeroData, HeroSet Hero)
	{
		if (HeroData.IsOrganize())
		{
			Hero.m_MarkMsg.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(498).pString;
			return true;
		}

		if (HeroData.IsLock())
		{
			Hero.m_MarkMsg.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(449).pString;
			return true;
		}

		if (HeroData.IsExplore())
		{
			Hero.m_MarkMsg.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(479).pString;
			return true;
		}

		if (HeroData.uniqID == m_NowSelectHero.uniqID)
		{
			Hero.m_MarkMsg.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(467).pString;
			return true;
		}

		if (Hero.m_SelectNumber > 0)
		{
			return false;
		}

		Hero.m_MarkMsg.text = string.Empty;
		return (m_SelectFoodHeros.Count >= MAX_FOOD_LIMIT);
	}
	
	/// <summary>
	/// Deselecting removes the hero at its number and shifts every higher number down one, so
	/// numbers stay 1..Count. Example: selected 1, 2, 3 with 2 removed turns 3 into 2. A new
	/// selection appends, and taps are ignored once the cap is reached.
	/// </summary>
	private void FoodHeroClick(DB_HERO_DATA Hero, HeroSet NowHero)
	{
		if (NowHero.m_SelectNumber > 0)
		{
			int nSelectNum = NowHero.m_SelectNumber;
			m_SelectFoodHeros.RemoveAt(NowHero.m_SelectNumber - 1);
			NowHero.SetSelect(false, 0);
			foreach (HeroSet pHeroSet in m_FoodHeros.Values)
			{
				if (pHeroSet.m_SelectNumber > nSelectNum)
				{
					pHeroSet.SetSelect(true, pHeroSet.m_SelectNumber - 1);
				}
			}
		}
		else
		{
			if (m_SelectFoodHeros.Count < MAX_FOOD_LIMIT)
			{
				int nSelectNum = m_SelectFoodHeros.Count + 1;
				m_SelectFoodHeros.Add(Hero);
				NowHero.SetSelect(true, nSelectNum);
			}
		}
		// Every slot's mark is refreshed, since the selection count changed.
		foreach (HeroSet pHeroSet in m_FoodHeros.Values)
		{
			pHeroSet.SetMark(m_SelectFoodHeros.Count, MAX_FOOD_LIMIT);
		}
		CalData();
	}
	
	/// <summary>
	/// Shows owned heroes against the limit, plus the cost and experience preview for the pending
	/// selection, not the committed one.
	/// </summary>
	private void CalData()
	{
		m_TotalHeroNumbers.text = string.Format(
			_GAMEDATA_<uint, _STRINGDATA_>.GetData(437).pString,
			string.Format("{0}/{1}",
						  GData.PlayerParams.m_Heros.Count,
						  GData.PlayerParams.m_nHeroLimit));
		long lneedmoney = m_NowSelectHero.GetNeedMoney(m_SelectFoodHeros.Count);
		long lgetexp = 0;
		foreach (DB_HERO_DATA Hero in m_SelectFoodHeros)
		{
			lgetexp += Hero.GetCombineExp(m_NowSelectHero.element);
		}
		m_FoodNeedMoney.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(435).pString, lneedmoney);
		m_FoodGetExp.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(436).pString, lgetexp);
	}
	
	/// <summary>
	/// Commits a copy of the pending selection, then returns to the combine panel, where SetData
	/// shows it.
	/// </summary>
	private void FoodEnter()
	{
		m_CombineHeros.Clear();
		foreach (DB_HERO_DATA Hero in m_SelectFoodHeros)
		{
			m_CombineHeros.Add(Hero);
		}
		Leave("Combine");
	}
	
	/// <summary>
	/// Drops the pending selection, resets every slot's number and mark, and recalculates the
	/// preview.
	/// </summary>
	private void Clear()
	{
		m_SelectFoodHeros.Clear();
		foreach (HeroSet pHeroSet in m_FoodHeros.Values)
		{
			pHeroSet.SetSelect(false, 0);
			pHeroSet.SetMark(m_SelectFoodHeros.Count, MAX_FOOD_LIMIT);
		}
		CalData();
	}
	
	/// <summary>
	/// Opens the sort overlay for the food grid; FoodHeroUpdate rebinds the slots afterwards.
	/// </summary>
	private void FoodOrderOpen()
	{
		m_FoodHeroOrder.m_UpdateFunc = FoodHeroUpdate;
		m_FoodHeroOrder.m_CloseFunc = FoodOrderClose;
		m_FoodHeroOrder.SetButtonSprite();
		m_FoodHeroOrder.gameObject.SetActive(true);
		m_NowScene = Scene.FOODHERO_ORDER;
	}
	
	private void FoodOrderClose()
	{
		m_NowScene = Scene.FOODHERO;
	}

	/// <summary>
	/// Rebuilds the same two-group order as FoodLoad. When the counts match, it rebinds each slot
	/// and restores its number from the pending selection.
	/// </summary>
	private void FoodHeroUpdate()
	{
		List<DB_HERO_DATA> Heros = new List<DB_HERO_DATA>();
		List<DB_HERO_DATA> AllHeros = Filter(GData.PlayerParams.GetHeroList());
		List<DB_HERO_DATA> CanUseHeros = new List<DB_HERO_DATA>();
		foreach (DB_HERO_DATA Hero in AllHeros)
		{
			if (Hero.IsOrganize() || Hero.IsExplore() || Hero.uniqID == m_NowSelectHero.uniqID || Hero.IsLock())
				Heros.Add(Hero);
			else
				CanUseHeros.Add(Hero);
		}
		Heros.AddRange(CanUseHeros);
		
		if (Heros.Count == m_FoodHeros.Count)
		{
			for (int i = 0; i < Heros.Count; ++i)
			{
				if (m_FoodHeros.Values[i].enabled)
					m_FoodHeros.Values[i].SetData(Heros[i]);
				else
					m_FoodHeros.Values[i].SetHeroData(Heros[i]);
					
				int index = m_SelectFoodHeros.FindIndex(x => x.uniqID == Heros[i].uniqID);
				if (index >= 0)
				{
					m_FoodHeros[i].SetSelect(true, index + 1);
					m_FoodHeros[i].SetMark(m_SelectFoodHeros.Count, MAX_FOOD_LIMIT);
				}
				else
				{
					m_FoodHeros[i].SetSelect(false, 0);
					m_FoodHeros[i].SetMark(m_SelectFoodHeros.Count, MAX_FOOD_LIMIT);
				}
			}
		}
	}
	
	/// <summary>
	/// Returns every hero except the target.
	/// </summary>
	private List<DB_HERO_DATA> FoodFilter(List<DB_HERO_DATA> Heros)
	{
		List<DB_HERO_DATA> RetHeros = new List<DB_HERO_DATA>();
		foreach (DB_HERO_DATA Hero in Heros)
		{
			if (Hero.uniqID != m_NowSelectHero.uniqID)
				RetHeros.Add(Hero);
		}
		return RetHeros;
	}
	
	/// <summary>
	/// Restores the long-pressed food slot and returns focus to the food grid.
	/// </summary>
	private void FoodDetailClose()
	{
		m_NowScene = Scene.FOODHERO;
		m_NowHeroDetail.m_IsDetail = false;
		if (m_NowHeroDetail.m_EventBox != null)
			m_NowHeroDetail.m_EventBox.enabled = true;
		GData.m_CameraMain.gameObject.SetActive(true);
	}

	private IEnumerator FoodOpenEffect()
	{
		Vector3 TitleMoveDis = new Vector3(-750f, 0f, 0f);
		Vector3 MenuMoveDis = new Vector3(750f, 0f, 0f);
		float StartTime = Time.time;
		while (Time.time - StartTime < m_MoveSpeed)
		{
			float Factor = (Time.time - StartTime) / m_MoveSpeed;
			m_FoodHeroTitle.transform.position = m_FoodHeroTitleStartPos + TitleMoveDis * (1f - Factor);
			m_FoodHeroCommonList.gameObject.transform.position = m_FoodHeroMenuStartPos + MenuMoveDis * (1f - Factor);
			yield return new WaitForEndOfFrame();
		}
		
		m_FoodHeroTitle.transform.position = m_FoodHeroTitleStartPos;
		m_FoodHeroCommonList.gameObject.transform.position = m_FoodHeroMenuStartPos;
		yield break;
	}
	
	/// <summary>
	/// Both Back and Combine reopen the combine panel, but only FoodEnter commits a selection.
	/// Leaving with Back keeps the old fodder, and the next FoodLoad rebuilds the pending list from
	/// it.
	/// </summary>
	private IEnumerator FoodLeaveEffect(string pNextWnd)
	{
		Vector3 TitleMoveDis = new Vector3(-750f, 0f, 0f);
		Vector3 MenuMoveDis = new Vector3(750f, 0f, 0f);
		float StartTime = Time.time;
		while (Time.time - StartTime < m_MoveSpeed)
		{
			float Factor = (Time.time - StartTime) / m_MoveSpeed;
			m_FoodHeroTitle.transform.position = m_FoodHeroTitleStartPos + TitleMoveDis * Factor;
			m_FoodHeroCommonList.gameObject.transform.position = m_FoodHeroMenuStartPos + MenuMoveDis * Factor;
			yield return new WaitForEndOfFrame();
		}
		
		m_FoodHeroTitle.transform.position = m_FoodHeroTitleStartPos + TitleMoveDis;
		m_FoodHeroCommonList.gameObject.transform.position = m_FoodHeroMenuStartPos + MenuMoveDis;
		
		FoodResume();
		
		m_MenuLock = false;
		
		switch (pNextWnd)
		{
		case "Back":
			CombineOpen();
			break;
		case "Combine":
			CombineOpen();
			break;
		default:
			if (m_HeroWndControl != null)
			{
				m_HeroWndControl.m_MainScreenControll.LoadNextWnd(pNextWnd);
				Destroy(m_HeroWndControl.gameObject);
			}
			if(m_HeroOrganizeControl != null)
			{
				m_HeroOrganizeControl.m_HeroWndControl.m_MainScreenControll.LoadNextWnd(pNextWnd);
				Destroy(m_HeroOrganizeControl.m_HeroWndControl.gameObject);
			}
			break;
		}
		yield break;
	}
}
