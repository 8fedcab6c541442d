using UnityEngine;

public class GeneralData {

	private static GeneralData instance;

	// a row per reel, left to right: symbol indices weighted by repetition, -1 for a blank
	public int[][] reelChance;
	// symbol index to sprite index
	public int[] gameSymbols = { 0, 1, 2, 3, 4, 5, 6 };
	public Sprite[] reelSprites;

	public static GeneralData getInstance(){
		if (instance == null) {
			instance = new GeneralData ();
		}
		return instance;
	}

	private GeneralData(){
		// blanks first, then the bars (0 blue, 2 red, 3 white), the sevens (6 blue, 5 red, 4 white), the star (1) rarest
		int[] reel = { -1, -1, -1, -1, -1, -1, 0, 0, 0, 2, 2, 2, 3, 3, 3, 4, 4, 5, 5, 6, 6, 1 };
		reelChance = new int[][] { reel, reel, reel };

		// the reel art is missing: a blank placeholder stands for each symbol
		reelSprites = new Sprite[gameSymbols.Length];
		for (int i = 0; i < reelSprites.Length; i++) {
			reelSprites[i] = Sprite.Create (new Texture2D (64, 64), new Rect (0, 0, 64, 64), new Vector2 (0.5f, 0.5f));
			reelSprites[i].name = "fruits_" + i;
		}
	}
}
