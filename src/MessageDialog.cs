/*
 * Fills in the title and message, picks the icon by MessageType (TRUE index 0, FALSE index 1) and
 * activates its object, so typeIcons needs one sprite per value.
 */
using UnityEngine;

public class MessageDialog : MonoBehaviour {

	public enum MessageType {
		TRUE,
		FALSE
	}

	[SerializeField]
	private TextMesh title;
	[SerializeField]
	private TextMesh message;
	[SerializeField]
	private SpriteRenderer icon;
	// good news and failure, in the order of MessageType
	[SerializeField]
	private Sprite[] typeIcons;

	public void show(string title, string message, MessageType type){
		this.title.text = title;
		this.message.text = message;
		this.icon.sprite = typeIcons[(int)type];
		gameObject.SetActive (true);
	}
}
