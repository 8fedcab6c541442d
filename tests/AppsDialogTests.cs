/*
 * Checks the apps dialog against the local apps server. It lists the apps in sets of six and
 * caches their icons on disk. It pages with arrows or swipes, and opens a store page or closes
 * from an icon. Escape and Apps close and reopen it, and a failed fetch shows a message until a
 * later reopening succeeds.
 */
using System.IO;
using System.Linq;
using System.Net;
using UnityEngine;
using Xunit;

public class AppsDialogTests : SceneTest
{
	/// <summary>
	/// Gives the position of the n-th object with that name.
	/// </summary>
	static Vector3 At(string name, int n = 1) => Scene.Find(name, n).transform.position;
	/// <summary>
	/// Counts an object as on show when Scene.Find returns it.
	/// </summary>
	static bool Shown(string name) => Scene.Find(name) != null;

	[Fact]
	public void AtStartTheDialogListsTheAppsInSetsOfSixAndShowsTheFirst()
	{
		Start();
		// The server prints each request it serves, so this line proves the list was asked for.
		Assert.Contains("apps server: POST /", log.ToString());
		Assert.True(ui.dialogShown);
		Assert.Equal(new Vector3(-12, 8.5f, 0), At("Icon", 1));
		// The sixth icon closes the first set, at the opposite corner from the first.
		Assert.Equal(new Vector3(12, -1.5f, 0), At("Icon", 6));
		Assert.Equal(52, At("Icon", 8).x);
		// There are eight apps in all, so the second set holds only two.
		Assert.Null(Scene.Find("Icon", 9));
		Assert.True(Shown("RightArrow"));
		Assert.False(Shown("LeftArrow"));
	}

	[Fact]
	public void IconsAreCachedAndTheNextStartShowsThemWithoutDownloading()
	{
		Start();
		// Each downloaded icon is written under persistentDataPath.
		Assert.Equal(8, Directory.GetFiles(Application.persistentDataPath).Length);

		// The constructor alone sets a new persistentDataPath, so the second start sees the same
		// cache.
		Engine.Reset();
		log.GetStringBuilder().Clear();
		Start();
		Assert.Contains("apps server: POST /", log.ToString());
		// The list is fetched again, but no icon is.
		Assert.DoesNotContain("/icons/", log.ToString());
		Assert.Equal(new Vector3(12, -1.5f, 0), At("Icon", 6));
	}

	[Fact]
	public void ArrowsAndSwipesPageTheSetsAndShowAndHideAtTheEnds()
	{
		Start();
		Scene.Run("tap RightArrow");
		// The second set now sits where the first one did.
		Assert.Equal(new Vector3(-12, 8.5f, 0), At("Icon", 7));
		Assert.True(Shown("LeftArrow"));
		Assert.False(Shown("RightArrow"));

		Scene.Run("tap LeftArrow");
		Assert.Equal(new Vector3(-12, 8.5f, 0), At("Icon", 1));
		Assert.False(Shown("LeftArrow"));
		Assert.True(Shown("RightArrow"));

		Scene.Run("swipe left");
		Assert.Equal(new Vector3(-12, 8.5f, 0), At("Icon", 7));
		Assert.True(Shown("LeftArrow"));
		Scene.Run("swipe right");
		Assert.Equal(new Vector3(-12, 8.5f, 0), At("Icon", 1));
		Assert.False(Shown("LeftArrow"));

		// a short drag that ends on the icon it began on is no tap
		Engine.Press(10, 8.5f);
		// Moves 6 units, which is over DRAG_DISTANCE of 1, so IsScrolling turns on. The release at
		// 13 is only 3 units from the start, under SWIPE_DISTANCE of 5, so no page turns, and the
		// dialog ignores the release because IsScrolling is still true.
		Input.mousePosition = new Vector3(16, 8.5f, 0);
		Engine.Frame();
		Engine.Release(13, 8.5f);
		Assert.DoesNotContain("OpenURL", log.ToString());
		Assert.Equal(new Vector3(-12, 8.5f, 0), At("Icon", 1));
	}

	[Fact]
	public void AnIconOpensItsStorePageAndThisGamesIconClosesTheDialog()
	{
		Start();
		Scene.Run("tap Icon 3");
		// Tapping an icon hands its store page to Application.OpenURL.
		Assert.Contains("Application.OpenURL market://details?id=com.gamma.keno", log.ToString());

		Scene.Run("tap Icon 6");
		Assert.False(Shown("AppsDialog"));
		Assert.False(ui.dialogShown);
		Scene.Run("tap Spin");
		// The sixth icon closed the dialog, so the spin went through and charged 1 of the starting
		// 20 credits.
		Assert.Equal(19, Credits);
	}

	[Fact]
	public void BackClosesTheDialogAndAppsReopensItWithFreshCredits()
	{
		Start();
		Scene.Run("back");
		Assert.False(Shown("AppsDialog"));
		Scene.Run("tap Apps");
		Assert.Equal(new Vector3(-12, 8.5f, 0), At("Icon", 1));
		Scene.Run("tap RightArrow");
		Scene.Run("back");
		// Credits change while the dialog is closed.
		Credits = 35;

		Scene.Run("tap Apps");
		Assert.True(ui.dialogShown);
		Assert.Equal("35", Text("DialogCredits"));
		// Reopening shows the new credits and keeps the set that was on show when it closed.
		Assert.Equal(new Vector3(-12, 8.5f, 0), At("Icon", 7));
		Scene.Run("tap Spin");
		// UiController ignores taps while dialogShown is true, so no spin is charged.
		Assert.Equal(35, Credits);
	}

	[Fact]
	public void TheFailureMessageShowsUntilAReopeningGetsTheList()
	{
		// Nothing listens on this port, so the list request fails.
		int port = FreePort();
		Start("http://127.0.0.1:" + port + "/");
		Assert.True(Shown("MessageDialog"));
		Assert.Null(Scene.Find("Icon"));

		Scene.Run("back");
		Assert.False(Shown("MessageDialog"));
		Scene.Run("tap Apps");
		Assert.True(Shown("MessageDialog"));
		Scene.Run("back");

		HttpListener server = AppsServer.Start(port);
		Scene.Run("tap Apps");
		// Gives the fetch time to finish against the server that is now running.
		Engine.Run(0.1f);
		server.Close();
		Assert.False(Shown("MessageDialog"));
		Assert.Equal(new Vector3(12, -1.5f, 0), At("Icon", 6));
	}
}
