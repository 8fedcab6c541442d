// The host: does the engine's part that Unity would. It builds the scene that Unity would load from
// its scene file, setting serialized fields as Unity's loader does (blank sprites stand for the art),
// then reads commands from standard input and prints the screen after each.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using dialogrequest;
using UnityEngine;

public static class Scene
{
	/// <summary>
	/// With the stub's 100 pixels per unit, the sprite's bounds come to 0.64 by 0.64 units.
	/// </summary>
	static Sprite Blank(string name)
	{
		Sprite sprite = Sprite.Create(new Texture2D(64, 64), new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f));
		sprite.name = name;
		return sprite;
	}

	/// <summary>
	/// The parent is set before the position, so x and y are world coordinates: a child placed at
	/// (0, -9) under a parent at (0, -10) keeps a local offset of (0, 1).
	/// </summary>
	static GameObject Make(string name, GameObject parent, float x, float y)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent?.transform;
		go.transform.position = new Vector3(x, y, 0f);
		return go;
	}

	/// <summary>
	/// Print lists every active object that has a collider. A size of 4 catches taps within 2 units
	/// of the center on each axis, times the object's localScale.
	/// </summary>
	static GameObject Button(string name, GameObject parent, float x, float y, float size = 4f)
	{
		GameObject go = Make(name, parent, x, y);
		go.AddComponent<SpriteRenderer>().sprite = Blank(name);
		go.AddComponent<BoxCollider2D>().size = new Vector2(size, size);
		return go;
	}

	static TextMesh Text(string name, GameObject parent, float x, float y) => Make(name, parent, x, y).AddComponent<TextMesh>();

	/// <summary>
	/// Fills an instance field by reflection, private ones too, as the scene loader does. A field
	/// name the type lacks makes GetField return null, and the call then throws.
	/// </summary>
	static void Set(object target, string field, object value) =>
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);

	public static UiController Build(string serverUrl)
	{
		// Both roots stay inactive while they are wired, so Awake and OnEnable run only at the
		// final SetActive calls, when every field is already set.
		GameObject machine = Make("SlotMachine", null, 0, 0);
		GameObject dialog = Make("AppsDialog", null, 0, 0);
		machine.SetActive(false);
		dialog.SetActive(false);

		UiController ui = machine.AddComponent<UiController>();
		Set(ui, "reels", new[] { -1, 0, 1 }.Select(number =>
		{
			Wheel reel = Make("Reel", machine, 0, 0).AddComponent<Wheel>();
			reel.reelNumber = number;
			return reel;
		}).ToArray());
		Set(ui, "spinButton", Button("Spin", machine, 10, -25));
		Set(ui, "betButton", Button("Bet", machine, 0, -25));
		Set(ui, "appsButton", Button("Apps", machine, -10, -25));
		Set(ui, "creditsText", Text("CreditsText", machine, -10, 20));
		Set(ui, "betText", Text("BetText", machine, 10, 20));
		Set(ui, "appsDialog", dialog);
		ui.dialogShown = true;

		GameObject messageObject = Button("MessageDialog", machine, 0, -10, 6f);
		MessageDialog message = messageObject.AddComponent<MessageDialog>();
		Set(message, "title", Text("Title", messageObject, 0, -9));
		Set(message, "message", Text("Message", messageObject, 0, -11));
		Set(message, "icon", Make("TypeIcon", messageObject, -5, -10).AddComponent<SpriteRenderer>());
		Set(message, "typeIcons", new[] { Blank("good"), Blank("failure") });
		Set(ui, "messageDialog", message);
		// Being inactive, it is not woken by the machine's activation; show activates it.
		messageObject.SetActive(false);

		// These share one object because IconScroller and UnityAdsExample reach AppsDialogRequest
		// through GetComponent on their own object.
		AppsDialogRequest apps = dialog.AddComponent<AppsDialogRequest>();
		IconScroller scroller = dialog.AddComponent<IconScroller>();
		SlotsServerRequest request = dialog.AddComponent<SlotsServerRequest>();
		dialog.AddComponent<UnityAdsExample>();
		Set(request, "serverUrl", serverUrl);

		// The hud is built from the field's own type and stored into apps only once its fields are
		// filled. That keeps the values even if the type is a struct, since SetValue then edits
		// the boxed copy.
		object hud = Activator.CreateInstance(apps.GetType().GetField("hudElements", BindingFlags.Instance | BindingFlags.NonPublic).FieldType);
		foreach (var (name, renderer, states, x, y) in new[] {
			("LeaderBoard", "leaderBoardButton", "leaderBoardStates", -15f, -16f),
			("MoreCredits", "moreCreditsButton", "moreCredtisStates", 0f, -16f),
			("CollectBonus", "collectBonus", "collectBonusStates", 15f, -16f),
			("LeftArrow", "leftArrow", "leftArrowStates", -22f, 3.5f),
			("RightArrow", "rightArrow", "rightArrowStates", 22f, 3.5f) })
		{
			GameObject button = Button(name, dialog, x, y);
			Set(hud, renderer, button.GetComponent<SpriteRenderer>());
			Set(hud, states, new[] { button.GetComponent<SpriteRenderer>().sprite, Blank(name + "Pressed") });
			button.SetActive(!name.EndsWith("Arrow"));
		}
		Set(hud, "creditsText", Text("DialogCredits", dialog, -15, 16));
		Set(hud, "bonusText", Text("BonusText", dialog, 15, 16));
		Set(apps, "hudElements", hud);

		// The icon set is a root that starts at x = 52, the outRight spot, so it stays off screen
		// until an in trigger brings it to (0, 3.5).
		GameObject container = Make("IconSet", null, 52, 3.5f);
		Animator animator = container.AddComponent<Animator>();
		animator.triggerPositions = new Dictionary<string, Vector3> {
			{ "inRight", new Vector3(0, 3.5f, 0) }, { "inLeft", new Vector3(0, 3.5f, 0) },
			{ "outLeft", new Vector3(-52, 3.5f, 0) }, { "outRight", new Vector3(52, 3.5f, 0) } };
		for (int i = 0; i < 6; i++)
		{
			// Icon i = 4 starts at (52, -1.5), a local offset of (0, -5), so it shows at (0,
			// -1.5). Scale 4.4 turns its 2-unit collider into 8.8 units.
			GameObject icon = Button("Icon", container, 40 + 12 * (i % 3), 8.5f - 10 * (i / 3), 2f);
			icon.transform.localScale = new Vector3(4.4f, 4.4f, 1f);
			icon.SetActive(false);
		}
		container.SetActive(false);
		Set(apps, "iconScroller", scroller);
		Set(apps, "request", request);
		Set(apps, "uiController", ui);
		Set(apps, "iconContainer", container);

		machine.SetActive(true);
		dialog.SetActive(true);
		return ui;
	}

	// the N-th active object of that name, counting from 1
	public static GameObject Find(string name, int n = 1) =>
		Engine.Objects.Where(go => go.activeInHierarchy && go.name == name).ElementAtOrDefault(n - 1);

	public static void Run(string command)
	{
		string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		switch (words.FirstOrDefault())
		{
			// Press and release each take a frame, and one more frame follows below.
			case "tap":
				GameObject target = Find(words[1], words.Length > 2 ? int.Parse(words[2]) : 1);
				if (target == null) { Console.WriteLine("nothing named " + words[1] + " on screen"); return; }
				Vector3 at = target.transform.position;
				Engine.Press(at.x, at.y);
				Engine.Release(at.x, at.y);
				break;
			case "swipe":
				// Any word but left swipes right. A left swipe presses at (10, 8.5) on the top
				// icon row, drags through 7.5, 5, … to -10 over nine held frames, and releases
				// there, a drag of 20 units.
				float direction = words[1] == "left" ? -1f : 1f;
				Engine.Press(-10f * direction, 8.5f);
				for (int step = -4; step <= 4; step++)
				{
					Input.mousePosition = new Vector3(2.5f * step * direction, 8.5f, 0f);
					Engine.Frame();
				}
				Engine.Release(10f * direction, 8.5f);
				break;
			case "back":
				Engine.Back();
				break;
			case "wait":
				// The invariant culture makes 0.5 parse the same in every locale.
				Engine.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
				break;
			default:
				// This returns before the closing frame, but Main still prints the screen.
				Console.WriteLine("commands: tap NAME [N], swipe left|right, back, wait SECONDS");
				return;
		}
		Engine.Frame();
	}

	public static void Print()
	{
		// Objects print in creation order. One with both a TextMesh and a collider prints two
		// lines, and coordinates show at most one decimal, as in [Spin] 10,-25.
		foreach (GameObject go in Engine.Objects.Where(go => go.activeInHierarchy))
		{
			TextMesh text = go.GetComponent<TextMesh>();
			if (text != null) Console.WriteLine(go.name + ": " + text.text);
			Vector3 at = go.transform.position;
			if (go.GetComponent<Collider2D>() != null) Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "[{0}] {1:0.#},{2:0.#}", go.name, at.x, at.y));
		}
		Console.WriteLine("--");
	}

	public static void Main(string[] args)
	{
		Build(args[0]);
		// About a tenth of a second of frames lets Start and the first Updates run before the
		// first screen prints.
		Engine.Run(0.1f);
		Print();
		for (string line; (line = Console.ReadLine()) != null; Print()) Run(line);
	}
}
