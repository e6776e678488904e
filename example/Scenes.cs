using UnityEngine;

/// <summary>
/// The scenes of the game, as the host registers them: each scene's root objects and only the values its jobs
/// need (the format is in the engine stand-in's Description.cs); the field filling makes the rest.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// Each line names an object, then after the colon its components and field values. Two spaces
	/// of indentation make a child of the line above. The raw string strips the closing quotes'
	/// indentation from every line, so only the spaces after the tabs count. A reference is @
	/// followed by a path from a root object, quoted when the path has a space. After a colon, a
	/// reference names a method, as btn_cancel's onClick does with the loginProgress's Close.
	/// </summary>
	public const string LoginScene = """
		"UI Root" : UIRoot SetupLocalization languages={res:English} curruntLanguage="English"
		  Camera : Camera UICamera
		    Panel : UIPanel tag="RootPanel"
		      LoginPanel : LoginManager supportedLoginType={LOGIN_GUEST, LOGIN_PLATFORM}
		        versionInfo : UILabel
		        btn_guest : UISprite BoxCollider LoginButton loginType=LOGIN_GUEST
		          label : UILabel text="Play as guest"
		        btn_sdk : UISprite BoxCollider LoginButton loginType=LOGIN_PLATFORM
		          label : UILabel text="Sign in"
		        loginProgress : UIPanel TipsLoading inactive
		          degreeLabel : UILabel
		          btn_cancel : UISprite BoxCollider UIButton onClick={@"UI Root/Camera/Panel/LoginPanel/loginProgress:Close"}
		""";

	/// <summary>
	/// Each room tile repeats the same children. roomWidgeList names all four tiles by path, so a
	/// tile added or renamed here needs its entry there too. Likewise the tabs' content and
	/// onSelectTab, the selectors' selectedItem and every onClick name objects by path, so they
	/// must follow any rename of what they point at.
	/// </summary>
	public const string HallScene = """
		"UI Root" : UIRoot
		  Camera : Camera UICamera
		    Panel : UIPanel tag="RootPanel"
		      Hall : HallManager
		        header
		          playerName : UILabel
		          playweAvatar : UITexture
		          playerGolds : UILabel
		          playerLevel : UILabel
		          vipIcon : UISprite spriteName="icon_vip"
		        bottomBarBg : UISprite
		        bottomBar : UIGrid BotomBarAdaptor background=@"UI Root/Camera/Panel/Hall/bottomBarBg" btnContainer=@"UI Root/Camera/Panel/Hall/bottomBar" buttons={}
		          setting : UISprite BoxCollider UIEventListener
		          store : UISprite BoxCollider UIEventListener
		          vip : UISprite BoxCollider UIEventListener
		          task : UISprite BoxCollider UIEventListener UIButton Animation m_ClipNames={"Anim_Task"} m_Clips={res:Anim_Task}
		          userInfo : UISprite BoxCollider UIEventListener
		          giftBag : UISprite BoxCollider UIEventListener UIButton spriteName="btn_lvl_bonus"
		          rankingList : UISprite BoxCollider UIEventListener
		          roulette : UISprite BoxCollider UIEventListener
		          slots : UISprite BoxCollider UIEventListener
		          ladder : UISprite BoxCollider UIEventListener
		          startGame : UISprite BoxCollider UIEventListener
		          friendPanel : UISprite BoxCollider UIEventListener
		          emailPanel : UISprite BoxCollider UIEventListener
		            newMailHint : UISprite inactive spriteName="icon_new_mail"
		          helpPanel : UISprite BoxCollider UIEventListener
		          matchInfo : UISprite BoxCollider UIEventListener
		        dailyBonus : UIPanel DailyBonusFrame inactive
		          vipSelection : UISprite
		          vipBonusDesc : UILabel
		          generalBonusDesc : UILabel
		          btn_accept : UISprite BoxCollider UIButton onClick={@"UI Root/Camera/Panel/Hall/dailyBonus:AcceptBonus"}
		          btn_close : UISprite BoxCollider UIButton onClick={@"UI Root/Camera/Panel/Hall/dailyBonus:Dismiss"}
		        obtainGoldAnim : UIPanel ObtainBonusAnim inactive panel=@"UI Root/Camera/Panel/Hall/obtainGoldAnim"
		          goldDesc : UILabel
		        mailController : MailController mailToReply=null mailIcon=@"UI Root/Camera/Panel/Hall/bottomBar/emailPanel" newMailHint=@"UI Root/Camera/Panel/Hall/bottomBar/emailPanel/newMailHint"
		          mailPanel : UIPanel inactive
		            tabs : SelectorWidget selectedItem=@"UI Root/Camera/Panel/Hall/mailController/mailPanel/tabs/tab_mails"
		              tab_mails : BoxCollider SelectorItem isChange=true index=0 content=@"UI Root/Camera/Panel/Hall/mailController/mailPanel/listPage" onSelectTab=@"UI Root/Camera/Panel/Hall/mailController:OnSelectViewMailTab"
		                title : UILabel text="Mails"
		                sprite : UISprite
		              tab_send : BoxCollider SelectorItem isChange=true index=1 content=@"UI Root/Camera/Panel/Hall/mailController/mailPanel/sendPage" onSelectTab=@"UI Root/Camera/Panel/Hall/mailController/mailPanel/sendPage:OnShowSendPage"
		                title : UILabel text="Write"
		                sprite : UISprite
		            listPage
		              mailContainer : UIGrid
		              noMailHint : UILabel inactive text="You have no mail."
		              mailViewer : MailViewPage inactive mailController=@"UI Root/Camera/Panel/Hall/mailController"
		                senderAvatar : UITexture
		                senderName : UILabel
		                mailTitle : UILabel
		                senderDate : UILabel
		                senderTime : UILabel
		                mailContent : UILabel
		                mailGolds : UILabel
		                acceptBtn : UISprite BoxCollider UIButton onClick={@"UI Root/Camera/Panel/Hall/mailController/mailPanel/listPage/mailViewer:AcceptGolds"}
		                replyBtn : UISprite BoxCollider UIButton onClick={@"UI Root/Camera/Panel/Hall/mailController/mailPanel/listPage/mailViewer:Replay"}
		                btn_back : UISprite BoxCollider UIButton onClick={@"UI Root/Camera/Panel/Hall/mailController/mailPanel/listPage/mailViewer:BackToMailLIst"}
		                btn_delete : UISprite BoxCollider UIButton onClick={@"UI Root/Camera/Panel/Hall/mailController/mailPanel/listPage/mailViewer:DeleteMail"}
		            sendPage : MailSendPage mailCtrl=@"UI Root/Camera/Panel/Hall/mailController"
		              noReceiverHint : UILabel inactive text="Add a friend to write to."
		              receiverInfo : UISprite BoxCollider UIButton onClick={@"UI Root/Camera/Panel/Hall/mailController/mailPanel/sendPage:ShowReceiverChooser"}
		                toAvatar : UITexture
		                toName : UILabel
		              receiverChooser inactive
		                receiverList : UIGrid
		                btn_close : UISprite BoxCollider UIButton onClick={@"UI Root/Camera/Panel/Hall/mailController/mailPanel/sendPage:CloseReceiverChooser"}
		              title : UIInput BoxCollider
		                label : UILabel text="Title"
		              content : UIInput BoxCollider
		                label : UILabel text="Message"
		              sendBtn : UISprite BoxCollider UIButton onClick={@"UI Root/Camera/Panel/Hall/mailController/mailPanel/sendPage:SendMail"}
		              loading : WhirlyProgress
		            loadingProgress : WhirlyProgress
		            enditObj : UISprite BoxCollider UIButton onClick={@"UI Root/Camera/Panel/Hall/mailController:EditMails"}
		            btn_close : UISprite BoxCollider UIButton onClick={@"UI Root/Camera/Panel/Hall/mailController:Dismiss"}
		        rooms : RoomController roomWidgeList={@"UI Root/Camera/Panel/Hall/rooms/tradRoomList/room1", @"UI Root/Camera/Panel/Hall/rooms/tradRoomList/room2", @"UI Root/Camera/Panel/Hall/rooms/tradRoomList/room3", @"UI Root/Camera/Panel/Hall/rooms/tradRoomList/room4"} bottomBar=@"UI Root/Camera/Panel/Hall/bottomBar"
		          roomSelector : SelectorWidget switchStyle=Custom customSwitch=@"UI Root/Camera/Panel/Hall/rooms:DoSwitching" selectedItem=@"UI Root/Camera/Panel/Hall/rooms/roomSelector/traditional"
		            traditional : BoxCollider SelectorItem isChange=true index=0
		              title : UILabel text="Rooms"
		            recommended : BoxCollider SelectorItem isChange=true index=1
		              title : UILabel text="Recommended"
		          tradRoomContent
		            tradBgTable : UISprite
		          scrollView : UIScrollView
		          recrRoomContent inactive
		            fastStart : UISprite BoxCollider UIButton onClick={@"UI Root/Camera/Panel/Hall/rooms/roomSelector/recommended:SetRoomList"}
		              label : UILabel text="Play now"
		          tradRoomList : UIGrid
		            room1 : UISprite BoxCollider RoomWidget lineHeads=[6]
		              baseAnte : UILabel
		              competion_tag : UISprite inactive spriteName="icon_match"
		              goldsLimit : UILabel
		              hotObj inactive
		              lineHeads0 : UISprite type=Filled
		              lineHeads1 : UISprite type=Filled
		              lineHeads2 : UISprite type=Filled
		              lineHeads3 : UISprite type=Filled
		              lineHeads4 : UISprite type=Filled
		              lineHeads5 : UISprite type=Filled
		            room2 : UISprite BoxCollider RoomWidget lineHeads=[6]
		              baseAnte : UILabel
		              competion_tag : UISprite inactive spriteName="icon_match"
		              goldsLimit : UILabel
		              hotObj inactive
		              lineHeads0 : UISprite type=Filled
		              lineHeads1 : UISprite type=Filled
		              lineHeads2 : UISprite type=Filled
		              lineHeads3 : UISprite type=Filled
		              lineHeads4 : UISprite type=Filled
		              lineHeads5 : UISprite type=Filled
		            room3 : UISprite BoxCollider RoomWidget lineHeads=[6]
		              baseAnte : UILabel
		              competion_tag : UISprite inactive spriteName="icon_match"
		              goldsLimit : UILabel
		              hotObj inactive
		              lineHeads0 : UISprite type=Filled
		              lineHeads1 : UISprite type=Filled
		              lineHeads2 : UISprite type=Filled
		              lineHeads3 : UISprite type=Filled
		              lineHeads4 : UISprite type=Filled
		              lineHeads5 : UISprite type=Filled
		            room4 : UISprite BoxCollider RoomWidget lineHeads=[6]
		              baseAnte : UILabel
		              competion_tag : UISprite inactive spriteName="icon_match"
		              goldsLimit : UILabel
		              hotObj inactive
		              lineHeads0 : UISprite type=Filled
		              lineHeads1 : UISprite type=Filled
		              lineHeads2 : UISprite type=Filled
		              lineHeads3 : UISprite type=Filled
		              lineHeads4 : UISprite type=Filled
		              lineHeads5 : UISprite type=Filled
		""";

	// Loaded additively over the hall, whose root panel stays the RootPanel.
	public const string LoadingScene = """
		"Loading Root" : UIRoot
		  Camera : Camera UICamera
		    Panel : UIPanel
		      Loading : LoadingScene loading=@"Loading Root/Camera/Panel/Loading/loading" picWall=(gameObject=@"Loading Root/Camera/Panel/Loading/picWall", pic=@"Loading Root/Camera/Panel/Loading/picWall/pic", name=@"Loading Root/Camera/Panel/Loading/picWall/name", golds=@"Loading Root/Camera/Panel/Loading/picWall/golds") reconnHint=@"Loading Root/Camera/Panel/Loading/reconnHint"
		        loading : UIPanel TipsLoading degreeLabel=@"Loading Root/Camera/Panel/Loading/loading/degree"
		          degree : UILabel
		        picWall inactive
		          pic : UITexture
		          name : UILabel
		          golds : UILabel
		        reconnHint : UILabel inactive
		""";

	// The table: seat0 is the player's own, seat1..seat4 the others clockwise (the same seat, five times).
	const string G = "\"UI Root/Camera/Panel";
	const string Seat = """
		      seatN : InGamePlayerWidget bettor=(bettorStub=@S/jettons/stub", jettonsPool=@S/jettons/pool") playerInfoWidget=(parent=@S/name", playerName=@S/name", playerGolds=@S/golds", playerPic=@S/avatar", vipIndicator=@S/vip", lucky=@S/lucky", bad_lucky=@S/bad_lucky") cardsSet=@S/cards" anteCounter=@S/bet/anteCounter" actMessager=@S/hint" actionObj=@S/action" actionLabel=@S/action/label" bankerIndicator=@S/banker" cardIndicator=@S/badge" chatBox=@S/chat" callChips=@S/callChips" disableShadow=@S/shadow"
		        name : UILabel AutoScrollingLabel
		        golds : UILabel AutoScrollingLabel
		        avatar : UITexture BoxCollider UIButton onClick={@W:ShowPlayerInfoDefail"}
		        vip : UISprite inactive
		        lucky : UILabel inactive
		        bad_lucky : UILabel inactive
		        banker : UISprite spriteName="icon_banker" inactive
		        badge : UISprite inactive
		        shadow inactive
		        cards : CardsWidget normalCards=(cardsContainer=@S/cards/normal", cardsArray={@S/cards/normal/c0", @S/cards/normal/c1", @S/cards/normal/c2"}) checkedCards=(cardsContainer=@S/cards/checked", cardsArray={@S/cards/checked/c0", @S/cards/checked/c1", @S/cards/checked/c2"}) takenHands=@S/cards/takenHands" showHands=@S/cards/showHands" pokerType=@S/cards/pokerType" camera3D=@S/cards/camera3D"
		          normal
		            c0 : UISprite
		            c1 : UISprite
		            c2 : UISprite
		          checked
		            c0 : UISprite
		            c1 : UISprite
		            c2 : UISprite
		          takenHands inactive
		          showHands inactive
		          pokerType : UISprite inactive
		          camera3D : Camera inactive
		        tap : BoxCollider UIEventTrigger onDoubleClick={TAP}
		        jettons
		          stub : UISprite inactive
		          pool : UIWidget width=120 height=60
		        bet inactive
		          anteCounter : UILabel
		        action inactive
		          label : UILabel
		        hint : UILabel inactive
		        chat : UILabel inactive
		        callChips : UILabel inactive
		        prop : UISprite BoxCollider GameProp UIButton player=@W" props={@S/prop/flower", @S/prop/egg", @S/prop/slipper", @S/prop/cigar"} propAnim=@G/propAnim"
		          flower : UISprite BoxCollider GamePropItem gameProp=@S/prop" category=PROP_FLOWER
		          egg : UISprite BoxCollider GamePropItem gameProp=@S/prop" category=PROP_EGG
		          slipper : UISprite BoxCollider GamePropItem gameProp=@S/prop" category=PROP_SLIPPER
		          cigar : UISprite BoxCollider GamePropItem gameProp=@S/prop" category=PROP_CIGAR
		        compIndicator : CompIndicator
		          vsIndicator : UISprite UISpriteAnimation inactive

		""";

	/// <summary>
	/// Five copies, seat0 to seat4, matching the five entries of playerWidgets in GameScene.
	/// </summary>
	static string Seats()
	{
		// The order of the replacements matters. TAP's replacement text itself holds @G/, so @G/
		// is replaced after TAP. Seat 0's TAP becomes @"UI
		// Root/Camera/Panel/Game:DoubleClickToCheckCard". Seat 3's TAP passes its own path, as an
		// escaped quoted argument, to DoubleClickToCompCard.
		string seats = "";
		// a double tap on the own cards sees them, on an opponent's asks him for a sideshow
		for (int i = 0; i < 5; i++) seats += Seat.Replace("seatN", "seat" + i).Replace("TAP", i == 0 ? "@G/Game:DoubleClickToCheckCard\"" : "@G/Game:DoubleClickToCompCard(@\\\"UI Root/Camera/Panel/seat" + i + "\\\")\"").Replace("@S/", "@" + G + "/seat" + i + "/").Replace("@W", "@" + G + "/seat" + i).Replace("@G/", "@" + G + "/");
		return seats;
	}

	// A row of the last round's record (the recorder finds Name, Avatar and PokerType's three cards by name).
	const string Row = """
		            rN : UISprite
		              Name : UILabel
		              Avatar : UITexture
		              PokerType
		                c0 : UISprite
		                c1 : UISprite
		                c2 : UISprite

		""";

	/// <summary>
	/// Five rows, r0 to r4, with the count and names that pokerRecorder's pokerObjs list. Twelve
	/// spaces nest each row under rows : UIGrid, and the trailing empty line ends each row with a
	/// newline.
	/// </summary>
	static string Rows()
	{
		string rows = "";
		for (int i = 0; i < 5; i++) rows += Row.Replace("rN", "r" + i);
		return rows;
	}

	public static readonly string GameScene = """
		"UI Root" : UIRoot
		  Camera : Camera UICamera
		    Panel : UIPanel tag="RootPanel"
		      Game : InGameScreen playerWidgets={@G/seat0", @G/seat1", @G/seat2", @G/seat3", @G/seat4"} dealer=@G/Dealer" showCardBtn=@G/btn_see" requestCompare=@G/requestCompare"
		""".Replace("@G/", "@" + G + "/") + "\n" + Seats() + ("""
		      Dealer : Dealer anteCounter=@G/Dealer/pot/anteCounter" chipsCount=@G/Dealer/pot/chipsCount" chipsBG=@G/Dealer/pot/chipsBG" bezierAnchors={@G/Dealer/anchors/a0", @G/Dealer/anchors/a1", @G/Dealer/anchors/a2", @G/Dealer/anchors/a3", @G/Dealer/anchors/a4"} spot=@G/Dealer/spot" pokerRecorder=@G/Dealer/pokerRecorder" iconAll=@G/Dealer/allin/all" iconIn=@G/Dealer/allin/in" shuffleAnim=@G/Dealer/shuffle" ticker=@G/Dealer/ticker" gameCountDown=@G/Dealer/countdown" compareAnim=@G/Dealer/compare" winAnim=@G/Dealer/winAnim" winPokerType=@G/Dealer/winPokerType" winJackPot=@G/Dealer/winJackPot" actionHint=(gameObject=@G/Dealer/actionHint", content=@G/Dealer/actionHint/content") flyChips=@G/Dealer/flyChips" broadcaster=@G/Dealer/broadcaster" allinObj=@G/Dealer/allin" bAnteLabel=@G/Dealer/limits/boot" mAnteLabel=@G/Dealer/limits/blindLimit" potLimitLabel=@G/Dealer/limits/potLimit" tableName=@G/Dealer/limits/boot" msgPerson=@G/Dealer/board/from" boardContent=@G/Dealer/board/content" jackpotLabel=@G/Dealer/jackpot"
		        broadcaster : UILabel inactive
		        limits
		          boot : UILabel
		          blindLimit : UILabel
		          potLimit : UILabel
		        board
		          from : UILabel
		          content : UILabel
		        jackpot : UILabel inactive
		        pot inactive
		          anteCounter : UIPanel TicketDigits panel=@G/Dealer/pot/anteCounter" grid=@G/Dealer/pot/anteCounter/grid"
		            grid : UIGrid
		              digit : RollingDigit
		          chipsCount : UILabel
		          chipsBG : UISprite
		        flyChips : UILabel inactive
		        allin inactive
		          all
		          in
		        anchors inactive
		          a0
		          a1
		          a2
		          a3
		          a4
		        spot inactive
		        pokerRecorder : PokerRecorder BoxCollider UIButton title=@G/Dealer/pokerRecorder/title" container=@G/Dealer/pokerRecorder/rows" pokerObjs={@G/Dealer/pokerRecorder/rows/r0", @G/Dealer/pokerRecorder/rows/r1", @G/Dealer/pokerRecorder/rows/r2", @G/Dealer/pokerRecorder/rows/r3", @G/Dealer/pokerRecorder/rows/r4"} onClick={@G/Dealer/pokerRecorder:Dismiss"}
		          title
		          rows : UIGrid
		""" + "\n" + Rows() + """
		        shuffle : ShuffleAnim dealer=@G/Dealer" cardsHeap=@G/Dealer/shuffle/heap" cardProto=@G/Dealer/shuffle/card"
		          heap : UISprite inactive
		          card : UISprite spriteName="poker_unknow" inactive
		        ticker : GameTicker ticketSprite=@G/Dealer/ticker/time" inactive
		          time : UISprite
		        countdown : GameStartCountDown countNum=@G/Dealer/countdown/seconds" inactive
		          seconds : UILabel
		          countProgress : UISprite
		          countProgress2 : UISprite
		          startHint : UISprite inactive
		          background : UISprite
		        compare : UIPanel CompAnim defeatEffect=@G/Dealer/compare/effect" toPlayer=@G/Dealer/compare/toPlayer" inactive
		          fromPlayer : UITexture Animation
		          toPlayer : UIGrid Animation
		            p1 : UITexture
		            p2 : UITexture
		            p3 : UITexture
		            p4 : UITexture
		          effect : UISprite CardEffect framesPerSecond=10 atlas=res:Atlas/CompEffects
		          movingRays : MovingRays maxRays=1
		          vsIcon : UITexture inactive
		          vsBg
		          fromPlayerName : UILabel inactive
		          toPlayerName : UILabel inactive
		          background inactive
		        winAnim inactive
		          Inner_light : UISprite
		          Outer_light : UISprite
		          border : UISprite
		          Win_Num : UILabel
		        winPokerType : UITexture inactive
		        winJackPot inactive
		          Jackpot_num : UILabel
		          JackpotMiddlePos
		        actionHint inactive
		          content : UILabel
		      requestCompare : RequestCompare inactive
		        DESClabel : UILabel
		        btn_ok : UISprite BoxCollider UIButton onClick={@G/requestCompare:OkClick"}
		        btn_cancel : UISprite BoxCollider UIButton onClick={@G/requestCompare:CancelClick"}
		      btn_see : UISprite BoxCollider UIButton onClick={@G/Game:MiddleDoubleClickToCheckCard"} inactive
		        Label : UILabel text="SEE"
		      chips : ShowChipsManager minusChipsObj=@G/chips/minus" addChipsObj=@G/chips/add" chipsNumLabel=@G/chips/stake"
		        minus : UISprite BoxCollider UIButton onClick={@G/chips:MinusChipsClick"}
		          Label : UILabel text="-"
		        stake : UILabel
		        add : UISprite BoxCollider UIButton onClick={@G/chips:AddChipsClick"}
		          Label : UILabel text="+"
		      OptButtons
		        btn_chaal : UISprite BoxCollider OptButton action=ACT_CALL
		          Label : UILabel text="BLIND"
		        btn_show : UISprite BoxCollider OptButton action=ACT_COMPARE
		          Label : UILabel text="SIDE SHOW"
		        btn_pack : UISprite BoxCollider OptButton action=ACT_FOLD
		          Label : UILabel text="PACK"
		        btn_allin : UISprite BoxCollider OptButton action=ACT_ALL_IN
		          Label : UILabel text="ALL IN"
		        All-inBg : UISprite
		        btn_autoCall : UISprite BoxCollider OptButton UIToggle action=ACT_AUTO_CALL onChange={@G/Game:OnAutoCall(@\"UI Root/Camera/Panel/OptButtons/btn_autoCall:value\")"}
		          Label : UILabel text="AUTO CHAAL"
		      propAnim : UISprite GamePropAnim atlas=res:Atlas/Props inactive
		      btn_music : UISprite BoxCollider UIToggle InGameListener action=MUTE_MUSIC
		      btn_effects : UISprite BoxCollider UIToggle InGameListener action=MUTE_AUDIO_EFFECT
		      Jackpot : JackpotPercentAnimation
		        percentLabel : UILabel
		      btn_store : UISprite BoxCollider InGameListener action=SHOW_STORE
		      btn_setting : UISprite BoxCollider InGameListener action=SHOW_SETTING
		      btn_competition : UISprite BoxCollider InGameListener action=SHOW_COMPETION_PANEL
		      btn_jackpot : UISprite BoxCollider InGameListener action=SHOW_JACKPOT_INTRODUCTION_PANEEL
		      btn_pokerIntro : UISprite BoxCollider InGameListener action=SHOW_POKER_INTRO pokerIntro=@G/pokerIntro"
		      pokerIntro : PokerIntro pokersContainer=@G/pokerIntro/pokers"
		        pokers : BoxCollider UIButton onClick={@G/pokerIntro:Close"} inactive
		          trail : UILabel text="Trail"
		          pureSequence : UILabel text="Pure sequence"
		          sequence : UILabel text="Sequence"
		          color : UILabel text="Color"
		          pair : UILabel text="Pair"
		          highCard : UILabel text="High card"
		      btn_emoji : UISprite BoxCollider InGameListener action=SEND_EMOJI expressionChosser=@G/expressions" emojiContainer=@G/expressions/emojis/list" expressionContainer=@G/expressions/faces/list"
		      btn_chat : UISprite BoxCollider InGameListener action=SEND_MESSAGE messagesChooser=@G/messages" messagesLayout=@G/messages/list"
		      btn_speaker : UISprite BoxCollider InGameListener action=SHOW_SPEAKER_CHAT speakerChatPanel=@G/SpeakerChat"
		      btn_switch : UISprite BoxCollider InGameListener action=SWITCH_TABLE
		      btn_lastRound : UISprite BoxCollider InGameListener action=SHOW_LAST_ROUND_POKER pokerRec=@G/Dealer/pokerRecorder"
		      expressions inactive
		        emojis : UIScrollView
		          list : UITable
		        faces : UIScrollView
		          list : UITable
		        selector : SelectorWidget
		      messages inactive
		        list : UITable
		      SpeakerChat : SpeakerChat speakerCount=@G/SpeakerChat/count" inputMessage=@G/SpeakerChat/input" chatList=@G/SpeakerChat/list" inactive
		        count : UILabel
		        input : UILabel UIInput BoxCollider
		        list : UILabel UITextList
		        btn_send : UISprite BoxCollider UIButton onClick={@G/SpeakerChat:SendSpeakerMessage(@\"UI Root/Camera/Panel/SpeakerChat/input:value\")"}
		        btn_close : UISprite BoxCollider UIButton onClick={@G/SpeakerChat:Close"}
		      touch : ParticleSystem SimpleTouchDetector touchParticle=@G/touch"
		""").Replace("@G", "@" + G);

	/// <summary>
	/// These are the names the scenes are loaded by. Calls.Components loads "Components"
	/// additively, so that name must stay in step with this one.
	/// </summary>
	public static void Register()
	{
		Host.RegisterScene("LoginScene", LoginScene);
		Host.RegisterScene("HallScene", HallScene);
		Host.RegisterScene("LoadingScene", LoadingScene);
		Host.RegisterScene("GameScene", GameScene);
		Host.RegisterScene("Components", Calls.ComponentsScene);
	}
}
