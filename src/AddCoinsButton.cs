/*
 * Dims the add-coins button to 30% opacity and stops its pulse when inactive, and restores full
 * opacity and pulsing when active.
 */
using UnityEngine;
using UnityEngine.UI;

public class AddCoinsButton : MonoBehaviour
{
	public const string PULSE_ATTRIBUTE = "Pulse";

	[SerializeField]
	private Animator pulseAnimator;

	private Button button;

	private void Awake()
	{
		button = GetComponent<Button>();
	}

	public void SetActive(bool active)
	{
		Color color = button.targetGraphic.color;
		color.a = active ? 1 : 0.3f;
		button.targetGraphic.color = color;

		pulseAnimator.SetBool(PULSE_ATTRIBUTE, active);
	}
}
