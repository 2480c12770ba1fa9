/*
 * Base for animated menus. Show fades the canvas group from 0 to 1 while scaling from hiddenScale
 * down to normal size. Hide fades out, scales back up and then calls OnHidden so subclasses can
 * react. Animating is cleared on Show and set on Hide, which lets subclasses ignore input during
 * the exit. The tweens ignore time scale, so they run while the game is paused.
 */
using UnityEngine;

public class GameMenu : MonoBehaviour
{
	public float showDelay = 0;
	public float showTime = 0.4f;
	public float hideTime = 0.4f;
	public float fadeHideTime = 0.2f;
	public float hiddenScale = 3;

	public RectTransform containerRectTransform;
	public bool iPhoneXChangeY;

	protected CanvasGroup canvasGroup;
	protected bool animating;

	protected virtual void Awake()
	{
	}

	protected virtual void Start()
	{
		canvasGroup = GetComponent<CanvasGroup>();
	}

	public virtual void Show()
	{
		// Stopping a running hide tween keeps its OnHidden from firing after the menu reopens.
		iTween.Stop(gameObject);

		animating = false;

		OnAlphaChange(0);
		transform.localScale = new Vector3(hiddenScale, hiddenScale, 1);
		iTween.ValueTo(gameObject, iTween.Hash(
			"from", 0f,
			"to", 1f,
			"delay", showDelay,
			"time", showTime,
			"onupdate", "OnAlphaChange",
			"ignoretimescale", true));

		iTween.ScaleTo(gameObject, iTween.Hash(
			"scale", Vector3.one,
			"delay", showDelay,
			"time", showTime,
			"ignoretimescale", true));
	}

	public virtual void Hide()
	{
		animating = true;

		iTween.ValueTo(gameObject, iTween.Hash(
			"from", 1f,
			"to", 0f,
			"time", fadeHideTime,
			"onupdate", "OnAlphaChange",
			"easetype", iTween.EaseType.linear,
			"ignoretimescale", true));

		iTween.ScaleTo(gameObject, iTween.Hash(
			"scale", new Vector3(hiddenScale, hiddenScale, 1),
			"time", hideTime,
			"easetype", iTween.EaseType.easeOutSine,
			"oncomplete", "OnHidden",
			"ignoretimescale", true));
	}

	protected virtual void OnAlphaChange(float alpha)
	{
		canvasGroup.alpha = alpha;
	}

	protected virtual void OnHidden()
	{
	}
}
