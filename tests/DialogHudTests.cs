/*
 * Exercises the dialog's buttons. Collecting the bonus adds the credits at once while the shown
 * figure counts up, and then a countdown runs. The leaderboard signs in only on its first use, and
 * a finished rewarded ad pays like the bonus. Each button shows a pressed sprite between press and
 * release. The constructor starts each test with the dialog open and 20 credits.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class DialogHudTests : SceneTest
{
	public DialogHudTests() => Start();

	/// <summary>
	/// Escaping the part makes it match as literal text.
	/// </summary>
	static int Count(string text, string part) => Regex.Matches(text, Regex.Escape(part)).Count;

	[Fact]
	public void TheBonusIsCountedUpOnceThenTheTextCountsDown()
	{
		Assert.Equal("BONUS READY", Text("BonusText"));
		Scene.Run("tap CollectBonus");
		// The bonus goes into Credits at once: 20 + 50 = 70.
		Assert.Equal(70, Credits);
		Engine.Run(1.1f);
		// The dialog's figure climbs over about two seconds, so partway through it sits strictly
		// between the old and new totals.
		Assert.InRange(float.Parse(Text("DialogCredits")), 21, 69);
		Engine.Run(1);
		Assert.Equal("70", Text("DialogCredits"));
		// Once collected, the text counts down to the next bonus as minutes and seconds.
		Assert.Matches(@"^BONUS 14:5\d$", Text("BonusText"));

		// LastTime is in milliseconds, so this moves the last collection one minute earlier and
		// the countdown drops by a minute.
		SlotsPreferences.Instance.LastTime -= 60000;
		Engine.Run(1);
		Assert.Matches(@"^BONUS 13:5\d$", Text("BonusText"));
		Scene.Run("tap CollectBonus");
		Engine.Run(2);
		// Collected early, the bonus pays nothing.
		Assert.Equal(70, Credits);
		Assert.Equal("70", Text("DialogCredits"));
	}

	[Fact]
	public void TheLeaderboardSignsInOnceThenPostsAndShows()
	{
		Scene.Run("tap LeaderBoard");
		// The first tap signs in, reports the current 20 credits as the score, and then opens the
		// board, in that order.
		Assert.Equal(new[] { "Social: signed in", "Social.ReportScore 20 on leaderboard_s7b_credits", "Social.ShowLeaderboardUI" },
			log.ToString().Split('\n').Select(line => line.Trim()).Where(line => line.StartsWith("Social")));
		Assert.True(SlotsPreferences.Instance.HasLogInGplus);

		log.GetStringBuilder().Clear();
		Scene.Run("tap LeaderBoard");
		// The sign-in is remembered, so later taps skip it.
		Assert.Equal(0, Count(log.ToString(), "signed in"));
		Assert.Equal(1, Count(log.ToString(), "Social.ReportScore 20"));
		Assert.Equal(1, Count(log.ToString(), "Social.ShowLeaderboardUI"));
	}

	[Fact]
	public void AFinishedRewardedAdAddsTheRewardWithTheCounter()
	{
		Scene.Run("tap MoreCredits");
		Assert.Contains("Advertisement.Show rewardedVideo: Finished", log.ToString());
		Assert.Equal(70, Credits);
		// Credits rise at once, but the dialog still shows the old figure until the counter
		// catches up.
		Assert.Equal("20", Text("DialogCredits"));
		Engine.Run(1.1f);
		Assert.InRange(float.Parse(Text("DialogCredits")), 21, 69);
		Engine.Run(1);
		Assert.Equal("70", Text("DialogCredits"));
	}

	[Fact]
	public void APressShowsTheButtonsPressedSpriteAndTheReleaseRestoresIt()
	{
		foreach (string name in new[] { "LeaderBoard", "MoreCredits", "CollectBonus", "RightArrow", "LeftArrow" })
		{
			SpriteRenderer renderer = Scene.Find(name).GetComponent<SpriteRenderer>();
			Vector3 at = renderer.transform.position;
			Engine.Press(at.x, at.y);
			// Pressing swaps in the sprite whose name adds "Pressed".
			Assert.Equal(name + "Pressed", renderer.sprite.name);
			Engine.Release(at.x, at.y);
			Assert.Equal(name, renderer.sprite.name);
		}

		SpriteRenderer bg = new GameObject().AddComponent<SpriteRenderer>();
		Sprite[] states = { Sprite.Create(null, new Rect(0, 0, 1, 1), default), Sprite.Create(null, new Rect(0, 0, 1, 1), default) };
		minigame.HUDElements hud = new minigame.HUDElements();
		// Called directly, AddUiElements sets the renderer to the second state and records the
		// first state and the renderer, which a release restores.
		hud.AddUiElements(bg, states);
		Assert.Same(states[1], bg.sprite);
		Assert.Same(states[0], hud.lastSprites[0]);
		Assert.Same(bg, hud.lastRenderers[0]);
	}
}
