using UnityEngine;

/// <summary>
/// The scenes of the game, as the host registers them: each scene's root objects and only the values its jobs
/// need (the format is in the engine stand-in's Description.cs); the field filling makes the rest.
/// </summary>
public static class Scenes
{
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
		      Loading : LoadingScene
		""";

	public const string GameScene = """
		"UI Root" : UIRoot
		  Camera : Camera UICamera
		    Panel : UIPanel tag="RootPanel"
		      Game : InGameScreen playerWidgets=[5]
		      Jackpot : JackpotPercentAnimation
		""";

	public static void Register()
	{
		Host.RegisterScene("LoginScene", LoginScene);
		Host.RegisterScene("HallScene", HallScene);
		Host.RegisterScene("LoadingScene", LoadingScene);
		Host.RegisterScene("GameScene", GameScene);
		Host.RegisterScene("Components", Calls.ComponentsScene);
	}
}
