/*
 * Switches a button between two sprite-and-transition sets according to Toggled. Awake applies the
 * untoggled set, and every assignment to Toggled reapplies the matching set, even when the value
 * is unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleButton : MonoBehaviour 
{
	public Sprite image;
	public SpriteState spriteState;
	public Sprite toggleImage;
	public SpriteState toggleSpriteState;
	
	Button button;

	bool toggled;

	void Awake()
	{
		button = GetComponent<Button>();

		ToggleChanged();
	}

	void ToggleChanged()
	{
		if (toggled) 
		{
			button.image.sprite = toggleImage;
			button.spriteState = toggleSpriteState;
		}
		else 
		{
			button.image.sprite = image;
			button.spriteState = spriteState;
		}
	}

	public bool Toggled 
	{
		get 
		{
			return toggled;
		}

		set
		{
			toggled = value;
			ToggleChanged();
		}
	}
}
