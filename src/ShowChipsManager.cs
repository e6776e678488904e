/*
 * Drives the raise-amount widget: a minus button, an add button, a background and a label showing
 * the chosen bet. SetCurrentGolds starts the amount at the shared currentCallGolds, after which
 * the add and minus clicks double or halve selfCallGolds and toggle which button can be pressed.
 * Other code reaches the live instance through the static onlyOne, which Awake sets and OnDestroy
 * clears.
 */
using UnityEngine;

public class ShowChipsManager : MonoBehaviour {
	
	public UISprite minusChipsObj;

	public UISprite addChipsObj;

	public UISprite chipsBGObj;

	public UILabel chipsNumLabel;

	//上一个操作者，当前下注额
	public static long currentCallGolds=0;
	//当前用户自己下注额
	public static long selfCallGolds=0;
	

	Color showCr=new Color((float)1.0,(float)1.0,(float)1.0);
	Color hideCr=new Color((float)(103.0/255.0),(float)(43.0/255.0),(float)(49.0/255.0));

	Color hideLabelCr=new Color((float)(166.0/255.0),(float)(166.0/255.0),(float)(166.0/255.0));

	public static ShowChipsManager onlyOne=null;
	
	void Awake()
	{	
		
		onlyOne=this;
	}
	
	
	// Use this for initialization
	void Start () {
	
		HideAddChips ();

	}

	void OnDestroy()
	{
		onlyOne=null;
	}


	/// <summary>
	/// Enables or disables both button colliders together, tints all three sprites with the given
	/// color, and resets the label to 0.
	/// </summary>
	void  SetAddChips(Color cr,bool isShow=true)
	{
		BoxCollider minusBox=minusChipsObj.GetComponent<BoxCollider>();
		
		BoxCollider addBox=addChipsObj.GetComponent<BoxCollider>();

		
		minusBox.enabled=isShow;
		
		addBox.enabled=isShow;
			


		if(isShow)
		{
			chipsNumLabel.color=showCr;
			
		}
		else
		{
			chipsNumLabel.color=hideLabelCr;
		}
		

		minusChipsObj.color = cr;
		
		addChipsObj.color = cr;
		
		chipsBGObj.color = cr;

		//重置为0
		setChangeGolds (0);
	}

	
	void  SetShowMinusBox(bool isCanUser =true)
	{

		BoxCollider minusBox=minusChipsObj.GetComponent<BoxCollider>();

		minusBox.enabled=isCanUser;
		
		if(isCanUser)
		{
			minusChipsObj.color = showCr;
		}
		else
		{
			minusChipsObj.color=hideCr;
		}
	}

	

	void  SetShowAddBox(bool isCanUser =true)
	{
		BoxCollider addBox=addChipsObj.GetComponent<BoxCollider>();
		
		addBox.enabled=isCanUser;
		
		if(isCanUser)
		{
			addChipsObj.color = showCr;
		}
		else
		{
			addChipsObj.color=hideCr;
		}
	}


	void ShowAddChips()
	{
		SetAddChips (showCr);
	}

	public void HideAddChips()
	{
		Debug.LogError ("__________showChipsManager_____hide");
		SetAddChips (hideCr,false);
	}

	public void SetCurrentGolds()
	{

		Debug.LogError ("__________showChipsManager_____Show");
		//当选择看牌后radio显示出来

		ShowAddChips ();

		//-------每次显示都从最低的开始-------
		selfCallGolds = currentCallGolds ;
		setChangeGolds (selfCallGolds);

		//初始状态下 minus自动隐藏
		SetShowMinusBox (false);


		//add是否自动隐藏判断
		InGamePlayerWidget playerWidget=GameApplication.sInGameScreen.playerWidgets[0];

		//计算比较liang
		long temBlind=InGameScreen.blindMaxAnte;
		// With blindMaxAnte at 100 the cap is 100, or 200 once the local player has checked their
		// card; a starting amount at or above the cap disables add.
		if(playerWidget.HasCheckedCard)
		{
			temBlind=InGameScreen.blindMaxAnte*2;
		}

		//自动隐藏
		if (selfCallGolds>=temBlind) {

			SetShowAddBox(false);
		}

		//自己的资金不够直接隐藏
		if (PlayerManager.PlayerInfo.Golds<(selfCallGolds*2)) 
		{
			// Add is also disabled when the player's gold could not cover double the amount, for
			// example 150 gold against an amount of 100.
			SetShowAddBox(false);
		}



	}


	public void MinusChipsClick()
	{
		// Integer halving; after one add click the value is even, so 50 doubled to 100 halves back
		// to 50.
		selfCallGolds=selfCallGolds/2;
		//判断那个可以能点
		SetShowMinusBox (false);

		SetShowAddBox (true);

		//显示筹码数字
		setChangeGolds (selfCallGolds);
		
	}

	public void AddChipsClick()
	{
		//先翻倍
		selfCallGolds=selfCallGolds*2;
		//判断那个可以被点击
		SetShowMinusBox (true);
		
		SetShowAddBox (false);

		//显示筹码数字
		setChangeGolds (selfCallGolds);

	}


	

	void  setChangeGolds( long callGolds)
	{
		//数字
		chipsNumLabel.text = callGolds.ToString ();
		
	}

	public void SetSeeCard()
	{
		//用来直视显示，翻倍查看多少筹码
		currentCallGolds = currentCallGolds * 2;
		//显示
		chipsNumLabel.text=currentCallGolds.ToString ();

	}
	

	// Update is called once per frame
	void Update () {
	
	}

}
