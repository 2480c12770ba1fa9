/*
 * Turns two hold-down buttons into a turn of 1, -1 or 0. Left wins when both are held, and reverse
 * swaps the signs.
 */
using UnityEngine;

public class ButtonsInput : MonoBehaviour
{
	public bool reverse;

	private bool leftButtonPressed;
	private bool rightButtonPressed;

	public void OnLeftButtonDown()
	{
		leftButtonPressed = true;
	}

	public void OnLeftButtonUp()
	{
		leftButtonPressed = false;
	}

	public void OnRightButtonDown()
	{
		rightButtonPressed = true;
	}

	public void OnRightButtonUp()
	{
		rightButtonPressed = false;
	}

	public void Disable()
	{
		// Both flags are cleared so a press that was down when the buttons were switched off or on
		// doesn't keep turning.
		leftButtonPressed = rightButtonPressed = false;
		gameObject.SetActive(false);
	}

	public void Enable()
	{
		leftButtonPressed = rightButtonPressed = false;
		gameObject.SetActive(true);
	}

	public int NormalizedTurn
	{
		get 
		{
			if (leftButtonPressed)
			{
				return reverse ? -1 : 1;
			}

			if (rightButtonPressed)
			{
				return reverse ? 1 : -1;
			}

			return 0;
		}
	}
}
