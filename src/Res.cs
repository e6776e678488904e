/*
 * Loads Unity resources through Resources.Load and reference-counts them, so repeated loads of the
 * same path share one object. A resource in use sits in the pending dictionary, keyed by its path.
 * When Dump drops its count to zero, it moves to a bounded CacheQueue, and a later Load pulls it
 * back out of that queue instead of loading it again. Load and Dump must be paired per path: each
 * tracked Load adds one reference and each Dump removes one. The Prefabs enum and prefabsMap let
 * callers use symbolic names instead of paths.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Res
{
	/// <summary>
	/// Queue of released ResCache entries, with a DeQueue overload that finds an entry by its
	/// resource path rather than taking the head.
	/// </summary>
	public class CacheQueue :  CircularQueue<ResCache>
	{
		public CacheQueue(int capacity) : base(capacity) {}
		/// <summary>
		/// 根据预制名出队
		/// </summary>
		/// <param name='prefab'>
		/// 预制名 
		/// </param>
		public ResCache DeQueue(string prefab)
		{
			if (string.IsNullOrEmpty(prefab)) return null;
			
			// Scans in enumeration order and picks the first entry whose name matches. It returns
			// null when the name is empty or not found.
			IEnumerator<ResCache> itor = this.GetEnumerator();
			int seq = 0;
			while (itor.MoveNext())
			{
				// seq is incremented before the null check, so it counts every slot visited, null
				// ones included. The first entry is seq 1, so a match in the third slot passes 3
				// to DeQueueAtSeq.
				++seq;
				ResCache rc = itor.Current;
				if (rc == null) continue;
				if (prefab.Equals(rc.name))
				{
					Log.Error("ResCache Name:" + rc.name + ", index:" + seq);
					return DeQueueAtSeq(seq);
				}
			}
			
			return null;
		}
	}
	
	/// <summary>
	/// Symbolic names for loadable assets. Every value except PREFABS_NONE has a path in
	/// prefabsMap, so looking up PREFABS_NONE there throws KeyNotFoundException.
	/// </summary>
	public enum Prefabs
	{
		LOGIN_FOR_ALPHA_TEST,
		PREFABS_NONE,
		//通用
		PROGRESS_WHIRLY,
		PREGRESS_HORIZONTAL,
		PROGRESS_TIPS,
		TOAST,
		PromptDialogBox,
		//设置面板
		SETTING_PANEL,
		//比赛信息面板
		MATCH_INFO_PANEL,
		MATCH_NOTICE_ITEM,
		MATCH_RANK_ITEM,
		//商店
		STORE_PANEL,
		GOODS_ITEM,
		VIP_GOODS_ITEM,
		VIP_PANEL,
		//任务
		TASK_PANEL,
		TASK_ITEM,
		//UserInfo
		USER_INFO_PANEL,
		ENEMY_INFO_PANEL,
		ROULETTE_PANEL,
		SLOTS_PANEL,
		//礼包
		GIFT_PANEL,
		FRIENDS_PANEL,
		HELP_PANEL,
		//评星
		RATE_PANEL,
		MAIL_ITEM,
		FRIEND_ITEM,
		FRIEND_SEATCH_ITEM,
		RANKING_FRAME,
		RANKING_ITEM,
		GAME_UPDATOR,
		CHANGE_NAME_ERROR,
		TRADITIONA_ROOM,
		CHAT_MSG_ITEM,
		MOVING_RAY,
		ATL_EXPRESSION,
		ATL_EMOJI_ANIM,
		ATL_EXPRESSION_ANIM,
		COMPETIONE_FRAM,
		COMPETION_ITEM,
		JACKPOT_FRAM,
	}
	
	public struct scenes
	{
		public const string LOGIN_SCENE = "LoginScene";
		public const string HALL_SCENE = "HallScene";
		public const string GAME_SCENE = "GameScene";
		public const string LOADING_SCENE = "LoadingScene";
	}
	
	
	/// <summary>
	/// Capacity of the queue that holds released resources with no remaining references.
	/// </summary>
	private const int _maxCaching= 20;
	/// <summary>
	/// Paths are relative to a Resources folder and have no extension, as Resources.Load expects.
	/// The entries include atlases as well as prefabs.
	/// </summary>
	private static Dictionary<Prefabs, string> prefabsMap = new Dictionary<Prefabs, string>(){ 
		{ Prefabs.LOGIN_FOR_ALPHA_TEST,"Prefabs/Login/Login4Test"},
		//通用
		{ Prefabs.PROGRESS_WHIRLY, "Prefabs/ProgressWhirly" },
		{ Prefabs.PREGRESS_HORIZONTAL, "Prefabs/ProgressHorizontal" },
		{ Prefabs.PROGRESS_TIPS, "Prefabs/TipsLoading" },
		{ Prefabs.TOAST, "Prefabs/Toast" },
		//设置面板
		{ Prefabs.SETTING_PANEL, "Prefabs/Settings/SettingsPanel" },
		//比赛信息面板
		{ Prefabs.MATCH_INFO_PANEL, "Prefabs/Panels/MatchPanel" }, 
		{ Prefabs.MATCH_NOTICE_ITEM, "Prefabs/Panels/MatchNoticeItem" }, 
		{ Prefabs.MATCH_RANK_ITEM, "Prefabs/Panels/MatchRankItem" }, 
		//商店
		{ Prefabs.STORE_PANEL, "Prefabs/Store/StorePanel" },
		{ Prefabs.GOODS_ITEM, "Prefabs/Store/GoodsItem" }, 
		{ Prefabs.VIP_GOODS_ITEM, "Prefabs/Store/VIPCardItem"},
		{ Prefabs.VIP_PANEL, "Prefabs/VIP/VIPPanel" }, 
		{ Prefabs.TASK_PANEL, "Prefabs/Task/TaskPanel" }, 
		{ Prefabs.TASK_ITEM, "Prefabs/Task/TaskItem" },
		//user info
		{ Prefabs.USER_INFO_PANEL, "Prefabs/UserInfo/UserInfoPanel" },
		{ Prefabs.ENEMY_INFO_PANEL, "Prefabs/UserInfo/EnemyInfoPanel" },
		{ Prefabs.ROULETTE_PANEL, "Prefabs/Roulette" }, 
		{ Prefabs.SLOTS_PANEL, "Prefabs/SlotsPanel" },
		//礼包
		{ Prefabs.GIFT_PANEL, "Prefabs/GiftPackPanel" },
		{ Prefabs.FRIENDS_PANEL, "Prefabs/Panels/Friend/FriendPanel" },

		{ Prefabs.HELP_PANEL, "Prefabs/Panels/HelpPanel" }, 
		{ Prefabs.RATE_PANEL, "Prefabs/Panels/RatePanel"}, 
		{ Prefabs.MAIL_ITEM,  "Prefabs/Panels/Email/MailItem"}, 
		{ Prefabs.FRIEND_ITEM, "Prefabs/Panels/Friend/FriendItem"}, 
		{ Prefabs.FRIEND_SEATCH_ITEM, "Prefabs/Panels/Friend/FriendSearchItem"}, 
		{ Prefabs.RANKING_FRAME, "Prefabs/Panels/Ranking/RankingPanel"}, 
		{ Prefabs.RANKING_ITEM, "Prefabs/Panels/Ranking/RankingItem"}, 
		{ Prefabs.GAME_UPDATOR, "Prefabs/Panels/CheckVerPanel"},  
		
		{ Prefabs.CHANGE_NAME_ERROR, "Prefabs/ChangeNameError"},  
		
		{ Prefabs.TRADITIONA_ROOM, "Prefabs/TradRoom" }, 
		
		{ Prefabs.CHAT_MSG_ITEM, "Prefabs/InGame/ChatMsgItem" }, 
		
		{ Prefabs.MOVING_RAY, "Prefabs/InGame/MovingRay"}, 
		{ Prefabs.ATL_EXPRESSION, "Atlas/Atl_Expressions"}, 
		{ Prefabs.ATL_EMOJI_ANIM, "Atlas/Atl_Emoji_Anim_2"}, 
		{ Prefabs.PromptDialogBox,"Prefabs/PromptDialogBox"},
		{ Prefabs.ATL_EXPRESSION_ANIM, "Atlas/Atl_Expression_Anim"}, 
		
		{ Prefabs.COMPETIONE_FRAM, "Prefabs/Panels/CompetionRankPanel"}, 
		{ Prefabs.COMPETION_ITEM, "Prefabs/Panels/CompetionRankingItem"}, 
		{ Prefabs.JACKPOT_FRAM, "Prefabs/Jackpot_Intro"}, 
	};

	
	/// <summary>
	/// reference counts Loads not yet matched by a Dump. name is the path used as the key in both
	/// stores.
	/// </summary>
	public class ResCache
	{
		public UnityEngine.Object resource;
		public string name;
		public int reference = 0;
		public ResCache()
		{}
	}
	
	/// <summary>
	/// An entry lives in _pendingResources while it is referenced and in _cachedResources after its
	/// last Dump, moving between them on Load and Dump.
	/// </summary>
	private static CacheQueue _cachedResources = new CacheQueue(_maxCaching);
	private static Dictionary<string, ResCache> _pendingResources = new Dictionary<string, ResCache>();

	public static CacheQueue CachedResource{ get{ return _cachedResources; } }

	public static Dictionary<string, ResCache> PendingResources{ get{ return _pendingResources; } }
	
	/// <summary>
	/// Checks pending first (shared, count plus one), then revives the entry from the idle queue,
	/// and only then calls Resources.Load. It returns null for an empty path or a missing asset.
	/// </summary>
	public static UnityEngine.Object Load(string prefab, bool cached = true)
	{
		if (string.IsNullOrEmpty(prefab)) 
		{ return null; }
		
		ResCache cache = null;
		if (_pendingResources.ContainsKey(prefab))
		{
			cache = _pendingResources[prefab];
			cache.reference ++;
			return cache.resource;
		}
		
		cache = _cachedResources.DeQueue(prefab);
		if (cache != null ) 
		{ 
			cache.reference ++; 
			_pendingResources.Add(cache.name, cache);
			return cache.resource; 
		} 
		
		UnityEngine.Object obj = Resources.Load(prefab);
		// With cached false, the object is returned untracked, so a later Dump of that path finds
		// no entry and returns false.
		if (cached && obj != null)
		{ 
			cache = new ResCache();
			cache.resource = obj;
			cache.name = prefab;
			cache.reference ++;
			_pendingResources.Add(prefab, cache);
		}
		return obj;
	}
	
	public static UnityEngine.Object Load(Prefabs prefab, bool cached = true)
	{ return Load(prefabsMap[prefab], cached); }
	
	private static GameObject LoadGameObjectInternal(string prefabs, bool cached = true)
	{
		UnityEngine.Object prefab = Load(prefabs, cached);
		if (prefab == null) return null;
		// Instantiates a fresh copy on each call, while the source asset stays referenced until
		// Dump.
		return GameObject.Instantiate(prefab) as GameObject;
	}
	
	public static GameObject LoadGameObject(Prefabs prefab, bool cached = true)
	{
		// PREFABS_NONE has no map entry, so it is rejected here before the dictionary lookup.
		if (prefab == Prefabs.PREFABS_NONE) return null;
		GameObject gObj = LoadGameObjectInternal(prefabsMap[prefab], cached);
		return gObj;
	}
	
	public static bool Dump(Prefabs prefab, GameObject gObj)
	{
		return Dump(prefabsMap[prefab], gObj);
	}
	
	/// <summary>
	/// Releases one reference taken by Load and destroys the given instance after 0.5 seconds. The
	/// destroy happens even when the bookkeeping that follows returns false.
	/// </summary>
	public static bool Dump(string prefab, GameObject gObj)
	{
		if (gObj != null) GameObject.Destroy(gObj, 0.5f);
		
		ResCache cache = null;
		if (_pendingResources.ContainsKey(prefab))
		{
			cache = _pendingResources[prefab];
			// At zero the entry leaves pending and joins the idle queue, where a later Load can
			// revive it. Example: two Loads then two Dumps take the count 2, 1, 0, and only the
			// second Dump enqueues.
			if ((--cache.reference) <= 0)
			{
				_pendingResources.Remove(prefab);
				_cachedResources.EnQueue(cache);
			} 
		}
		else
		{
			// The path is not pending. If it is found idle, it was already fully released, so it
			// is put back in the queue and false is returned.
			cache = _cachedResources.DeQueue(prefab);
			if (cache != null)
			{ Log.Error("Dump Wrong, resource already have been dumped."); _cachedResources.EnQueue(cache); return false; }
		}
		
		// Neither store knows the path, so there was no matching Load.
		if(cache == null)
		{ 
			Log.Error("Dump Wrong, no resouce loaded.");
			return false; 
		}
		return true;
	}
}
