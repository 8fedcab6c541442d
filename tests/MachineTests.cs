/*
 * Checks the machine on its own, with the dialog closed. A spin charges the bet and stops the
 * reels, and the logged line pays into the credits. A short balance refuses the spin, and Bet
 * cycles both the charge and the pay column. Scheduled spins force a line for each win tier, and
 * processResult is checked rule by rule. The constructor starts the game and dismisses the apps
 * dialog with back.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MachineTests : SceneTest
{
	public MachineTests()
	{
		Start();
		Scene.Run("back");
	}

	/// <summary>
	/// Built the same way as UiController.Awake builds its checker, for three reels.
	/// </summary>
	static ResultChecker Checker()
	{
		ResultChecker checker = new ResultChecker();
		checker.loadTable(3);
		return checker;
	}

	/// <summary>
	/// Reels 1 to 3, left to right.
	/// </summary>
	static Wheel[] Reels => Enumerable.Range(1, 3).Select(n => Scene.Find("Reel", n).GetComponent<Wheel>()).ToArray();

	[Fact]
	public void SpinChargesStopsTheReelsAndPaysTheLine()
	{
		Scene.Run("tap Spin");
		Assert.Equal(19, Credits);
		Assert.All(Reels, reel => Assert.False(reel.Stopped));

		// Four seconds is enough for every reel to stop and report.
		Engine.Run(4);
		Assert.All(Reels, reel => Assert.True(reel.Stopped));
		var (line, win) = LastResult();
		// The logged win has been added to the 19 left after the charge.
		Assert.Equal(19 + win, Credits);
		Assert.Equal((19 + win).ToString(), Text("CreditsText"));
	}

	[Fact]
	public void ShortOfCreditsTheSpinIsRefusedWithAClosableMessage()
	{
		Credits = 0.5f;
		Scene.Run("tap Spin");
		Assert.Equal("NOT ENOUGH CREDITS", Text("Title"));
		Assert.All(Reels, reel => Assert.True(reel.Stopped));
		// Neither the credits nor the reels change when the spin is refused.
		Assert.Equal(0.5f, Credits);

		Scene.Run("tap Bet");
		// The first tap after the message only closes it, so Bet is not advanced.
		Assert.Null(Scene.Find("MessageDialog"));
		Assert.Equal("BET 1", Text("BetText"));
	}

	[Fact]
	public void BetCyclesTheChargeAndThePayColumn()
	{
		UnityEngine.Random.InitState(0);
		// Four taps go 1, 2, 3, 1, 2, which leaves bet index 1 and a cost of 2: 20 − 2 = 18.
		foreach (string bet in new[] { "BET 2", "BET 3", "BET 1", "BET 2" })
		{
			Scene.Run("tap Bet");
			Assert.Equal(bet, Text("BetText"));
		}
		Scene.Run("tap Spin");
		Assert.Equal(18, Credits);
		Engine.Run(4);

		ResultChecker checker = Checker();
		var (line, win) = LastResult();
		// The win is paid from column 1, and with this seed column 0 would pay something else.
		Assert.Equal(checker.processResult(new[] { line.Split(' ') }, 1), win);
		Assert.NotEqual(checker.processResult(new[] { line.Split(' ') }, 0), win);
	}

	[Fact]
	public void OnAScheduledSpinTheReelsStopOnTheForcedLineAndItPaysItsTier()
	{
		UnityEngine.Random.InitState(0);
		for (int spin = 1; spin < 5; spin++)
		{
			Scene.Run("tap Spin");
			// Spins 1 to 4 get no set line, so every reel is left free.
			Assert.All(Reels, reel => Assert.Equal(Wheel.EMPTY_INDEX, reel.ResultIndex));
			Engine.Run(4);
		}
		Scene.Run("tap Spin");
		string forced = string.Join(" ", Reels.Select(reel => "fruits_" + reel.ResultIndex));
		Engine.Run(4);
		// The fifth spin forces a line on the lowest tier, which pays 2 at bet index 0.
		Assert.Equal((forced, 2f), LastResult());
	}

	[Fact]
	public void TheLinesOfEachWinTierPayThatTier()
	{
		// Spin 5 gives the first tier, and each 10 further spins give the next, so spin 25 pays
		// 10. Each count is drawn 1000 times, and draws with no set line are skipped.
		float[] tiers = { 2, 5, 10, 20, 30, 40, 80, 100, 120, 300, 1500 };
		ResultChecker checker = Checker();
		for (int tier = 0, spins = 5; tier < tiers.Length; spins += 10, tier++)
			for (int draw = 0; draw < 1000; draw++)
			{
				checker.getWinResult(spins, out var centerNumbers);
				if (centerNumbers == null) continue;
				// The first three numbers are the symbols for the three reels.
				string[] line = centerNumbers.Cast<int>().Take(3).Select(symbol => "fruits_" + symbol).ToArray();
				Assert.True(tiers[tier] == checker.processResult(new[] { line }, 0), string.Join(" ", line) + " on the " + tiers[tier] + " tier");
			}
	}

	[Fact]
	public void StartSpinCounterStopsTheReelsEarlyAndTheyReport()
	{
		Scene.Run("tap Spin");
		// Shortens the spin, so the reels stop and the line is paid within half a second.
		foreach (Wheel reel in Reels) reel.startSpinCounter(0.1f);
		Engine.Run(0.5f);
		Assert.All(Reels, reel => Assert.True(reel.Stopped));
		Assert.Contains(" wins ", log.ToString());
	}

	[Theory]
	[InlineData("fruits_1 fruits_1 fruits_1", 1, 3000)]
	[InlineData("fruits_5 fruits_4 fruits_6", 1, 600)]
	[InlineData("fruits_6 fruits_6 fruits_6", 0, 80)]
	[InlineData("fruits_4 fruits_5 fruits_6", 2, 120)]
	[InlineData("fruits_2 fruits_3 fruits_0", 0, 40)]
	[InlineData("fruits_3 fruits_3 fruits_3", 2, 60)]
	[InlineData("fruits_0 fruits_2 fruits_3", 0, 5)]
	[InlineData("fruits_5 fruits_3 fruits_0", 1, 40)]
	[InlineData("fruits_1 fruits_0 fruits_1", 0, 5)]
	[InlineData("fruits_2 fruits_5 fruits_2", 0, 2)]
	[InlineData("empty fruits_1 fruits_3", 0, 2)]
	[InlineData("empty empty empty", 1, 2)]
	[InlineData("fruits_0 empty fruits_4", 0, 0)]
	public void ProcessResultPaysEachRule(string line, int bet, float pay)
	{
		Assert.Equal(pay, Checker().processResult(new[] { line.Split(' ') }, bet));
	}
}
