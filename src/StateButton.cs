/*
 * Shows one of several sprite sets on a button, chosen by StateId. StateId is clamped to the list
 * range, so with three entries, setting 7 selects index 2. Awake applies state 0.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StateButton : MonoBehaviour 
{
	public List<ButtonImages> stateImages;

	Button button;

	int stateId;

	void Awake()
	{
		button = GetComponent<Button>();

		StateChanged();
	}

	void StateChanged()
	{
		button.image.sprite = stateImages[stateId].normalSprite;
		button.spriteState = stateImages[stateId].spriteState;
	}

	public int StateId 
	{
		get 
		{
			return stateId;
		}

		set
		{
			stateId = Mathf.Clamp(value, 0, stateImages.Count - 1);
			StateChanged();
		}
	}

	[Serializable]
	public class ButtonImages
	{
		public Sprite normalSprite;
		public SpriteState spriteState;
	}
}
