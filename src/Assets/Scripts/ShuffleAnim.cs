/*
 * Fans a deck of cards out along an arc around the dealer and gathers it back, driven from
 * FixedUpdate. StartShuffle and Collapsing each install a closure in onUpdate and set duration.
 * FixedUpdate advances a shared 0–1 progress, passes it to the latest closure, and ends the phase
 * with one finished call. Cards are pooled in expandsCards: StartShuffle reuses them by index or
 * instantiates new ones, PopCards hands out the last one, and CleanShuffle only hides them.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShuffleAnim : MonoBehaviour
{

	private delegate void OnUpdate(float factor,bool isFinished);
	//负责洗牌
	public float radius = 120;
	public float angle = 120;
	public Dealer dealer;
	public Transform cardsHeap;
	public GameObject cardProto;
	public int cardsNum = 30;
	public float expandDuration = 1;
	public float collapsingDuration = 1;
	[HideInInspector]
	public float duration = 1;
	public Vector3 centerOffset = Vector3.zero;
	[HideInInspector]
	public bool activeAnim;
	[HideInInspector]
	public List<GameObject> expandsCards = new List<GameObject>();

	private float _factor;
	private OnUpdate onUpdate;

	public float DeltaAngle
	{
		get{
			// Per-card angle step, rounded to one decimal by formatting and reparsing; with angle
			// 120 and cardsNum 30 it is 4.0 degrees.
			return float.Parse((angle / cardsNum).ToString("F1"));
		}
	}

	public Vector3 dealerPosToLocal
	{
		get{
			return transform.InverseTransformPoint(dealer.transform.position);
		}
	}

	public Vector3 CenterPos
	{
		get{
			return dealerPosToLocal + centerOffset;
		}
	}

	/// <summary>
	/// Progress per second is the reciprocal of duration; a zero or negative duration gives 1000,
	/// so the phase ends on its first fixed step.
	/// </summary>
	public float amountPerDelta {
		get {
			float f = (duration > 0f) ? (1f / duration) : 1000f;
			return Mathf.Abs(f);
		}
	}

	void Start()
	{
		// The arc starts (180 − angle)/2 degrees below the horizontal; with angle 120 that is −30
		// degrees, where the heap waits before any shuffle.
		float cachedAngle = -1 * (180 - angle) / 2;
		float cachedRadians = cachedAngle / 180 * Mathf.PI;
		cardsHeap.transform.localPosition = new Vector3(CenterPos.x + radius * Mathf.Cos(cachedRadians),CenterPos.y + radius * Mathf.Sin(cachedRadians),CenterPos.z);
	}

	public void StartShuffle(VoidDelegate onFinished = null)
	{
		CleanShuffle();
		cardsHeap.gameObject.SetActive(true);
		duration = expandDuration;
		activeAnim = true;
		float startAngle = -1 * (180 - angle) / 2;
		float endAngle = startAngle - angle;
		float deltaAngle = DeltaAngle;
		Vector3 centerPos = centerOffset + dealerPosToLocal;
		int tickCount = 1;

		onUpdate = ((float factor, bool isFinished) => {
			float cachedAngle = Mathf.Lerp(startAngle,endAngle,factor);
			float c_radians;
			// A card is laid each time progress passes the next k/cardsNum mark, at most one per
			// call. Its angle is snapped back toward the start by the remainder of deltaAngle: at
			// factor 0.04 the lerp gives −34.8, 4.8 % 4 is 0.8, so the card lands at −34.
			if(factor >= (float)tickCount / cardsNum)
			{
				cachedAngle = cachedAngle + (startAngle - cachedAngle) % deltaAngle;
				c_radians = cachedAngle / 180 * Mathf.PI;
				cardsHeap.transform.localPosition = new Vector3(centerPos.x + radius * Mathf.Cos(c_radians),centerPos.y + radius * Mathf.Sin(c_radians),centerPos.z);
				GameObject curCard = null;
				if(expandsCards.Count >= tickCount)
				{
					curCard = expandsCards[tickCount - 1];
					curCard.SetActive(true);
				}
				else
				{
					curCard = MonoBehaviour.Instantiate(cardProto) as GameObject;
					curCard.name = "card_" + tickCount;
					GameUtils.InitTransform(curCard.transform,transform);
					expandsCards.Add(curCard);
				}
				c_radians = cachedAngle / 180 * Mathf.PI;
				curCard.transform.localPosition = new Vector3(centerPos.x + radius * Mathf.Cos(c_radians),centerPos.y + radius * Mathf.Sin(c_radians),centerPos.z);
				// Rotation is 90 plus the arc angle, so a card at −30 degrees is turned 60 degrees
				// about z.
				cachedAngle = 90 - cachedAngle * (-1);
				curCard.transform.localRotation = Quaternion.Euler(0,0,cachedAngle);
				cardsHeap.transform.localRotation = Quaternion.Euler(0,0,cachedAngle);
				tickCount++;
			}
			else
			{
				c_radians = cachedAngle / 180 * Mathf.PI;
				cardsHeap.transform.localPosition = new Vector3(centerPos.x + radius * Mathf.Cos(c_radians),centerPos.y + radius * Mathf.Sin(c_radians),centerPos.z);
				cardsHeap.transform.localRotation = Quaternion.Euler(0,0,90 - cachedAngle * (-1));
			}

			if(isFinished)
			{
				cardsHeap.gameObject.SetActive(false);
				if(onFinished != null)
				{
					onFinished();
				}
			}
  		});
	}

	void FixedUpdate()
	{
		if (activeAnim && _factor <= 1f)
		{
			float deltaTime = Time.fixedDeltaTime;
			// With duration 1 and a 0.02 s fixed step, a phase takes about 50 steps. On passing 1
			// the progress resets to 0 and the closure gets one last call with 1 and the finished
			// flag.
			_factor = _factor + amountPerDelta * deltaTime;
			if (_factor > 1f)
			{
				//Finish
				_factor = Mathf.Clamp01(_factor);
				activeAnim = false;
				_factor = 0;
				if(onUpdate != null)
				{
					onUpdate(1f,true);
				}
			}
			else
			{
				if(onUpdate != null)
				{
					onUpdate(_factor,false);
				}
			}
		}
	}

	public GameObject PopCards()
	{
	    int size = expandsCards.Count;
        //剩一个不出牌
        if (size <= 1)
		{
            Log.Error("No Cards");
            return null;
        }
        GameObject result = expandsCards[expandsCards.Count - 1];
		expandsCards.RemoveAt(expandsCards.Count - 1);
		return result;
	}

	public void Collapsing()
	{
		duration = collapsingDuration;
		activeAnim = true;
		int limit = expandsCards.Count;

		// Gathering runs from the last laid card's angle to the first card's; with 30 cards and a
		// 4.0 step that is −150 to −34 degrees, and the step becomes 116/30 rounded to 3.9.
		float startAngle = -1 * (180 - angle) / 2 + limit * DeltaAngle * -1;
		float endAngle = -1 * (180 - angle) / 2 + DeltaAngle * -1;
		float deltaAngle = float.Parse(((endAngle - startAngle) / limit).ToString("F1"));
		Vector3 centerPos = centerOffset + dealerPosToLocal;

		int tickCount = 1;
		onUpdate = ((float factor, bool isFinished) => {
			if(isFinished)
			{
				CleanShuffle();
				return;
			}
			float cachedAngle = Mathf.Lerp(startAngle,endAngle,factor);
			if(factor >= (float)tickCount / limit)
			{
				cachedAngle = cachedAngle + (cachedAngle - startAngle) % deltaAngle;
				tickCount = Mathf.FloorToInt((cachedAngle - startAngle) / deltaAngle);
			}

			if(tickCount > limit)
			{
				tickCount = limit;
			}

			float c_radians = cachedAngle / 180 * Mathf.PI;
			float rotZ = 90 - cachedAngle * (-1);
			for(int i = limit - 1; i > limit - 1 - tickCount; i--)
			{
				expandsCards[i].transform.localPosition = new Vector3(centerPos.x + radius * Mathf.Cos(c_radians),centerPos.y + radius * Mathf.Sin(c_radians),centerPos.z);
				expandsCards[i].transform.localRotation = Quaternion.Euler(0,0,rotZ);
			}
		});
	}

	public void CleanShuffle()
	{
		Log.RichDebug("Clean Shuffle");
		cardsHeap.localPosition = Vector3.zero;
		foreach(GameObject go in expandsCards)
		{
			go.SetActive(false);
		}
	}
}
