using UnityEngine;

public class Symbol : MonoBehaviour {

	public bool hasStopped;

	private SpriteRenderer spriteRenderer;
	private float maxWidth;
	private float maxHeight;

	public Sprite Sprite {
		get {
			return spriteRenderer.sprite;
		}
		set {
			spriteRenderer.sprite = value;
		}
	}

	void Awake(){
		spriteRenderer = gameObject.AddComponent<SpriteRenderer>();
	}

	public void setMaxSizes(float width, float height){
		maxWidth = width;
		maxHeight = height;
	}

	// scales the symbol so that its sprite fits the max sizes, keeping its aspect
	public void setSizes(){
		Vector3 size = Sprite.bounds.size;
		float scale = System.Math.Min (maxWidth / size.x, maxHeight / size.y);
		transform.localScale = new Vector3 (scale, scale, 1f);
	}
}
