/*
 * Shows one player's three-card hand as two sprite rows, a normal row and a revealed checked row,
 * and animates switching between them. Assigning CardsIds parses and sorts the raw ids by rank,
 * turns them into prefixed sprite names and, for the user's seat, writes them straight onto the
 * checked sprites; PokerType then classifies that sorted hand. CheckCards, ShowCards and FoldCards
 * run tweens that end by calling ShowCheckedCards or ShowNormalCards, which hide the other row and
 * record the result in state, and later calls read state to pick their path. Awake fills the
 * sprite slots that the other methods index, and Reset returns everything to hidden unknown cards.
 */
using UnityEngine;

public class CardsWidget : MonoBehaviour
{
    /// <summary>
    /// Hand size; CardsIds, PokerType and the animation loops index slots 0 to 2 directly, so any
    /// non-empty id array needs at least this many entries.
    /// </summary>
    public const int CARD_MAX_NUM = 3;
    /// <summary>
    /// Added by the CardsIds setter; PokerType splits on the underscore to get the raw id back,
    /// taking the part after the first underscore.
    /// </summary>
    public const string POKER_SPRITE_PREFIX = "gt_";

    /// <summary>
    /// Picks the animation branch: CAT_USER uses the hand effects and the fanned checked cards,
    /// CAT_ENEMY moves sprites between the two rows.
    /// </summary>
    public enum CardsCategory
    {
        CAT_USER = 0,
        CAT_ENEMY,
    }

    /// <summary>
    /// Which row was last made visible; set by ShowNormalCards and ShowCheckedCards and read by
    /// ShowCards and FoldCards.
    /// </summary>
    public enum CardsState
    {
        STYLE_NORMAL = 0,
        STYLE_CHECKED,
    }

    /// <summary>
    /// The integer values matter: ShowPokerTypeIndicator builds the sprite name from them, so
    /// TYPE_BAOZI gives poker_type_01 and TYPE_SHUNZI gives poker_type_04, and reordering the
    /// members changes which sprite appears.
    /// </summary>
    public enum PokerTypes
    {
        TYPE_NONE = 0,
        TYPE_BAOZI, //豹子
        TYPE_SHUNJIN, //顺金
        TYPE_JINHUA,  //金花
        TYPE_SHUNZI,  //顺子
        TYPE_DUIZI,  //对子
        TYPE_DANPAI, //单牌
    }

    /// <summary>
    /// Sprite name that Reset writes into every slot of both rows.
    /// </summary>
    public const string POKER_UNKNOW = "poker_unknow";

    public CardsCategory category;

    public CardsState state;

    /// <summary>
    /// One row of card sprites: the container object plus up to three UISprite slots that Init
    /// fills from the container's children, which is why the array is hidden from the inspector.
    /// </summary>
    [System.Serializable]
    public class CardsArray
    {
        [HideInInspector]
        public UISprite[] cardsArray = new UISprite[CARD_MAX_NUM];
        public GameObject cardsContainer;
        /// <summary>
        /// Tracks the last Show, ShowCard or Dismiss call rather than reading the container's
        /// active state.
        /// </summary>
        private bool _isShowing = false;

        /// <summary>
        /// Takes UISprite children in transform order; a child without a UISprite is skipped
        /// without using a slot, and children after the third sprite are ignored. With fewer than
        /// three sprites the remaining slots stay null, which Show, ShowCard and Dismiss check for.
        /// </summary>
        public void Init()
        {
            Transform t = cardsContainer.transform;
            int ix = 0;
            foreach (Transform c in t)
            {
                if (ix >= CARD_MAX_NUM) break;

                UISprite card = c.GetComponent<UISprite>();
                if (card != null)
                {
                    cardsArray[ix++] = card;
                }
            }
        }

        public bool IsShowing { get { return _isShowing; } }

        /// <summary>
        /// Reveals the container and one slot without touching the others, so after a Dismiss the
        /// row can be built up card by card; an index outside 0 to 2 throws.
        /// </summary>
        public void ShowCard(int index)
        {
            _isShowing = true;
            cardsContainer.SetActive(true);

            UISprite sprite = cardsArray[index];
            if (sprite != null)
            {
                sprite.gameObject.SetActive(true);
            }
        }
        /// <summary>
        /// Activates the container and every filled slot.
        /// </summary>
        public void Show()
        {
            _isShowing = true;
            if (!cardsContainer.active)
            {
                cardsContainer.SetActive(true);
            }

            foreach (UISprite sprite in cardsArray)
            {
                if (sprite != null)
                {
                    sprite.gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Hides each slot as well as the container, so a later ShowCard brings back only the slot
        /// it names.
        /// </summary>
        public void Dismiss()
        {
            _isShowing = false;
            cardsContainer.SetActive(false);

            foreach (UISprite sprite in cardsArray)
            {
                if (sprite != null)
                {
                    sprite.gameObject.SetActive(false);
                }
            }
        }

        public void Reset()
        {
        }
    }

    /// <summary>
    /// The two rows; after each public Show method only the row it names is visible.
    /// </summary>
    public CardsArray normalCards;
    public CardsArray checkedCards;
    /// <summary>
    /// Activated only for TYPE_BAOZI and TYPE_SHUNJIN hands, and switched off again by a delayed
    /// call.
    /// </summary>
    public Camera camera3D;
    public Transform takenHands; //比牌时出现的“手掌效果”
    public Transform showHands; //比牌成功时翻牌动画

    /// <summary>
    /// Holds the caller's array itself, not a copy: the setter sorts and prefixes it in place, so
    /// the caller sees the changed ids too. Null after Reset.
    /// </summary>
    private string[] _cardIds;

    /// <summary>
    /// Badge sprite that ShowPokerTypeIndicator renames, floats upward and hides again.
    /// </summary>
    public UISprite pokerType;

    /// <summary>
    /// Reads the rank from the second character of each id, turns it into a number used only for
    /// sorting, sorts the ids from high to low, then prefixes and lowercases them. A null or empty
    /// array is stored as is and nothing else happens, which PokerType and ShowCards treat as no
    /// hand.
    /// </summary>
    public string[] CardsIds
    {
        get { return _cardIds; }
        set
        {
            _cardIds = value;
            if (_cardIds != null && _cardIds.Length > 0)
            {
                // Sort keys only; PokerType works the ranks out again from the stored strings.
                int[] digits = new int[CARD_MAX_NUM];

                for (int i = 0; i < CARD_MAX_NUM; ++i)
                {
                    // Index 1 is the rank character, index 0 the colour digit that PokerType
                    // compares. Lowering it lets upper-case T, J, Q and K match the cases below.
                    char digit = char.ToLower(_cardIds[i][1]);

                    if (char.IsDigit(digit))
                    {
                        digits[i] = int.Parse(digit.ToString());
                        // Ace is stored as 14 so it sorts above the king; PokerType later reads it
                        // as 1 and handles ace-high and ace-low straights itself.
                        if (digits[i] == 1)
                        {
                            digits[i] += 13;
                        }
                    }
                    else
                    {
                        // Any other letter leaves the key at 0, so that card sorts last.
                        switch (digit)
                        {
                            case 't'://10
                                digits[i] = 10;
                                break;
                            case 'j'://11
                                digits[i] = 11;
                                break;
                            case 'q'://12
                                digits[i] = 12;
                                break;
                            case 'k'://13
                                digits[i] = 13;
                                break;
                        }
                    }
                }

                //按从大到小排序

                string tmpStr;
                int tmp;
                // Pairwise swap sort over three entries, moving each id with its key. Example: ids
                // 2k, 35, 11 give keys 13, 5, 14; the first pass swaps in 14, the second swaps 5
                // and 13, ending with keys 14, 13, 5 and ids 11, 2k, 35.
                for (int i = 0; i < CARD_MAX_NUM; i++)
                {
                    for (int j = i + 1; j < CARD_MAX_NUM; j++)
                    {

                        if (digits[i] < digits[j])
                        {
                            tmp = digits[j];
                            digits[j] = digits[i];
                            digits[i] = tmp;
                            tmpStr = _cardIds[j];
                            _cardIds[j] = _cardIds[i];
                            _cardIds[i] = tmpStr;
                        }
                    }
                }

                //设置牌的前缀
                for (int i = 0; i < CARD_MAX_NUM; ++i)
                {
                    // Sprite names are the prefix plus the lowercased id, so 2K becomes gt_2k;
                    // PokerType's letter cases rely on this lowercasing.
                    _cardIds[i] = POKER_SPRITE_PREFIX + _cardIds[i].ToLower();

                    // Only the user's revealed row is named here; enemy sprites get card names
                    // only inside ShowCards.
                    if (category == CardsCategory.CAT_USER)
                    {
                        checkedCards.cardsArray[i].spriteName = _cardIds[i];
                    }
                }
            }
        }
    }

    /// <summary>
    /// Classifies the stored, already sorted hand. Checks run in the order triple, straight flush,
    /// straight, flush, pair, high card, and the first match wins, so a flush that is also a
    /// straight is reported as TYPE_SHUNJIN.
    /// </summary>
    public PokerTypes PokerType
    {
        get
        {
            if (this._cardIds == null || this._cardIds.Length <= 0)
            {
                return PokerTypes.TYPE_NONE;
            }

            // Column 0 holds the colour digit, column 1 the rank.
            int[,] cardsDigit = new int[CARD_MAX_NUM, 2];
            for (int i = 0; i < CARD_MAX_NUM; ++i)
            {
                // Drops the sprite prefix to get the raw id back, e.g. gt_2k yields 2k.
                string cardId = _cardIds[i].Split('_')[1];
                // The first character must be a digit or int.Parse throws.
                cardsDigit[i, 0] = int.Parse(cardId[0].ToString());
                char digit = cardId[1];
                // Unlike in the setter, an ace stays 1 here, so ranks run 1 to 13.
                if (char.IsDigit(digit))
                {
                    cardsDigit[i, 1] = int.Parse(digit.ToString());
                }
                else if (char.IsLetter(digit))
                {
                    // Only lower-case letters can occur here because the setter lowercased the
                    // ids; any other letter leaves the rank at 0.
                    switch (digit)
                    {
                        case 't'://10
                            cardsDigit[i, 1] = 10;
                            break;
                        case 'j'://11
                            cardsDigit[i, 1] = 11;
                            break;
                        case 'q'://12
                            cardsDigit[i, 1] = 12;
                            break;
                        case 'k'://13
                            cardsDigit[i, 1] = 13;
                            break;
                    }
                }
            }

            // Three equal ranks; checked first so a triple is never reported as a pair.
            bool isBaozi = (cardsDigit[0, 1] == cardsDigit[1, 1] && cardsDigit[0, 1] == cardsDigit[2, 1]); //豹子

            if (isBaozi)
            {
                return PokerTypes.TYPE_BAOZI;
            }

            // Three equal colour digits.
            bool isSameColor = (cardsDigit[0, 0] == cardsDigit[1, 0] && cardsDigit[0, 0] == cardsDigit[2, 0]);

            bool isShunKa = false;
            // The setter put aces first, so a straight holding an ace arrives as A K Q (1, 13, 12)
            // or A 3 2 (1, 3, 2); any other ace-first hand is not a straight.
            if (cardsDigit[0, 1] == 1)
            {
                //如果是A开头的，则 AKQ或者A32
                isShunKa = (cardsDigit[1, 1] == 13 && cardsDigit[2, 1] == 12) || (cardsDigit[1, 1] == 3 && cardsDigit[2, 1] == 2);
            }
            else
            {
                // Otherwise each rank must be exactly one below the one before, e.g. 9 8 7 gives
                // differences 1 and 1.
                isShunKa = (cardsDigit[0, 1] - cardsDigit[1, 1] == 1 && cardsDigit[1, 1] - cardsDigit[2, 1] == 1);
            }

            if (isShunKa && isSameColor)
            {
                return PokerTypes.TYPE_SHUNJIN;
            }

            if (isShunKa)
            {
                return PokerTypes.TYPE_SHUNZI;
            }

            if (isSameColor)
            {
                return PokerTypes.TYPE_JINHUA;
            }

            // Triples are already excluded, so any two equal ranks make a pair.
            bool isDuizi = (cardsDigit[0, 1] == cardsDigit[1, 1] || cardsDigit[0, 1] == cardsDigit[2, 1] || cardsDigit[1, 1] == cardsDigit[2, 1]);
            if (isDuizi)
            {
                return PokerTypes.TYPE_DUIZI;
            }

            return PokerTypes.TYPE_DANPAI;
        }
    }

    /// <summary>
    /// Init must come before Dismiss, since Dismiss walks the slots Init fills; both rows start
    /// hidden with IsShowing false.
    /// </summary>
    void Awake()
    {
        if (normalCards != null)
        {
            normalCards.Init();
            normalCards.Dismiss();
        }
        if (checkedCards != null)
        {
            checkedCards.Init();
            checkedCards.Dismiss();
        }
    }

    /// <summary>
    /// Brings up one normal card after hiding the checked row, then has the UIGrid on the container
    /// lay out its children again now that one more is active. FoldCards calls it for slots 0, 1
    /// and 2 in turn.
    /// </summary>
    public void ShowNormalCards(int index)
    {
        if (checkedCards.IsShowing)
        {
            checkedCards.Dismiss();
        }
        normalCards.ShowCard(index);

        UIGrid grid = normalCards.cardsContainer.GetComponent<UIGrid>();
        if (grid != null)
        {
            grid.Reposition();
        }
        this.state = CardsState.STYLE_NORMAL;
    }

    /// <summary>
    /// Shows the whole normal row in place of the checked row and marks the state normal.
    /// </summary>
    public void ShowNormalCards()
    {
        if (checkedCards.IsShowing)
        {
            checkedCards.Dismiss();
        }
        normalCards.Show();

        this.state = CardsState.STYLE_NORMAL;
    }

    /// <summary>
    /// Mirror of ShowNormalCards for the revealed row; CheckCards calls it when its animations
    /// finish.
    /// </summary>
    public void ShowCheckedCards()
    {
        if (normalCards.IsShowing)
        {
            normalCards.Dismiss();
        }

        checkedCards.Show();
        this.state = CardsState.STYLE_CHECKED;
    }

    /// <summary>
    /// Identity rotation that FoldCards uses to straighten the fanned cards.
    /// </summary>
    private static Quaternion QUATERNION_ZERO = Quaternion.Euler(0, 0, 0);

    /// <summary>
    /// Returns the widget to a hidden, unknown hand. For the user it also hides both hand effects
    /// and zeroes every card's local position and rotation, undoing the fan that CheckCards lays
    /// out. Every slot is dereferenced, so all three sprites must have been found by Init. Clearing
    /// the ids makes PokerType report TYPE_NONE.
    /// </summary>
    public void Reset()
    {
        for (int i = 0; i < CARD_MAX_NUM; ++i)
        {
            normalCards.cardsArray[i].spriteName = POKER_UNKNOW;
            checkedCards.cardsArray[i].spriteName = POKER_UNKNOW;
        }
        normalCards.Dismiss();
        checkedCards.Dismiss();

        if (this.category == CardsCategory.CAT_USER)
        {
            this.showHands.gameObject.SetActive(false);
            this.takenHands.gameObject.SetActive(false);
            foreach (UISprite card in checkedCards.cardsArray)
            {
                Transform t = card.transform;
                t.localPosition = Vector3.zero;
                t.localRotation = Common.Constants.Quaternion_zero;
            }
            foreach (UISprite card in normalCards.cardsArray)
            {
                Transform t = card.transform;
                t.localPosition = Vector3.zero;
                t.localRotation = Common.Constants.Quaternion_zero;
            }
        }
        this._cardIds = null;
    }

    //亮牌(比牌)
    public void CheckCards(string[] cardIds)
    {
        // Setting CardsIds first sorts the ids and, for the user, names the checked sprites before
        // they are shown.
        this.CardsIds = cardIds;
        UITweener tweener = null;
        if (this.category == CardsCategory.CAT_USER)
        {
            // finalPos is captured before takenHands is moved with MoveBy, so the first half of
            // the tween brings it back to this spot; finalPos2 is its parent's position 150 units
            // lower.
            Vector3 finalPos = takenHands.localPosition;
            Vector3 finalPos2 = GameUtils.MoveBy(takenHands.parent.localPosition, Vector3.down, 150);
            Vector3 originPos = GameUtils.MoveBy(takenHands, Vector3.down, 150);
            takenHands.gameObject.SetActive(true);
            tweener = TweenFunc.Begin(takenHands.gameObject, 0.5f, (float factor, bool isFinished) =>
            {
                float finalFactor = 0;
                // First half of the tween: factor 0.25 gives finalFactor 0.5. Each frame lerps
                // from the current position, so the motion slows as it nears finalPos and arrives
                // when finalFactor reaches 1.
                if (factor <= 0.5f)
                {
                    finalFactor = factor / 0.5f;

                    takenHands.localPosition = Vector3.Lerp(takenHands.localPosition, finalPos, finalFactor);
                }
                else
                {
                    // From 0.5 to 0.6 the hand stays pinned; from 0.6 to 1 its parent slides
                    // toward finalPos2, e.g. factor 0.8 gives finalFactor 0.5.
                    takenHands.localPosition = finalPos;

                    if (factor >= 0.6f)
                    {
                        finalFactor = (factor - 0.6f) / 0.4f;
                        takenHands.parent.localPosition = Vector3.Lerp(takenHands.parent.localPosition, finalPos2, finalFactor);
                    }
                }
                // When done, the hand is hidden, the revealed row appears and the parent is
                // shifted 150 units back up, the opposite of finalPos2's offset.
                if (isFinished)
                {
                    takenHands.gameObject.SetActive(false);
                    ShowCheckedCards();
                    GameUtils.MoveBy(takenHands.parent, Vector3.up, 150);
                }
            });
            // Runs after a 0.5 delay, the same length as the tween above, to play the flip with
            // the second hand effect.
            FrameDelayCall.AddTime(() =>
            {
                Quaternion quaternion = Quaternion.Euler(0, 0, 0);
                // handsFinalPos is read before showHands is moved 100 units down and to the left,
                // so the tween brings the hand back to it.
                Vector3 handsFinalPos = showHands.localPosition;
                Vector3 temp = GameUtils.MoveBy(showHands,
                    Vector3.Normalize(new Vector3(-1, -1, 0)), 100);
                showHands.gameObject.SetActive(true);

                // The container's rotation is cleared; card1 and card2 get fixed fan targets while
                // the third card keeps its place.
                Transform cards = checkedCards.cardsContainer.transform;
                cards.localRotation = quaternion;
                Quaternion finalRotation = Quaternion.Euler(0, 0, -20);

                Transform card1 = checkedCards.cardsArray[0].transform;
                Vector3 card1Pos = new Vector3(-45, -18.5f, 0);
                Quaternion card1Rotation = Quaternion.Euler(0, 0, 45);

                Transform card2 = checkedCards.cardsArray[1].transform;
                Vector3 card2Pos = new Vector3(-25, -5f, 0);
                Quaternion card2Rotation = Quaternion.Euler(0, 0, 25);

                tweener = TweenFunc.Begin(showHands.gameObject, 0.5f, (float factor, bool isFinished) =>
                {
                    float finalFactor = 0;
                    // In the first 60% the hand moves and turns toward -20 degrees while the
                    // container swings from 40 to -40 degrees along a sine curve: finalFactor 0
                    // gives 40, 0.5 gives about -16.6, 1 gives -40.
                    if (factor <= 0.6f)
                    {
                        finalFactor = factor / 0.6f;

                        showHands.localPosition = Vector3.Lerp(showHands.localPosition, handsFinalPos, finalFactor);
                        showHands.localRotation = Quaternion.Slerp(showHands.localRotation, finalRotation, finalFactor);

                        float angle = -80 * Mathf.Sin(finalFactor * Mathf.PI / 2) + 40;

                        cards.localRotation = Quaternion.Euler(0, 0, angle);
                    }
                    else
                    {
                        // After 60% the hand rests in place and tilts toward 6 degrees until 80%;
                        // past 70% the container settles at -20 degrees while card1 and card2
                        // spread to their fan spots, e.g. factor 0.85 gives finalFactor 0.5.
                        showHands.localPosition = handsFinalPos;
                        if (factor >= 0.6f && factor <= 0.8f)
                        {
                            showHands.localRotation = Quaternion.Slerp(showHands.localRotation, Quaternion.Euler(0, 0, 6), (factor - 0.6f) / 0.2f);
                        }
                        if (factor > 0.7f)
                        {
                            finalFactor = (factor - 0.7f) / 0.3f;
                            cards.localRotation = Quaternion.Slerp(cards.localRotation, finalRotation, finalFactor);

                            card1.localPosition = Vector3.Lerp(card1.localPosition, card1Pos, finalFactor);
                            card1.localRotation = Quaternion.Slerp(card1.localRotation, card1Rotation, finalFactor);

                            card2.localPosition = Vector3.Lerp(card2.localPosition, card2Pos, finalFactor);
                            card2.localRotation = Quaternion.Slerp(card2.localRotation, card2Rotation, finalFactor);
                        }
                    }
                    // The badge is shown only once the fan is laid out.
                    if (isFinished)
                    {
                        ShowPokerTypeIndicator();
                    }
                });
            }, 0.5f, null, false, false);
        }

        else if (this.category == CardsCategory.CAT_ENEMY)
        {
            // Enemy path: the normal cards slide onto the checked cards' transforms; their
            // starting transforms are saved so they can be put back.
            Vector3[] originCardsPos = new Vector3[CARD_MAX_NUM];
            Quaternion[] originCardsRot = new Quaternion[CARD_MAX_NUM];
            for (int i = 0; i < CARD_MAX_NUM; ++i)
            {
                Transform t = normalCards.cardsArray[i].transform;
                originCardsPos[i] = t.localPosition;
                originCardsRot[i] = t.localRotation;
            }

            tweener = TweenFunc.Begin(this.gameObject, 0.5f, (float factor, bool isFinished) =>
            {
                // At the end the checked row replaces the normal one and the normal sprites return
                // to their saved places, ready for the next time the normal row is shown.
                if (isFinished)
                {
                    //显示亮牌
                    ShowCheckedCards();

                    //还原进入之前的位置
                    for (int i = 0; i < CARD_MAX_NUM; ++i)
                    {
                        Transform t = normalCards.cardsArray[i].transform;
                        t.localPosition = originCardsPos[i];
                        t.localRotation = originCardsRot[i];
                    }
                }
                else
                {
                    for (int i = 0; i < CARD_MAX_NUM; ++i)
                    {
                        Transform normalCard = normalCards.cardsArray[i].transform;
                        Transform checkedCard = checkedCards.cardsArray[i].transform;
                        // Lerps from the saved start, not the current position, so the motion is
                        // linear in factor.
                        normalCard.localPosition = Vector3.Lerp(originCardsPos[i], checkedCard.localPosition, factor);
                        normalCard.localRotation = Quaternion.Lerp(originCardsRot[i], checkedCard.localRotation, factor);
                    }
                }
            });
        }
    }

    /// <summary>
    /// Only TYPE_BAOZI, TYPE_SHUNJIN, TYPE_JINHUA and TYPE_SHUNZI get a badge, a sound and, for the
    /// first two, the camera effect; no hand, high card and pair return early.
    /// </summary>
    private void ShowPokerTypeIndicator()
    {
        PokerTypes pokerType = this.PokerType;
        if (pokerType == PokerTypes.TYPE_NONE)
        {
            return;
        }

        if (pokerType == PokerTypes.TYPE_DANPAI || pokerType == PokerTypes.TYPE_DUIZI)
        {
            return;
        }

        // E.g. TYPE_JINHUA is 3, padded to 03, giving poker_type_03, or poker_type_03_simple when
        // the language is ZH_CN.
        string spriteName = "poker_type_" + ((int)pokerType).ToString().PadLeft(2, '0');
        if (Common.Language.ZH_CN.Equals(Localization.language))
        {
            spriteName += "_simple";
        }

        this.pokerType.spriteName = spriteName;
        this.pokerType.MakePixelPerfect();
        this.pokerType.gameObject.SetActive(true);

        Transform t = this.pokerType.transform;
        // The badge rises 100 units during the tween, then snaps back to fromPos and hides so the
        // next call starts from the same place.
        Vector3 fromPos = t.localPosition;
        Vector3 toPos = GameUtils.MoveBy(fromPos, Vector3.up, 100);

        TweenFunc.Begin(this.pokerType.gameObject, 1f, (float factor, bool isFinished) =>
        {
            t.localPosition = Vector3.Lerp(fromPos, toPos, factor);
            if (isFinished)
            {
                t.localPosition = fromPos;
                t.gameObject.SetActive(false);
            }
        });

        if (pokerType == PokerTypes.TYPE_BAOZI || pokerType == PokerTypes.TYPE_SHUNJIN)
        {
            ShowMagicPokerTypeEffect();
        }

        GameApplication.AudioController.PlayAudioEffect("GoodCards");
    }

    /// <summary>
    /// Turns camera3D on and schedules it off again after a 2f delay through FrameDelayCall.
    /// </summary>
    private void ShowMagicPokerTypeEffect()
    {
        camera3D.gameObject.SetActive(true);
        FrameDelayCall.AddTime(() =>
        {
            camera3D.gameObject.SetActive(false);
        }, 2f);
    }

    //亮牌(显示普通牌)
    public void ShowCards(string[] cardIds)
    {
        // Flips the hand face up in the normal row. The CardsIds setter runs first, so a null or
        // empty array stops here with only the stored ids changed.
        this.CardsIds = cardIds;
        if(CardsIds == null || CardsIds.Length <= 0){
            return;
        }

        UITweener tweener = null;
        Vector3 scaledVec = new Vector3(0, 1, 1);
        if (this.category == CardsCategory.CAT_USER)
        {
            // A user hand already showing its revealed row is left as it is.
            if (state == CardsState.STYLE_CHECKED)
            {
                return;
            }

            // Flip: the normal cards' x scale shrinks from 1 to 0; at that point the names are
            // copied from the checked sprites the setter just named, and Toggle reverses the tween
            // so the new faces widen back to full size. isToggled keeps the second finish from
            // toggling again.
            bool isToggled = false;
            tweener = TweenFunc.Begin(this.gameObject, 0.5f, (float factor, bool isFinished) =>
            {
                if (isFinished && !isToggled)
                {
                    for (int i = 0; i < CARD_MAX_NUM; ++i)
                    {
                        normalCards.cardsArray[i].spriteName = checkedCards.cardsArray[i].spriteName;
                    }
                    tweener.Toggle();
                    isToggled = true;
                }
                for (int i = 0; i < CARD_MAX_NUM; ++i)
                {
                    normalCards.cardsArray[i].transform.localScale = Vector3.Lerp(Vector3.one, scaledVec, factor);
                }
            });
        }
        else
        {
		
            // Enemy with the revealed row up: the checked sprites slide onto the normal row's
            // transforms, then the normal row is shown with the new names and the checked sprites
            // go back to their saved transforms.
            if (state == CardsState.STYLE_CHECKED)
            {
                Vector3[] originCardsPos = new Vector3[CARD_MAX_NUM];
                Quaternion[] originCardsRot = new Quaternion[CARD_MAX_NUM];
                for (int i = 0; i < CARD_MAX_NUM; ++i)
                {
                    Transform t = checkedCards.cardsArray[i].transform;
                    originCardsPos[i] = t.localPosition;
                    originCardsRot[i] = t.localRotation;
                }

                tweener = TweenFunc.Begin(this.gameObject, 0.3f, (float factor, bool isFinished) =>
                {
                    if (isFinished)
                    {
                        ShowNormalCards();
                        for (int i = 0; i < CARD_MAX_NUM; ++i)
                        {
                            // CardsIds already carries the gt_ prefix from the setter.
                            normalCards.cardsArray[i].spriteName = CardsIds[i];
                        }
                        //还原进入之前的位置
                        for (int i = 0; i < CARD_MAX_NUM; ++i)
                        {
                            Transform t = checkedCards.cardsArray[i].transform;
                            t.localPosition = originCardsPos[i];
                            t.localRotation = originCardsRot[i];
                        }
                    }
                    else
                    {
                        for (int i = 0; i < CARD_MAX_NUM; ++i)
                        {
                            Transform normalCard = normalCards.cardsArray[i].transform;
                            Transform checkedCard = checkedCards.cardsArray[i].transform;

						
                            checkedCard.localPosition = Vector3.Lerp(originCardsPos[i], normalCard.localPosition, factor);
                            checkedCard.localRotation = Quaternion.Lerp(originCardsRot[i], normalCard.localRotation, factor);
                        }
                    }
                });

            }
            else
            {
                // Same flip as the user path but shorter, with the flag starting true and cleared
                // after the single Toggle; the names come from CardsIds because the setter names
                // no enemy sprites.
                bool isToggled = true;
                tweener = TweenFunc.Begin(this.gameObject, 0.15f, (float factor, bool isFinished) =>
                {
                    if (isFinished && isToggled)
                    {
                        for (int i = 0; i < CARD_MAX_NUM; ++i)
                        {
                            normalCards.cardsArray[i].spriteName = CardsIds[i];
                        }
                        tweener.Toggle();
                        isToggled = false;
                    }
                    for (int i = 0; i < CARD_MAX_NUM; ++i)
                    {
                        normalCards.cardsArray[i].transform.localScale = Vector3.Lerp(Vector3.one, scaledVec, factor);
                    }
                });
            }
            // After a 0.35 delay the enemy widget gets a short emphasis: it moves 40 units along a
            // direction chosen from the seat of the InGamePlayerWidget above it and grows to 1.5
            // times its size, then is restored after a further 4f delay. Without such a parent
            // nothing happens.
            FrameDelayCall.AddTime(() =>
            {
                Vector3 originScale = Vector3.one;
                Vector3 originPos = this.transform.localPosition;
                InGamePlayerWidget ipw = this.transform.GetComponentInParent<InGamePlayerWidget>();
				if(ipw == null){
                    return;
                }

                // Seats the switch does not list keep Vector3.up.
                Vector3 dirMoveVec = Vector3.up;
                switch(ipw.Direction){
                case InGamePlayerWidget.PDirection.BOTTOM_LEFT:
                dirMoveVec = new Vector3(1, 1, 0);
                break;
                case InGamePlayerWidget.PDirection.BOTTOM_RIGHT:
                dirMoveVec = new Vector3(-1, 1, 0);
                break;
                case InGamePlayerWidget.PDirection.LEFT_TOP:
                dirMoveVec = new Vector3(1, -1, 0);
                break;
                case InGamePlayerWidget.PDirection.RIGHT_TOP:
                dirMoveVec = new Vector3(-1, -1, 0);
                break;
                }
                Vector3 targetPos = GameUtils.MoveBy(originPos, dirMoveVec, 40);

                Vector3 targetScale = new Vector3(1.5f, 1.5f, 1);
                tweener = TweenFunc.Begin(this.gameObject, 0.25f, (float factor, bool isFinished) =>
                {
                    this.transform.localPosition = Vector3.Lerp(originPos, targetPos, factor);
                    this.transform.localScale = Vector3.Lerp(originScale, targetScale, factor);
                    if (isFinished)
                    {
                        // The widget may be destroyed before the delayed restore runs; the null
                        // check and the catch stop that from throwing out of the call, and the
                        // catch logs it.
                        FrameDelayCall.AddTime(()=>{

                            try
                            {
                                if(this.transform == null){
                                    return;
                                }
                                this.transform.localScale = originScale;
                                this.transform.localPosition = originPos;
                        
                            }
                            catch
                            {
                                Debug.LogError("____________MissingReferenceException: The object of type 'CardsWidget' has been destroyed but you are still trying to access it.");
                            }


                        }, 4f, null, false, false);
                    }
                });
			

            }, 0.35f, null, false, false);
        }
    }

    /// <summary>
    /// Only the user's revealed hand folds; in any other category or state the call does nothing.
    /// One 0.5 tween on showHands plays the whole sequence and ends by showing the normal row card
    /// by card.
    /// </summary>
    public void FoldCards()
    {
        UITweener tweener = null;
        if (this.category == CardsCategory.CAT_USER)
        {
            if (this.state == CardsState.STYLE_CHECKED)
            {
                Vector3 originScale = showHands.localScale;
                Vector3 finalScale = Vector3.one;
                Vector3 originPos = showHands.localPosition;
                Vector3 finalPos = GameUtils.MoveBy(originPos, Vector3.down, 80);
                Vector3 finalPos2 = GameUtils.MoveBy(finalPos, Vector3.down, 100);

                tweener = TweenFunc.Begin(showHands.gameObject, 0.5f, (float factor, bool isFinished) =>
                {
                    float finalFactor = 0;
                    // From 0 to 0.2 the hand scales to unit size and drops 80 units.
                    if (factor <= 0.2f)
                    {
                        finalFactor = factor / 0.2f;
                        showHands.localScale = Vector3.Slerp(originScale, finalScale, finalFactor);
                        showHands.localPosition = Vector3.Slerp(originPos, finalPos, finalFactor);
                    }

                    Transform cards = checkedCards.cardsContainer.transform;

                    //paizhuan fanguo
                    if (factor > 0.25f && factor <= 0.55f)
                    {
                        // From 0.25 to 0.55 card1 and card2 close from the fan back to zero
                        // position and identity rotation; the third card was never moved.
                        finalFactor = (factor - 0.25f) / 0.3f;

                        Transform card1 = checkedCards.cardsArray[0].transform;
                        Transform card2 = checkedCards.cardsArray[1].transform;
                        card1.localPosition = Vector3.Slerp(card1.localPosition, Vector3.zero, finalFactor);
                        card1.localRotation = Quaternion.Slerp(card1.localRotation, QUATERNION_ZERO, finalFactor);

                        card2.localPosition = Vector3.Slerp(card2.localPosition, Vector3.zero, finalFactor);
                        card2.localRotation = Quaternion.Slerp(card2.localRotation, QUATERNION_ZERO, finalFactor);
                    }

                    // Past 0.65 the checked sprites take the normal sprites' names, the hand
                    // slides another 100 units down and regains its original scale, and each
                    // checked card moves in world space toward its normal partner. finalFactor is
                    // (factor - 0.6) / 0.35, so 0.65 gives about 0.14 and 0.95 gives 1; above that
                    // it passes 1, which Unity's Lerp and Slerp clamp.
                    if (factor > 0.65f)
                    {
                        for (int i = 0; i < CARD_MAX_NUM; ++i)
                        {
                            checkedCards.cardsArray[i].spriteName = normalCards.cardsArray[i].spriteName;
                        }

                        finalFactor = (factor - 0.6f) / 0.35f;
                        showHands.localPosition = Vector3.Slerp(showHands.localPosition, finalPos2, finalFactor);
                        showHands.localScale = Vector3.Lerp(showHands.localScale, originScale, finalFactor);

                        for (int i = 0; i < CARD_MAX_NUM; ++i)
                        {
                            Transform card = checkedCards.cardsArray[i].transform;
                            card.position = Vector3.Slerp(card.position, normalCards.cardsArray[i].transform.position, finalFactor);
                        }
                    }

                    // The first ShowNormalCards call hides the checked row; each call then
                    // activates one normal slot and repositions the grid. The hand effect is
                    // hidden and its transform restored for the next reveal.
                    if (isFinished)
                    {
                        ShowNormalCards(0);
                        ShowNormalCards(1);
                        ShowNormalCards(2);
                        showHands.gameObject.SetActive(false);
                        showHands.localPosition = originPos;
                        showHands.localScale = originScale;
                    }
                });
            }
        }
    }
}
