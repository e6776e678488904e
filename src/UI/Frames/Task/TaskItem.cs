/*
 * Displays one task row from its bound TaskBean and routes its button either to claiming the
 * reward or to going to play, through the owning TaskFrame.
 */
using UnityEngine;

public class TaskItem : MonoBehaviour {

	private const string TASK_ICON_REFIX = "icon_tast_cat_";

	private TaskFrame.TaskBean mTaskData = null;

	public TaskFrame taskFrame = null;

	public UISprite taskIcon;

	public UISprite bonusIcon;

	public UILabel taskTitle;

	public UILabel taskDesc;

	public UIButton goAheadTask;

	public UILabel actionDesc;

	public UILabel progressLabel;

	public UISprite progressSprite;

	/// <summary>
	/// Assigning a bean redraws the whole row, which is how TaskFrame refreshes rows.
	/// </summary>
	public TaskFrame.TaskBean TaskData
	{
		set
		{
			mTaskData = value;
			SetupItem();
		}
		get
		{
			return mTaskData;
		}
	}

	private void SetupItem()
	{
		if(mTaskData == null)
			return;
		
		taskIcon.spriteName = TASK_ICON_REFIX + mTaskData.taskCategory;
		taskIcon.MakePixelPerfect();
		bonusIcon.spriteName = (TaskData.awardType == 0) ? "img_chip" : "img_star";
		taskTitle.text = mTaskData.title;
		taskDesc.text = mTaskData.description;

		// The clamp writes into the bean itself, which is shared with TaskFrame's static list; 3
		// of 10 gives the label "3/10" and a fill of 0.3.
		if(mTaskData.curScore > mTaskData.targetScore)
			mTaskData.curScore = mTaskData.targetScore;
		progressLabel.text = mTaskData.curScore + "/" + mTaskData.targetScore;
		progressSprite.fillAmount = (float)mTaskData.curScore / mTaskData.targetScore;

		if(mTaskData.IsDone)
		{
			if(mTaskData.HasAcceptedAward)
			{
				// A claimed task's button collider is disabled so it takes no more clicks.
				BoxCollider boxCollider = goAheadTask.GetComponent<BoxCollider>();
				if (boxCollider != null)
				{
					boxCollider.enabled = false;
				}
				actionDesc.text = Localization.Get("task_accepted");
				actionDesc.color = Color.gray;
			}
			else
			{
				actionDesc.text = Localization.Get("accept_task");
				actionDesc.color = Color.white;
			}
		}
		else
		{
			actionDesc.text = Localization.Get("go_ahead_task");
			actionDesc.color = Color.white;
		}
	}

	public void HandleTaskAction()
	{
		// A done and unclaimed task claims its reward; otherwise the player is sent to play.
		if (mTaskData.IsDone && !mTaskData.HasAcceptedAward)
		{
			taskFrame.AcceptReward(mTaskData.taskId);
		}
		else
		{
			taskFrame.GoAheadTask(this);
		}
	}
}
