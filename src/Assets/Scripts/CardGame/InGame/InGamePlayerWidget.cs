/*
 * Drives one seat's UI in a three-card betting game, keeping the seat's progress as a bit mask in
 * _state. The State setter works out which bits were newly set and reacts by toggling the shadow,
 * the ante counter, folded cards and the card indicator. Game events (OnReadyToGame, OnAcceptCard,
 * PlaceBet, DoFold, CheckCards, the comparison calls and OnGameRoundEnd) update the bound
 * InGamePlayerInfo and then the state. PlaceBet deducts golds, raises the ante counter and has the
 * nested BettorHelper split the amount into chip sprites that it tweens into a pool area. Reset,
 * ShowPlayer and DismissPlayer return the seat to idle or hide it between rounds.
 */
using UnityEngine;
using System.Collections.Generic;

public class InGamePlayerWidget : MonoBehaviour
{
	/// <summary>
	/// Seat position. BOTTOM_CENTER is what IsLocalUser tests, and it switches cardsSet to the user
	/// card category.
	/// </summary>
	public enum PDirection
	{
		DIRECTION_NONE = 0,
		BOTTOM_CENTER,
		BOTTOM_LEFT,
		LEFT_TOP,
		RIGHT_TOP,
		BOTTOM_RIGHT,
	}
	
	/// <summary>
	/// Bit flags combined with | into _state. IDEL is zero, meaning no flag is set, so the Has*
	/// properties test single bits with a mask.
	/// </summary>
	public struct PState
	{
		public const int IDEL    = 0;  
		public const int PREPARED    = (0x01<<0);  
		public const int DEALED = (0x01<<1);
		public const int GAME_OVER = (0x01<<2);
		public const int CHECKED = (0x01<<4);
		public const int COMPARING = (0x01<<8);
		public const int ALL_IN = (0x01<<9);
		public const int FOLD = (0x01<<12);
		public const int LOST = (0x01<<13);
		public const int WIN = (0x01<<14);
	}

	/// <summary>
	/// Composite aliases built from the PState bits, e.g. STATE_PLAYING is PREPARED|DEALED = 3.
	/// </summary>
	public struct PlayerState
	{
		public const int STATE_IDEL = PState.IDEL;
		public const int STATE_PLAYING = PState.PREPARED | PState.DEALED;
		public const int STATE_CHAAL = PState.CHECKED;
		public const int STATE_BLIND = PState.DEALED;
		public const int STATE_ALL_IN = PState.ALL_IN;
		public const int STATE_FOLD = PState.FOLD;
	}
	
	[System.Serializable]
	public class PlayerInfoWidget
	{
		public Transform parent;
		public AutoScrollingLabel playerName;
		public UITexture playerPic;
		public UISprite vipIndicator;
		public AutoScrollingLabel playerGolds;
		public UILabel lucky;
		public UILabel bad_lucky;

		public void SetPlayerName(string name)
		{
			playerName.Text = name;
		}
		
		public void SetGolds(long golds)
		{

			Debug.LogError("________@@@@@@@__________*:"+golds);
			playerGolds.Text = GameUtils.formatLongNumberLooksBeautiful(golds.ToString(),5);
		}
		
		public void SetAvatar(Texture texture)
		{
			playerPic.mainTexture = texture;
		}
		
		public void SetVip(bool isVip)
		{
			vipIndicator.gameObject.SetActive(isVip);
		}

		public void SetLuckyValue(string lucky_value,string bad_lucky_value){
			lucky.text = "lucky: "+lucky_value;
			bad_lucky.text = "bad lucky:"+bad_lucky_value;
		}
	}
	
	/// <summary>
	/// Builds chip objects by cloning bettorStub and scatters them at random points inside the
	/// jettonsPool area.
	/// </summary>
	[System.Serializable]
	public class BettorHelper
	{
		public const string JETTON_SPRITE_PREFIX = "jetton_";
		
		/// <summary>
		/// A chip's value is mantissa × 10^exponent, with mantissa 1, 2 or 5. MATISSA_LOWER_TWO
		/// marks the special chip used for amounts below 10 and for the part of amounts of 10^7 or
		/// more.
		/// </summary>
		public const int MANTISSA_ONE = 1;
		public const int MANTISSA_TWO = 2;
		public const int MANTISSA_FIVE = 5;
		public const int MATISSA_LOWER_TWO = -1;
		public const int EXPOENT_MAX = 6;
		public const int EXPOENT_MIN = 1;
		
		public UISprite bettorStub;
		public Transform jettonsPool;
		public class JettonBean
		{
			public int mantissa;
			public int expoent = 1;
			
			public JettonBean(int m, int e)
			{
				mantissa = m;
				// Exponent is clamped to 1..6, so an exponent of 0 passed for small amounts
				// becomes 1.
				expoent = Mathf.Clamp(e, EXPOENT_MIN, EXPOENT_MAX);
			}
			
			public string sprite
			{
				get
				{
					// Index is (exponent-1)*3 plus 0, 1 or 2 for mantissa 1, 2 or 5. For example,
					// mantissa 2 with exponent 3 gives 6+1 = "jetton_7", and mantissa 5 with
					// exponent 1 gives "jetton_2". The special mantissa always yields "jetton_-1".
					int spriteIndex = (expoent - 1) * 3;
					if(mantissa == MANTISSA_FIVE)
					{
						spriteIndex += 2;
					}
					else if(mantissa == MATISSA_LOWER_TWO)
					{
						spriteIndex = -1;
					}
					else
					{
						spriteIndex += (mantissa - 1);
					}
                    return JETTON_SPRITE_PREFIX + spriteIndex;
				}
			}
		}

		/// <summary>
		/// Greedy split by leading digit, recursing on the remainder. For 3700, beanCount is 3 and
		/// the leading digit is 3, giving one 2×10^3 chip and one 1×10^3 chip. The remainder 700
		/// adds a 5×10^2 chip and a 2×10^2 chip, and 0 adds nothing.
		/// </summary>
		public List<JettonBean> CreateJettonForGolds(long gold)
		{
			List<JettonBean> jettons = new List<JettonBean>();
			int beanCount = gold.ToString().Length - 1;
			// 小于10的时候特殊处理
			if(beanCount < EXPOENT_MIN)
			{
				// For gold below 10, one special chip is made per two golds (7 gives 3 chips, 1
				// gives none).
				int halfGold = Mathf.FloorToInt((float)(gold / 2));
				if(halfGold > 0)
				{
					CreateJetton(jettons, MATISSA_LOWER_TWO, beanCount, halfGold);
				}
				return jettons;
			}
			
			if(beanCount > EXPOENT_MAX)
			{
				// From 10^7 up, each full 10^7 becomes two special chips at exponent 6 (20,000,000
				// gives 4), and the remainder below 10^7 goes through the normal split.
				long leftGold = Mathf.FloorToInt(gold % Mathf.Pow(10, 7));
				int goldMantiss2 = (int)((gold - leftGold) / Mathf.Pow(10, 7) * 2);
				CreateJetton(jettons, MATISSA_LOWER_TWO, EXPOENT_MAX, goldMantiss2);
				jettons.AddRange(CreateJettonForGolds(leftGold));
				return jettons;
			}

			// golds大于9后，才算
			long left = Mathf.FloorToInt(gold % Mathf.Pow(10, beanCount));
			// left is everything below the leading digit and reMantiss is that digit. The five,
			// two and one chips below cover the digit exactly, e.g. 9 gives 5+2+2.
			int reMantiss = Mathf.FloorToInt(gold / Mathf.Pow(10, beanCount));

            if (reMantiss >= 5)
            {
                CreateJetton(jettons, MANTISSA_FIVE, beanCount);
                reMantiss -= 5;
            }
			
			// 走2
			int mantissTwoCount = Mathf.FloorToInt(reMantiss / 2);
			if(mantissTwoCount > 0)
			{
				CreateJetton(jettons, MANTISSA_TWO, beanCount, mantissTwoCount);
			}
			// 走1
			CreateJetton(jettons, MANTISSA_ONE, beanCount, reMantiss - mantissTwoCount * 2);
			
			// 剩余
			jettons.AddRange(CreateJettonForGolds(left));
			return jettons;
		}


		/// <summary>
		/// Appends count identical chips. A count of zero or less adds nothing, which covers the
		/// case of no one-chip.
		/// </summary>
		void CreateJetton(List<JettonBean> dstList, int man, int exp, int count = 1)
		{
			while(count > 0)
			{
				count -= 1;
				dstList.Add(new JettonBean(man, exp));
			}
		}
		
		/// <summary>
		/// Without a pool this returns before any chip is made. Each chip gets a random offset
		/// inside the pool's width and height around its local position. The offset uses the
		/// integer Random.Range overload, so it is whole units with an exclusive upper end.
		/// </summary>
		public void SprinkleJetton(long gold)
		{
			if(jettonsPool == null)
			{
				return;
			}
			
			UIWidget pool = jettonsPool.GetComponent<UIWidget>();
			List<JettonBean> jettonList = CreateJettonForGolds(gold);
			Vector3 startPos = jettonsPool.localPosition;
			foreach(JettonBean jetton in jettonList)
			{
				// 获取一个偏移量
				float offsetX = Random.Range(-1 * pool.width / 2, pool.width / 2);
				float offsetY = Random.Range(-1 * pool.height / 2, pool.height / 2);
				Vector3 endPos = new Vector3(startPos.x + offsetX, startPos.y + offsetY, 1);
				Transform gObj = GetJettonObject(jetton);
				
				JettonPond.BetJetton(jettonsPool, gObj);
				// endPos is in the pool parent's local space, so it is converted to world space to
				// match gObj.position in the tween.
				Vector3 targetPos = jettonsPool.parent.transform.TransformPoint(endPos);
				Quaternion targetRot = Quaternion.Euler(0, 0, Random.Range(0, 360));
				TweenFunc.Begin(gObj.gameObject, 1, (factor, isFinished) =>
				                {
					// Each step lerps from the current position toward the target, so the chip
					// lands on the target once factor reaches 1.
					gObj.position = Vector3.Lerp(gObj.position, targetPos, factor);
					gObj.localRotation = Quaternion.Lerp(gObj.localRotation, targetRot, factor);
				});
			}
		}
		
		/// <summary>
		/// Clones the stub under the stub's own parent and layer and sets the sprite. The half
		/// scale is applied after MakePixelPerfect so it is the last size change.
		/// </summary>
		public Transform GetJettonObject(JettonBean jetton)
		{
			GameObject go = Instantiate(bettorStub.gameObject) as GameObject;
			go.SetActive(true);
			Transform trans = go.transform;
			GameUtils.InitTransform(trans, bettorStub.transform.parent);
			go.layer = bettorStub.gameObject.layer;
			
			UISprite bet = go.GetComponent<UISprite>();
			bet.spriteName = jetton.sprite;
			bet.MakePixelPerfect();
			trans.localScale = new Vector3(0.5f, 0.5f, 1);
			return trans;
		}

        /// <summary>
        /// GetComponentsInChildren with true also returns inactive objects and the parent itself,
        /// so the parent is skipped. Every other child is deactivated, and all but the stub are
        /// destroyed so the template stays for later bets. Exceptions are swallowed.
        /// </summary>
        public void Clean()
        {
            try
            {
                Transform[] trans = this.bettorStub.transform.parent.GetComponentsInChildren<Transform>(true);
                foreach (Transform t in trans)
                {
                    if (t != null)
                    {
                        if (!t.Equals(this.bettorStub.transform.parent))
                        {
                            t.gameObject.SetActive(false);
                            if (t.gameObject.GetInstanceID() != this.bettorStub.gameObject.GetInstanceID())
                            {
                                Destroy(t.gameObject);
                            }
                        }
                    }
                }
            }
            catch (System.Exception)
            {

            }
        }
	}
	
	/// <summary>
	/// Local user's widget slides left by this many units when its first card arrives, and ResetUI
	/// plays the slide back.
	/// </summary>
	private const int LOCAL_USER_POS_OFFSET = 65;
	private PDirection _direction = PDirection.DIRECTION_NONE;
	private int _state = PState.IDEL;
	
	public BettorHelper bettor;
	public PlayerInfoWidget playerInfoWidget;
	
	private InGameNotifier.InGamePlayerInfo _player;
	public CardsWidget cardsSet;
	public GameObject disableShadow;
	public UISprite cardIndicator;
	public GameObject bankerIndicator;
	public GameProp propButton;
	public UILabel chatBox;
	public UILabel anteCounter;
	public UILabel actMessager;
	public CompIndicator compIndicator;
	public UILabel callChips;
	public GameObject actionObj;
	public UILabel actionLabel;
	private UITweener _localUserOfssetTweener;

	/// <summary>
	/// Static, so it is shared by every seat. It is set once after the local user's third card, and
	/// nothing in this class sets it back to false.
	/// </summary>
	public static bool isCheckCard = false;

	/// <summary>
	/// Assigning the same direction does nothing. Otherwise the card category follows whether this
	/// is the local seat.
	/// </summary>
	public PDirection Direction 
	{
		get{ return _direction; }
		set
		{
			if(_direction == value)
			{
				return;
			}
			_direction = value;
			if(_direction == PDirection.BOTTOM_CENTER)
			{
				cardsSet.category = CardsWidget.CardsCategory.CAT_USER;
			}
			else
			{
				cardsSet.category = CardsWidget.CardsCategory.CAT_ENEMY;
			}
		}
	}
	
	public int State
	{
		get{ return _state; }
		set
		{
			if(_state == value)
			{
				return;
			}
			
			// diff holds only the bits that are newly set. From PREPARED (1) to PREPARED|DEALED
			// (3), diff is ~1 & 3 = 2, i.e. DEALED, which shows the ante counter.
			int diff = ~_state & value;
			_state = value;

			// The shadow shows only when fully idle, though the FOLD and LOST branches below turn
			// it back on.
			if(_state == PState.IDEL)
			{
				disableShadow.SetActive(true);
			}
			else
			{
				disableShadow.SetActive(false);
			}
			
			// Only the first matching branch runs, so if DEALED and FOLD turn on in one
			// assignment, only the ante counter reacts. Cleared bits trigger nothing here.
			if((diff & PState.DEALED) > 0)
			{
				anteCounter.transform.parent.gameObject.SetActive(true);
			}
			else if((diff & PState.FOLD) > 0)
			{
				disableShadow.SetActive(true);
				cardsSet.FoldCards();
				// A local user who had already checked gets the fold indicator after a 0.5 delay,
				// and every other case updates it at once.
				if(IsLocalUser && HasCheckedCard)
				{
					FrameDelayCall.AddTime(() => {
						SetCardIndicator();
					}, 0.5f);
				}
				else
				{
					SetCardIndicator();
				}
			}
			else if((diff & PState.CHECKED) > 0)
			{
				// SetCardIndicator never shows the checked sprite for the local seat, so only
				// other seats need the update.
				if(!IsLocalUser)
				{
					SetCardIndicator();
				}
			}
			else if((diff & PState.LOST) > 0)
			{
				disableShadow.SetActive(true);
			}
		}
	}
	
	public InGameNotifier.InGamePlayerInfo Player
	{
		get{ return _player; }
		set
		{
			// A null player is stored but leaves the info widget showing the previous values.
			_player = value;
			if(value == null)
				return ;
			
			// Local user with GameConfigs.is_ver equal to 1 shows the name stored under "verName"
			// in PlayerPrefs instead of the nickname.
			if(IsLocalUser&&GameConfigs.is_ver==1)
			{
				playerInfoWidget.SetPlayerName(PlayerPrefs.GetString("verName"));
			}
			else
			{
				playerInfoWidget.SetPlayerName(_player.nickname);
			}
			playerInfoWidget.SetGolds(_player.goldInGame);
			
			if(_player.cachedAvatar == null)
			{
				// The player is captured so the async callback only sets the avatar if this widget
				// still shows that player. The texture is still cached on the captured player for
				// later reuse.
				InGameNotifier.InGamePlayerInfo player = _player;
				GameUtils.GetAvatarByName(_player.Username, data=>{
					if(data != null)
					{
						if(player == _player)
							playerInfoWidget.SetAvatar(data);
						player.cachedAvatar = data;
					}
				});
			}
			else
			{
				playerInfoWidget.SetAvatar(_player.cachedAvatar);
			}
			playerInfoWidget.SetVip(_player.isVip);
			playerInfoWidget.SetLuckyValue(_player.luckyValue, _player.badluckyValue);
		}
	}

	/// <summary>
	/// Resting local position of callChips, recorded in Start and restored after each fly-out so
	/// the next ShowCallChips starts from the same place.
	/// </summary>
	Vector3 chipVtc = Vector3.zero;
	void Start()
	{
		chipVtc = callChips.transform.localPosition;
		Debug.LogError("____________@:"+chipVtc);
	}
	public void ShowCallChips(string callChipStr)
	{
		callChips.gameObject.SetActive(true);
		callChips.text = callChipStr;
		// After a delay of 1, the label flies to the dealer's chip counter. That position is
		// converted into callChips' parent space because TweenPosition moves in local coordinates.
		// When finished, the label is hidden and put back.
		FrameDelayCall.AddTime(()=>{
			Vector3 endV = callChips.transform.parent.worldToLocalMatrix.MultiplyPoint(Dealer.onlyOne.chipsCount.transform.position);
			Debug.LogError("_____#:"+endV);
			TweenPosition tp = TweenPosition.Begin(callChips.gameObject, 0.3f, endV);
			tp.SetOnFinished(()=>{
				callChips.gameObject.SetActive(false);
				callChips.transform.localPosition = chipVtc;
			});
		},1f);
	}
	public bool HasCheckedCard
	{
		get{ return (_state&PState.CHECKED) > 0;}
	}
	public bool HasDealed
	{
		get{ return (_state&PState.DEALED) > 0;}
	}
	private bool _isShowing = true;
	public bool IsShowing
	{
		get{ return _isShowing;}
	}
	public void ShowPlayerAction(string actionStr)
	{
		actionObj.SetActive(true);
		actionLabel.text = actionStr;
	}
	public void HidePlayerAction()
	{
		actionLabel.text = string.Empty;
		actionObj.SetActive(false);
	}
	public bool IsIdel
	{
		get{ return _state == PState.IDEL; }
	}
	/// <summary>
	/// A dismissed seat never counts as playing. Otherwise any of six bits counts, while GAME_OVER,
	/// LOST or WIN on their own do not.
	/// </summary>
	public bool IsPlaying
	{
		get
		{
			if(!_isShowing)
			{
				return false;
			}
			return ((_state&PState.PREPARED) > 0) || ((_state&PState.DEALED) > 0) || ((_state&PState.CHECKED) > 0) || ((_state&PState.ALL_IN) > 0) || ((_state&PState.COMPARING) > 0) || ((_state&PState.FOLD) > 0);
		}
	}
	public bool IsLocalUser
	{
		get{ return _direction == PDirection.BOTTOM_CENTER;}
	}
	public bool HasAllIn
	{
		get{ return (_state&PState.ALL_IN) > 0;}
	}
	public bool HasFold
	{
		get{ return (_state&PState.FOLD) > 0;}
	}
	public bool HasDefeat
	{
		get{ return (_state&PState.LOST) > 0;}
	}
	public bool IsAlive
	{
		get
		{
			// Alive means dealt and not yet folded, lost or won.
			return ((_state&PState.DEALED) > 0) && ((_state&PState.FOLD) <= 0) && ((_state&PState.LOST) <= 0) && ((_state&PState.WIN) <= 0);
		}
	}

	/// <summary>
	/// Reads and writes Player.BetAnte, so Player must be set. The setter also rewrites the
	/// counter, e.g. 300 shows "$ 300".
	/// </summary>
	public long BettedNum
	{
		get
		{
			return this.Player.BetAnte;
		}
		set
		{
			this.Player.BetAnte = value;
			anteCounter.text = "$ " + value;
		}
	}
	
	public void OnReadyToGame()
	{
		// ResetUI runs first, then State is assigned outright, which clears every bit left from
		// the last round except PREPARED.
		ResetUI();
		State = PState.PREPARED;
		if(GameApplication.sInGameNotifier.BankerSeat == this.Player.seat)
		{
			bankerIndicator.SetActive(true);
		}
		else
		{
			bankerIndicator.SetActive(false);
		}
	}
	
	/// <summary>
	/// index is the card slot, 0 to 2. Setting DEALED on the third card is what reveals the ante
	/// counter through the State setter.
	/// </summary>
	public void OnAcceptCard(int index)
	{
		if(index == 2)
		{
			State |= PState.DEALED;
		}
		
		if(index == 0 && IsLocalUser)
		{
			Vector3 pos = Vector3.zero;
			pos.x -= LOCAL_USER_POS_OFFSET;
			// Slide target is relative to the parent origin, not to the current position.
			_localUserOfssetTweener = TweenPosition.Begin(gameObject, 0.5f, pos);
		}
		// The show-card button appears with a delay of 1 after the local user's third card, and
		// only while the static flag is still false.
		if(IsLocalUser && InGamePlayerWidget.isCheckCard == false && index == 2)
		{
			FrameDelayCall.AddTime(() => {
				isCheckCard = true;
				if(GameApplication.IsInGame)
				{
					GameApplication.sInGameScreen.showCardBtn.SetActive(true);
				}
			}, 1);

		}
		cardsSet.ShowNormalCards(index);

		// After the third card, slots 0 and 1 are redrawn as well.
		if(index == 2)// 如果发了第三张牌
		{
			cardsSet.ShowNormalCards(0);
			cardsSet.ShowNormalCards(1);
		}
	}
	
	public void DoRaiseAnte(long gold)
	{
		PlaceBet(gold);
	}
	
	public void DoCallAnte(long gold)
	{
		PlaceBet(gold);
	}
	
	public void DoAll_In(long gold)
	{
		PlaceBet(gold);
	}
	
	public void PlaceBet(long gold)
	{
		// The limit is checked against goldInGame while the deduction below comes from Golds.
		if(gold > this._player.goldInGame)
		{
			Log.Error("The golds to bet is more than gold in handle:" + this._player.goldInGame + "|" + gold);
			return;
		}
		// The local seat mirrors its new balance into the global profile before the label refresh.
		// The ante then grows by the bet (200 + 100 = 300) and the chips are scattered.
		this._player.Golds -= gold;
		if(IsLocalUser)
		{
			PlayerManager.PlayerInfo.Golds = _player.Golds;
		}
		RefreshPlayerGolds();
		this.BettedNum = this.BettedNum + gold;
		bettor.SprinkleJetton(gold);
		InGameAudioHelper.PlayBetAudio();
	}
	
	public void DoFold()
	{
		State |= PState.FOLD;
	}
	
	/// <summary>
	/// A second check only logs and returns. A local user without exactly three cards is logged but
	/// still checked.
	/// </summary>
	public void CheckCards(string[] cards = null)
	{
		if(HasCheckedCard)
		{
			Log.Error("User has checked card already.");
			return;
		}
		if(IsLocalUser)
		{
			if(cards == null || cards.Length != 3)
			{
				Log.Error("Local User can not check without specific cards");
			}
		}
		cardsSet.CheckCards(cards);
		State |= PState.CHECKED;
	}
	
	/// <summary>
	/// A null target charges nothing. Otherwise the cost is charged even when the target is this
	/// seat, but the prop animation plays only toward another seat.
	/// </summary>
	public void UserProp(int propId, InGamePlayerWidget toPlayer, long costChip)
	{
		if(toPlayer == null)
		{ 
			return;
		}
		
		this._player.Golds -= costChip;
		if(IsLocalUser)
		{
			PlayerManager.PlayerInfo.Golds = _player.Golds;
		}

		RefreshPlayerGolds();

		if(this.Equals(toPlayer))
		{
			return ;
		}
		
		propButton.ShowPropAnim(propId, transform, toPlayer.transform);
	}
	
	public void ShowCardsAfterComp(string[] cards)
	{
		// A bad card array is only logged, and the reveal still proceeds.
		if(cards == null || cards.Length != 3)
		{
			Log.Error("Local User can not check without specific cards");
		}
		
		if(IsLocalUser && HasCheckedCard)
		{
			Log.Debug("Local User do not need showCards");
			return;
		}
		anteCounter.transform.parent.gameObject.SetActive(false);
		cardIndicator.gameObject.SetActive(false);
		cardsSet.ShowCards(cards);
	}
	
	public void ShowCompChooser(IntDelegate l)
	{
		compIndicator.ShowCompChooser();
		// Replaces any previous choice handler. The delegate receives this seat's number, or 0 if
		// no player is bound.
		compIndicator.onChoose = ()=>{
			if(l != null)
			{
				l(Player != null ? Player.seat : 0);
			}
		};
	}
	
	public void CloseCompChooser()
	{
		compIndicator.CloseCompChooser();
	}
	
	/// <summary>
	/// With time 0 the VS indicator stays open and onClose is never called.
	/// </summary>
	public void ShowInComparing(float time = 0f, VoidDelegate onClose = null)
	{
		State |= PState.COMPARING;
		compIndicator.ShowVsIndicator();
		if(time > 0)
		{
			FrameDelayCall.AddTime(() => {
				compIndicator.CloseVsIndicator();
				if(onClose != null)
				{
					onClose();
				}
			}, time);
		}
	}
	
	public void OnCompLose()
	{
		// LOST together with the COMPARING bit set earlier selects the lost sprite in
		// SetCardIndicator.
		State |= PState.LOST;
		SetCardIndicator();
	}
	
	public void OnGameRoundEnd(bool win, int exp)
	{
		// GAME_OVER is set first, so any later SetCardIndicator call hides the indicator.
		State |= PState.GAME_OVER;
		this._player.GameRounds ++;
		if(IsLocalUser)
		{
			PlayerManager.PlayerInfo.GameRounds = _player.GameRounds;
		}
		if(win)
		{
			State |= PState.WIN;
			// The winner gets the total ante minus floor(total × rate), e.g. 1000 with rate 0.05
			// gives 1000 - 50 = 950. The rate is read from the global profile for every seat.
			long changedA = (long)System.Math.Floor(GameApplication.sInGameNotifier.TotalAnte * (decimal)PlayerManager.PlayerInfo.pumpingrate);
			Debug.Log("1______________"+PlayerManager.PlayerInfo.pumpingrate);
			Debug.Log("2______________"+float.Parse(System.Convert.ToString(GameApplication.sInGameNotifier.TotalAnte)));
			Debug.Log("3______________"+Mathf.FloorToInt(float.Parse(System.Convert.ToString(GameApplication.sInGameNotifier.TotalAnte)) * PlayerManager.PlayerInfo.pumpingrate).ToString());

			this._player.Golds += GameApplication.sInGameNotifier.TotalAnte - changedA;

			this._player.Exps += exp;
			this._player.WinRounds++;
			if(IsLocalUser)
			{
				PlayerManager.PlayerInfo.Golds = _player.Golds;
				PlayerManager.PlayerInfo.WinRounds = _player.WinRounds;
				PlayerManager.PlayerInfo.Exps = _player.Exps;
			}
			RefreshPlayerGolds();
			Debug.Log("……………………………………………………………………===>/"+changedA);
		}
		else
		{
			State |= PState.LOST;
		}
		
	}
	
	public void ShowActionHint(string msg)
	{
		Assertor.Assert(actMessager != null);
		// The hint is a clone of actMessager, placed under this widget at the messager's world
		// position. It rises 70 units while fading from 1 to 0 and is destroyed when the tween
		// finishes.
		GameObject hint = Instantiate(actMessager.gameObject) as GameObject;
		Transform trans = hint.transform;
		GameUtils.InitTransform(trans, transform);
		trans.position = actMessager.transform.position;
		UILabel label = hint.GetComponent<UILabel>();
		label.text = msg;
		hint.SetActive(true);
		Vector3 pos = trans.localPosition;
		pos.y += 70;
		TweenFunc.Begin(hint, 0.8f, (factor, isFinished) => {
			float alpha = Mathf.Lerp(1, 0, factor);
			label.alpha = alpha;
			trans.localPosition = Vector3.Lerp(trans.localPosition, pos, factor);
			if(isFinished)
			{
				Destroy(hint);
			}
		});
	}


	/// <summary>
	/// 显示聊天泡泡
	/// </summary>
	public void ShowChatMsg(string msg)
	{
		// Any tweener already on the chat box is disabled so it does not fight the new bubble,
		// which hides itself when the duration-3 tween finishes.
		chatBox.text = msg;

		UITweener tweener = chatBox.GetComponent<UITweener>();
		// 取消当前layout动画
		if(tweener != null)
		{
			tweener.enabled = false;
		}
		chatBox.gameObject.SetActive(true);
		TweenFunc.Begin(chatBox.gameObject, 3, (factor, isFinished) => {
			if(isFinished)
			{
				chatBox.gameObject.SetActive(false);
			}
		});
	}
	
	/// <summary>
	/// Priority is: game over hides the indicator, then fold, then a loss while comparing, then
	/// checked for other seats, and otherwise hidden. The plain fold and lost sprites are used for
	/// ZH_CN and the _TW variants for any other language.
	/// </summary>
	private void SetCardIndicator()
	{
		if((_state&PState.GAME_OVER) > 0)
		{
			cardIndicator.gameObject.SetActive(false);
			return;
		}
		
		
		if(HasFold)
		{
			if(Common.Language.ZH_CN.Equals(Localization.language))
			{
				cardIndicator.spriteName = "bg_card_fold";
			}
			else
			{
				cardIndicator.spriteName = "bg_card_fold_TW";
			}
			cardIndicator.gameObject.SetActive(true);
		}
		else if(HasDefeat && (_state&PState.COMPARING) > 0)
		{
			if(Common.Language.ZH_CN.Equals(Localization.language))
			{
				cardIndicator.spriteName = "bg_card_lost";
			}
			else
			{
				cardIndicator.spriteName = "bg_card_lost_TW";
			}
			cardIndicator.gameObject.SetActive(true);
		}
		else if(HasCheckedCard && (!IsLocalUser))
		{
			cardIndicator.spriteName = "bg_card_checked";
			cardIndicator.gameObject.SetActive(true);
		}
		else
		{
			cardIndicator.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Replaces the whole state with the given mask, idle by default, and marks the seat as showing
	/// again.
	/// </summary>
	public void ShowPlayer(int state = PState.IDEL)
	{
		anteCounter.transform.parent.gameObject.SetActive(false);
		gameObject.SetActive(true);
		_isShowing = true;
		State = state;
		cardsSet.Reset();
		SetCardIndicator();
	}
	
	public void RefreshPlayerGolds()
	{
		Debug.LogError("________RefreshPlayerGolds____________:"+this._player.Golds);
		playerInfoWidget.SetGolds(_player.Golds);
	}
	
	public void ShowPlayerInfoDefail()
	{
		UIFrame f = null;
		Transform rootPanel = GameUtils.GetRootPanel().transform;
		if(IsLocalUser)
		{
			f = UIFrame.ShowFrame(global::Res.Prefabs.USER_INFO_PANEL, rootPanel, UIFrame.ShowStyle.STYLE_FADE_IN_OUT);
		}
		else
		{
			f = UserInfoFrame.ShowEnemyDetail();
		}
		Debug.LogError("_____________#当前玩家信息："+_player.WinRounds+"____rounds:"+_player.GameRounds);
		if(f != null)
		{
			(f as UserInfoFrame).UserInfo = _player;
		}
	}
	
	/// <summary>
	/// State and bet are cleared before the UI, so Player must be bound because BettedNum writes
	/// into it.
	/// </summary>
	public void Reset()
	{
		ResetStateAndData();
		ResetUI();
	}
	
	void ResetStateAndData()
	{
		State = PState.IDEL;
		BettedNum = 0;
	}
	
	/// <summary>
	/// Other seats get their prop button forced back to normal. The local seat plays its left slide
	/// back by toggling the stored tweener, which is dropped so it is toggled only once.
	/// </summary>
	void ResetUI()
	{
		SetCardIndicator();
		cardsSet.Reset();
		
		anteCounter.transform.parent.gameObject.SetActive(false);
		bettor.Clean();
		bankerIndicator.SetActive(false);
		HidePlayerAction();
		
		if(!IsLocalUser)
		{
			propButton.GetComponent<UIButton>().SetState(UIButtonColor.State.Normal, true);
		}
		else
		{
			if(_localUserOfssetTweener != null)
			{
				// 通过Toggle减少位移
				_localUserOfssetTweener.Toggle();
				_localUserOfssetTweener = null;
			}
		}
	}
	
	/// <summary>
	/// Clearing _isShowing makes IsPlaying false even if state bits remain.
	/// </summary>
	public void DismissPlayer()
	{
		gameObject.SetActive(false);
		_isShowing = false;
	}
	
	/// <summary>
	/// Clears state and bet like ResetStateAndData but leaves the cards, chips and indicators as
	/// they are.
	/// </summary>
	public void Clean()
	{
		State = PState.IDEL;
		BettedNum = 0;
	}
}
