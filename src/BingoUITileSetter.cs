/*
 * Sets a bingo tile view's label and sprite, and does nothing for a component that is not assigned
 * in the inspector.
 */
using UnityEngine;
using UnityEngine.UI;

public class BingoUITileSetter : MonoBehaviour
{
	[SerializeField()]
	private Text text;

	[SerializeField()]
	private Image image;

	public void SetText(string text)
	{
		if(this.text != null)
		{
			this.text.text = text;
		}
	}

	public void SetImage(Sprite sprite)
	{
		if(this.image != null)
		{
			this.image.sprite = sprite;
		}
	}
}
