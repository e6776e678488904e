/*
 * Shows a long number as a row of RollingDigit children inside a clipped panel. Start collects the
 * child digits and applies startValue; each change of value runs ProcessDigits, which gives digit
 * i the i-th character from the right and activates, clones or hides digit objects as needed. The
 * grid's custom sort puts higher weights first, and ResizePanel fits the clip region to the count
 * of active digits.
 */
using UnityEngine;
using System;

public class TicketDigits : MonoBehaviour
{
		public UIPanel panel;
		public UIGrid grid;
		public long startValue;
		public Vector2 padding;
		/// <summary>
		/// After processing, index i holds the digit for place 10^i; the object at index 0 is
		/// cloned when more digits are needed.
		/// </summary>
		private BetterList<RollingDigit> mDigits;
		private long mCurNum;
	
		void Start ()
		{
				grid.sorting = UIGrid.Sorting.Custom;
				grid.onCustomSort = DigitSort;
				mDigits = new BetterList<RollingDigit> ();
				RollingDigit[] _digits = transform.GetComponentsInChildren<RollingDigit> ();
				if (_digits.Length == 0) {
						Log.Error ("There should is at least one digit.");
						return;
				}
		
				foreach (RollingDigit digit in _digits)
						mDigits.Add (digit);
		
				ResizePanel ();
				value = startValue;
		}
	
	
		void Test ()
		{
				value = UnityEngine.Random.Range (1000000, 30000000);
		}


		public long value {
				get { return mCurNum; }
				set {			
                        // Set before Start, mCurNum still changes while ProcessDigits only logs,
                        // so setting the same value again later will not redraw.
                        if (value != mCurNum)
                        {
								mCurNum = value;
								ProcessDigits ();
							
							}

				}
		}
	
		private void ProcessDigits ()
		{
				try {
						if (mDigits == null) {
								Log.Error ("May this script have not been initialized.");
								return;
						}
			
						// A negative value puts '-' in numStr; int.Parse rejects it and the catch
						// logs the exception.
						string numStr = mCurNum.ToString ();
			
						int curDigCounts = numStr.Length;
						int totalDigCounts = mDigits.size;
			
						bool reposition = false;
						for (int i = 0; i < curDigCounts; i++) {
								RollingDigit digit = null;
								if (totalDigCounts > i) {
										digit = mDigits [i];
										if (!digit.gameObject.active) {
												digit.gameObject.SetActive (true);
												reposition = true;
										}
								} else {
										GameObject obj = UnityEngine.Object.Instantiate (mDigits [0].gameObject) as GameObject;
										obj.SetActive (true);
										GameUtils.InitTransform (obj.transform, grid.transform);
										digit = obj.GetComponent<RollingDigit> ();
										digit.Reset ();
										mDigits.Add (digit);
										reposition = true;
								}
								if (digit == null)
										continue;
				
								digit.weight = i;
								// For 305: i=0 gets 5, i=1 gets 0, i=2 gets 3.
								digit.ScrollTo (int.Parse (numStr [curDigCounts - i - 1].ToString ()));
						}
			
						if (totalDigCounts > curDigCounts) {
								reposition = true;
								for (int i=curDigCounts; i< totalDigCounts; i++) {
										RollingDigit digit = mDigits [i];
										digit.gameObject.SetActive (false);
								}
						}
						if (reposition) {
								grid.Reposition ();
								ResizePanel ();
						}
				} catch (Exception e) {
						Log.Exception (e);
				}
		}
	
		private int DigitSort (Transform left, Transform right)
		{
				RollingDigit ld = left.GetComponent<RollingDigit> ();
				RollingDigit rd = right.GetComponent<RollingDigit> ();
				// Sorts by weight in descending order.
				if (ld.weight > rd.weight)
						return -1;
				else if (ld.weight < rd.weight)
						return 1;
		
				return 0;
		}
	
		private void ResizePanel ()
		{
				int activeItems = 0;
				for (int i = 0; i < mDigits.size; i++)
						if (mDigits [i].gameObject.active)
								activeItems++;
				Vector4 clipRegion = panel.baseClipRegion;
		
				// With 3 active digits, cellWidth 40 and padding.x 10, the width becomes 130.
				if (grid.arrangement == UIGrid.Arrangement.Horizontal)
						clipRegion.z = activeItems * grid.cellWidth + padding.x;
				else
						clipRegion.w = activeItems * grid.cellHeight + padding.y;
		
				panel.baseClipRegion = clipRegion;
		}
}
