/*
 * Holds HUD sprites and renderers, and records each swapped renderer beside a sprite in two
 * index-paired lists.
 */
using UnityEngine;
using System.Collections;

namespace minigame
{
	[System.Serializable]
	public class HUDElements
	{
		public Sprite[] bgSprites;
		public Sprite[] rateThisApp;
		public Sprite[] rateThisAppClicked;
		public SpriteRenderer bgRenderer;
		public SpriteRenderer rateUsRenderer;

		public ArrayList lastRenderers;
		public ArrayList lastSprites;

		public HUDElements ()
		{
			lastSprites = new ArrayList ();
			lastRenderers = new ArrayList ();
		}

		public void AddUiElements (SpriteRenderer renderer, Sprite[] sprites)
		{
			// Needs at least two sprites: index 1 is shown, and index 0 is stored at the
			// renderer's list position.
			renderer.sprite = sprites [1];
			lastRenderers.Add (renderer);
			lastSprites.Add (sprites [0]);
		}
	}
}
