/*
 * Scores a three-symbol slot line and picks symbol indices for a forced winning line. loadTable
 * must run first: it fills symbolResultTable, which both processResult and getWinResult read.
 * processResult resolves symbol names to table entries, tests pattern checks in a fixed priority
 * order and returns the first matching payout, scaled by the bet level. getWinResult works the
 * other way: from a spin count it picks a win tier and, on a coin flip, returns table indices
 * arranged into a pattern that processResult scores in that tier.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class ResultChecker
{
	public const int TUNICA_GAME = 1;

	/// <summary>
	/// Only TUNICA_GAME has a case, both in loadTable and in processResult.
	/// </summary>
	public static int GAME_TYPE = TUNICA_GAME; 

	/// <summary>
	/// Wraps one table entry with the slot it landed in; count and consecutiveCount start at 1 and
	/// nothing in this class changes them.
	/// </summary>
	public class ResultItem
	{
		public SymbolResultData resultData;
		public int count;
		public int consecutiveCount;
		public int position;

		public ResultItem (SymbolResultData resultData)
		{
			this.resultData = resultData;
			count = 1;
			consecutiveCount = 1;
		}

		public bool hasName (string name)
		{
			return resultData.name.Equals (name);
		}
	}

	/// <summary>
	/// Null until loadTable runs.
	/// </summary>
	private SymbolResultData[] symbolResultTable;

	/// <summary>
	/// Reel count: the size of the scored line and the range for picking a random slot in
	/// getWinResult.
	/// </summary>
	private int NO_SYMBOLS = 3;

	/// <summary>
	/// Parallel arrays: spinTiers[i] is added to a running total and, when noSpins is a multiple of
	/// that total, winTiers[i] becomes the tier. The totals run 5, 15, 25, 35 … 105.
	/// </summary>
	private float[] winTiers = {2, 5, 10, 20, 30, 40, 80, 100, 120, 300, 1500};
	private int[] spinTiers = {5, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10};

	public ResultChecker ()
	{
		
	}

	/// <summary>
	/// Entry order matters: getWinResult's fallback scans in this order and takes the first
	/// amount[0] at or above the tier, and amount[0] ascends here, so it finds the smallest
	/// sufficient payout.
	/// </summary>
	public void loadTable (int no_symbols)
	{
		int i = 0;

		switch (GAME_TYPE) {
		case TUNICA_GAME:
			{
				symbolResultTable = new SymbolResultData[8];

				// Its amount[0] of 1 is below every tier that reaches the fallback scan (smallest
				// 10), so getWinResult never emits index -1.
				symbolResultTable[i++] = new SymbolResultData ("empty", new int[3]{1, 2, 3}, -1);

				// amount[k] is the payout at bet level k; index is the value getWinResult emits,
				// and fruits_k gets index k.
				symbolResultTable[i++] = new SymbolResultData ("fruits_2", new int[3]{10, 20, 30}, 2);
				symbolResultTable[i++] = new SymbolResultData ("fruits_3", new int[3]{20, 40, 60}, 3);
				symbolResultTable[i++] = new SymbolResultData ("fruits_0", new int[3]{30, 60, 90}, 0);
				symbolResultTable[i++] = new SymbolResultData ("fruits_6", new int[3]{80, 160, 240}, 6);
				symbolResultTable[i++] = new SymbolResultData ("fruits_4", new int[3]{100, 200, 300}, 4);
				symbolResultTable[i++] = new SymbolResultData ("fruits_5", new int[3]{120, 240, 360}, 5);
				symbolResultTable[i++] = new SymbolResultData ("fruits_1", new int[3]{1500, 3000, 10000}, 1);
			}
			break;
		}
	}

	/// <summary>
	/// betAmount is a bet level used both as an index into amount (0 to 2) and as the multiplier
	/// (betAmount + 1).
	/// </summary>
	public float processResult (string[][] symbolLine, float betAmount)
	{
		ResultItem[] resultList = new ResultItem[NO_SYMBOLS];
		SymbolResultData item;

		int position;
		for (int i = 0; i < symbolLine.Length; ++i) {
			// Position restarts per row, so each row writes from slot 0 and overwrites the
			// previous row; the scored line is what the last row leaves. Unknown names don't
			// advance position, so later symbols shift left. The checks below read all three
			// slots, so that row must resolve to three table names.
			position = 0;

			for (int j = 0; j < symbolLine [i].Length; ++j) {
				item = Array.Find<SymbolResultData>(symbolResultTable, delegate( SymbolResultData element ) {
					return element != null && element.name.Equals (symbolLine [i] [j]);
				});

				if (item != null) {
					ResultItem resultItem = new ResultItem (item);
					resultItem.position = position++;
					resultList [resultItem.position] = resultItem;
				}
			}
		}

		switch (GAME_TYPE) {

		case TUNICA_GAME:
			{
				// Each check runs before any broader one it overlaps. Three fruits_1 would also
				// pass isAnyTwoStar, so this pays amount instead, e.g. bet 1 gives 3000 rather
				// than 10.
				if (isStarRow(resultList)) {
					return resultList[0].resultData.amount[(int)betAmount];
				}

				// Checked before is7Row and isAny7 because 5, 4, 6 also passes isAny7; bet 2 pays
				// 900.
				if (isRWB7(resultList)) {
					return (betAmount + 1) * 300;
				}

				// Three identical 7 symbols also pass isAny7, so this comes first; three fruits_6
				// at bet 0 pays 80.
				if (is7Row(resultList)) {
					return resultList[0].resultData.amount[(int)betAmount];
				}

				if (isAny7(resultList) || isRWBBar(resultList)) {
					return (betAmount + 1) * 40;
				}

				// Must precede isAnyBar and the colour checks, which three fruits_2 or fruits_3
				// also pass.
				if (isBarRow(resultList)) {
					return resultList[0].resultData.amount[(int)betAmount];
				}

				if (isAnyRWB(resultList)) {
					return (betAmount + 1) * 20;
				}

				if (isAnyTwoStar(resultList) || isAnyBar(resultList)) {
					return (betAmount + 1) * 5;
				}

				// Red, blue and white each need all three slots from one pair of symbols; one
				// fruits_1 anywhere is enough for isAnyOneStar.
				if (isAnyRed(resultList) || isAnyOneStar(resultList) || isAnyBlue(resultList) || isAnyWhite(resultList)) {
					return (betAmount + 1) * 2;
				}

				// Only three "empty" symbols reach here: fruits_1 triples go to isStarRow, 4–6 to
				// is7Row and 0/2/3 to isBarRow, so this pays 1, 2 or 3 by bet.
				if (is3inARow(resultList)) {
					return resultList[0].resultData.amount[(int)betAmount];
				}
			}
			break;
		}

		return 0;
	}

	/// <summary>
	/// centerNumbers stays null when noSpins is not positive, no tier matches, or the coin flip
	/// below fails.
	/// </summary>
	public void getWinResult(int noSpins, out ArrayList centerNumbers) {
		float winAmount = -1;
		int noSpinsSum = 0;

		centerNumbers = null;

		if (noSpins <= 0) {
			return;
		}

		int i;
		int modResult;

		// Later tiers overwrite earlier ones, so the highest matching tier wins. Example: noSpins
		// 105 matches totals 5, 15, 35 and 105, ending at 1500; noSpins 30 matches 5 and 15,
		// ending at 5.
		for (i = 0; i < spinTiers.Count(); i++) {
			noSpinsSum += spinTiers[i];

			modResult = noSpins % noSpinsSum;

			if (modResult == 0) {
				winAmount = winTiers[i];
			}
		}

		if (winAmount < 0) {
			return;
		}

		// The int overload excludes the maximum, so this is 0 or 1: half of the tier hits return
		// null.
		int multiResult = UnityEngine.Random.Range (0, 2);

		if (multiResult == 0) {
			return;
		}

		centerNumbers = new ArrayList ();

		// 5, 4, 6 is the exact isRWB7 order, paying (bet + 1) * 300.
		if (winAmount == 300) {
			centerNumbers.Add (5);
			centerNumbers.Add (4);
			centerNumbers.Add (6);
		} else if (winAmount == 40) {
			// One chance in three of 2, 3, 0 (isRWBBar); otherwise a mix of 7 symbols for isAny7.
			int multiResult2 = UnityEngine.Random.Range (0, 3);

			if (multiResult2 == 0) {
				centerNumbers.Add (2);
				centerNumbers.Add (3);
				centerNumbers.Add (0);
			} else {
				ArrayList restSymbols = new ArrayList ();
				restSymbols.Add (4);
				restSymbols.Add (5);
				restSymbols.Add (6);

				centerNumbers.Add (restSymbols [UnityEngine.Random.Range (0,restSymbols.Count)]);
				centerNumbers.Add (restSymbols [UnityEngine.Random.Range (0,restSymbols.Count)]);

				// If the first two match, that value is removed so the third differs and is7Row
				// can't fire; after 5, 4 the 6 is removed so isRWB7 can't.
				if ((int)centerNumbers [0] == (int)centerNumbers [1]) {
					restSymbols.Remove (centerNumbers [0]);
					centerNumbers.Add (restSymbols [UnityEngine.Random.Range (0,restSymbols.Count)]);
				} else if ((int)centerNumbers [0] == 5 && (int)centerNumbers [1] == 4) {
					restSymbols.Remove (6);
					centerNumbers.Add (restSymbols [UnityEngine.Random.Range (0,restSymbols.Count)]);
				} else {
					centerNumbers.Add (restSymbols [UnityEngine.Random.Range (0,restSymbols.Count)]);
				}

				centerNumbers.Add (restSymbols [UnityEngine.Random.Range (0,restSymbols.Count)]);
			}
		} else if (winAmount == 20) {
			// One chance in three of 3, 3, 3, a bar row paying 20 at bet 0; otherwise one symbol
			// from each pair to form isAnyRWB.
			int multiResult2 = UnityEngine.Random.Range (0, 3);

			if (multiResult2 == 0) {
				centerNumbers.Add (3);
				centerNumbers.Add (3);
				centerNumbers.Add (3);
			} else {
				ArrayList firstSymbol = new ArrayList ();
				firstSymbol.Add (5);
				firstSymbol.Add (2);

				ArrayList secondSymbol = new ArrayList ();
				secondSymbol.Add (3);
				secondSymbol.Add (4);

				ArrayList thirdSymbol = new ArrayList ();
				thirdSymbol.Add (6);
				thirdSymbol.Add (0);

				centerNumbers.Add (firstSymbol[UnityEngine.Random.Range (0, firstSymbol.Count)]);
				centerNumbers.Add (secondSymbol[UnityEngine.Random.Range (0, secondSymbol.Count)]);

				// Forcing the third avoids 5, 4, 6 (isRWB7) and 2, 3, 0 (isRWBBar), which outrank
				// isAnyRWB.
				if ((int)centerNumbers [0] == 5 && (int)centerNumbers[1] == 4) {
					centerNumbers.Add (0);
				} else if ((int)centerNumbers [0] == 2 && (int)centerNumbers [1] == 3) {
					centerNumbers.Add (6);
				} else {
					centerNumbers.Add (thirdSymbol[UnityEngine.Random.Range (0, thirdSymbol.Count)]);
				}
			}
		} else if (winAmount == 5) {
			// Half the time three bar symbols for isAnyBar, otherwise two fruits_1 for
			// isAnyTwoStar.
			int multiResult2 = UnityEngine.Random.Range (0, 2);

			if (multiResult2 == 0) {
				ArrayList firstSymbol = new ArrayList ();
				firstSymbol.Add (0);
				firstSymbol.Add (2);
				firstSymbol.Add (3);

				centerNumbers.Add (firstSymbol[UnityEngine.Random.Range (0, firstSymbol.Count)]);
				centerNumbers.Add (firstSymbol[UnityEngine.Random.Range (0, firstSymbol.Count)]);

				// Removing the repeated value prevents a bar row; after 2, 3 the 0 is removed to
				// prevent isRWBBar.
				if ((int)centerNumbers [0] == (int)centerNumbers [1]) {
					firstSymbol.Remove (centerNumbers[0]);
					centerNumbers.Add (firstSymbol[UnityEngine.Random.Range (0, firstSymbol.Count)]);
				} else if ((int)centerNumbers [0] == 2 && (int)centerNumbers [1] == 3) {
					firstSymbol.Remove (0);
					centerNumbers.Add (firstSymbol[UnityEngine.Random.Range (0, firstSymbol.Count)]);
				} else {
					centerNumbers.Add (firstSymbol[UnityEngine.Random.Range (0, firstSymbol.Count)]);
				}
			} else {
				ArrayList restSymbols = new ArrayList ();
				restSymbols.Add (0);
				restSymbols.Add (2);
				restSymbols.Add (3);
				restSymbols.Add (4);
				restSymbols.Add (5);
				restSymbols.Add (6);

				centerNumbers.Add (1);
				centerNumbers.Add (1);
				centerNumbers.Add (1);

				int randomNonblue = (int)restSymbols [UnityEngine.Random.Range (0, restSymbols.Count)];
				// Overwriting one random slot of 1, 1, 1 leaves exactly two fruits_1, e.g. 1, 4,
				// 1.
				centerNumbers [UnityEngine.Random.Range (0, NO_SYMBOLS)] = randomNonblue;
			}
		} else if (winAmount == 2) {
			// Four equal-chance 2x patterns: one fruits_1, a red mix, a white mix, or a blue mix.
			int multiResult2 = UnityEngine.Random.Range (0, 4);

			if (multiResult2 == 0) {
				ArrayList restSymbols = new ArrayList ();
				restSymbols.Add (0);
				restSymbols.Add (2);
				restSymbols.Add (3);
				restSymbols.Add (4);
				restSymbols.Add (5);
				restSymbols.Add (6);

				centerNumbers.Add (restSymbols [UnityEngine.Random.Range (0,restSymbols.Count)]);
				centerNumbers.Add (restSymbols [UnityEngine.Random.Range (0,restSymbols.Count)]);
				centerNumbers.Add (restSymbols [UnityEngine.Random.Range (0,restSymbols.Count)]);

				// Exactly one slot becomes 1; every all-three-slots check then fails, leaving
				// isAnyOneStar.
				centerNumbers [UnityEngine.Random.Range (0, NO_SYMBOLS)] = 1;

			} else if (multiResult2 == 1) {
				ArrayList firstSymbol = new ArrayList ();
				firstSymbol.Add (5);
				firstSymbol.Add (2);

				centerNumbers.Add (firstSymbol [UnityEngine.Random.Range (0,firstSymbol.Count)]);
				centerNumbers.Add (firstSymbol [UnityEngine.Random.Range (0,firstSymbol.Count)]);

				// Matching first two force the other value third, so the line can't be a
				// three-of-a-kind that scores higher.
				if ((int)centerNumbers [1] == (int)centerNumbers [0]) {
					firstSymbol.Remove (centerNumbers [1]);
					centerNumbers.Add (firstSymbol [0]);
				} else {
					centerNumbers.Add (firstSymbol [UnityEngine.Random.Range (0,firstSymbol.Count)]);
				}

			} else if (multiResult2 == 2) {
				ArrayList secondSymbol = new ArrayList ();
				secondSymbol.Add (3);
				secondSymbol.Add (4);

				centerNumbers.Add (secondSymbol [UnityEngine.Random.Range (0,secondSymbol.Count)]);
				centerNumbers.Add (secondSymbol [UnityEngine.Random.Range (0,secondSymbol.Count)]);

				if ((int)centerNumbers [1] == (int)centerNumbers [0]) {
					secondSymbol.Remove (centerNumbers [1]);
					centerNumbers.Add (secondSymbol [0]);
				} else {
					centerNumbers.Add (secondSymbol [UnityEngine.Random.Range (0,secondSymbol.Count)]);
				}
			} else {
				ArrayList thirdSymbol = new ArrayList ();
				thirdSymbol.Add (6);
				thirdSymbol.Add (0);

				// Both entries are 0, so the equality branch runs and the line is 0, 0, 6, scored
				// by isAnyBlue.
				centerNumbers.Add (thirdSymbol [1]);
				centerNumbers.Add (thirdSymbol [1]);

				if ((int)centerNumbers [1] == (int)centerNumbers [0]) {
					thirdSymbol.Remove (centerNumbers [1]);
					centerNumbers.Add (thirdSymbol [0]);
				} else {
					centerNumbers.Add (thirdSymbol [UnityEngine.Random.Range (0,thirdSymbol.Count)]);
				}
			}

		} else {
			// Remaining tiers (10, 30, 80, 100, 120, 1500) become three of a kind. Example: 30
			// skips fruits_3 (20) and takes fruits_0 (30), giving 0, 0, 0; 1500 gives 1, 1, 1.
			foreach (SymbolResultData resultData in symbolResultTable) {
				if (resultData.amount != null && resultData.amount [0] >= winAmount) {
					centerNumbers.Add (resultData.index);
					centerNumbers.Add (resultData.index);
					centerNumbers.Add (resultData.index);

					break;
				}
			}	
		}
	}

	/// <summary>
	/// Exact left-to-right order fruits_5, fruits_4, fruits_6.
	/// </summary>
	public bool isRWB7 (ResultItem[] resultList)
	{
		return resultList [0].hasName ("fruits_5") &&
		resultList [1].hasName ("fruits_4") &&
		resultList [2].hasName ("fruits_6");
	}

	/// <summary>
	/// Each slot holds one of fruits_4, fruits_5 or fruits_6, in any mix.
	/// </summary>
	public bool isAny7 (ResultItem[] resultList)
	{
		return (resultList [0].hasName ("fruits_5") ||
		resultList [0].hasName ("fruits_4") || 
		resultList [0].hasName ("fruits_6")) &&
		(resultList [1].hasName ("fruits_5") ||
		resultList [1].hasName ("fruits_4") ||
		resultList [1].hasName ("fruits_6")) &&
		(resultList [2].hasName ("fruits_5") ||
		resultList [2].hasName ("fruits_4") ||
		resultList [2].hasName ("fruits_6"));
	}

	/// <summary>
	/// Each slot holds one of fruits_0, fruits_2 or fruits_3, in any mix.
	/// </summary>
	public bool isAnyBar (ResultItem[] resultList)
	{
		return (resultList [0].hasName ("fruits_0") ||
		resultList [0].hasName ("fruits_2") ||
		resultList [0].hasName ("fruits_3")) &&
		(resultList [1].hasName ("fruits_0") ||
		resultList [1].hasName ("fruits_2") ||
		resultList [1].hasName ("fruits_3")) &&
		(resultList [2].hasName ("fruits_0") ||
		resultList [2].hasName ("fruits_2") ||
		resultList [2].hasName ("fruits_3")); 
	}

	public bool isRWBBar (ResultItem[] resultList)
	{
		return resultList [0].hasName ("fruits_2") &&
		resultList [1].hasName ("fruits_3") &&
		resultList [2].hasName ("fruits_0");
	}

	/// <summary>
	/// Three fruits_1 also count, but isStarRow is tested before this in processResult.
	/// </summary>
	public bool isAnyTwoStar (ResultItem[] resultList)
	{
		int count = 0;
		foreach (ResultItem resultItem in resultList) {
			if (resultItem.hasName ("fruits_1")) {
				count++;
			}
		}

		return count >= 2;
	}

	public bool isAnyOneStar (ResultItem[] resultList)
	{
		int count = 0;
		foreach (ResultItem resultItem in resultList) {
			if (resultItem.hasName ("fruits_1")) {
				count++;
			}
		}

		return count >= 1;
	}

	public bool isAnyRed (ResultItem[] resultList)
	{
		return (resultList [0].hasName ("fruits_5") ||
		resultList [0].hasName ("fruits_2")) &&
		(resultList [1].hasName ("fruits_5") ||
		resultList [1].hasName ("fruits_2")) &&
		(resultList [2].hasName ("fruits_5") ||
		resultList [2].hasName ("fruits_2"));
	}

	public bool isAnyWhite (ResultItem[] resultList)
	{
		return (resultList [0].hasName ("fruits_3") ||
		resultList [0].hasName ("fruits_4")) &&
		(resultList [1].hasName ("fruits_3") ||
		resultList [1].hasName ("fruits_4")) &&
		(resultList [2].hasName ("fruits_3") ||
		resultList [2].hasName ("fruits_4"));
	}

	public bool isAnyBlue (ResultItem[] resultList)
	{
		return (resultList [0].hasName ("fruits_0") ||
		resultList [0].hasName ("fruits_6")) &&
		(resultList [1].hasName ("fruits_0") ||
		resultList [1].hasName ("fruits_6")) &&
		(resultList [2].hasName ("fruits_0") ||
		resultList [2].hasName ("fruits_6"));
	}

	/// <summary>
	/// Slot-specific: red pair first, white pair second, blue pair third.
	/// </summary>
	public bool isAnyRWB (ResultItem[] resultList)
	{
		return (resultList [0].hasName ("fruits_5") ||
		resultList [0].hasName ("fruits_2")) &&
		(resultList [1].hasName ("fruits_3") ||
		resultList [1].hasName ("fruits_4")) &&
		(resultList [2].hasName ("fruits_0") ||
		resultList [2].hasName ("fruits_6"));
	}

	/// <summary>
	/// Only the first slot is tested for the group; is3inARow makes the other two match it.
	/// </summary>
	public bool is7Row (ResultItem[] resultList)
	{
		return (resultList [0].hasName ("fruits_4") ||
		resultList [0].hasName ("fruits_5") ||
		resultList [0].hasName ("fruits_6")) &&
		is3inARow (resultList);
	}

	public bool isBarRow (ResultItem[] resultList)
	{
		return (resultList [0].hasName ("fruits_0") ||
		resultList [0].hasName ("fruits_2") ||
		resultList [0].hasName ("fruits_3")) &&
		is3inARow (resultList);
	}

	public bool isStarRow (ResultItem[] resultList)
	{
		return resultList [0].hasName ("fruits_1") &&
		is3inARow (resultList);
	}

	/// <summary>
	/// Compares names, so any three identical entries match, including "empty".
	/// </summary>
	public bool is3inARow (ResultItem[] resultList)
	{
		return resultList [0].resultData.name.Equals (resultList [1].resultData.name) &&
		resultList [0].resultData.name.Equals (resultList [2].resultData.name);
	}

	/// <summary>
	/// Tests one item against a single name, without looking at the other slots.
	/// </summary>
	public bool isBar (ResultItem item)
	{
		return item.resultData.name.Equals ("fruits_4");
	}

	public bool isLemon (ResultItem item)
	{
		return item.resultData.name.Equals ("fruits_3");
	}

	public bool isPlumb (ResultItem item)
	{
		return item.resultData.name.Equals ("fruits_1");
	}

	public bool isStrawberry (ResultItem item)
	{
		return item.resultData.name.Equals ("fruits_7");
	}

	public bool isCherry (ResultItem item)
	{
		return item.resultData.name.Equals ("fruits_0");
	}

}

/// <summary>
/// One payout entry: name is matched against reel symbol names, amount holds the payout per bet
/// level, and index is what getWinResult places in the forced line.
/// </summary>
public class SymbolResultData
{
	public string name;
	public int[] amount;
	public int[] amountMultiplier;
	public int index;

	public SymbolResultData (string name, int[] amount, int index)
	{
		this.index = index;
		this.name = name;
		this.amount = amount;
	}
}
