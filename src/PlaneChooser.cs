using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Browses the planes; an available plane is saved as the selected one when reached or bought.
/// </summary>
public class PlaneChooser : MonoBehaviour
{
	public Planes planes;
	public Text nameText;
	public Text priceText;
	public float moveTime = 0.2f;

	private int planeId;
	private bool animating;

	private void Start()
	{
		planeId = PlayerProfile.instance.PlaneId;
		PlayerProfile.ChangedListeners += UpdateUI;
		// PlayerProfile hands Planes the unlocked ids in its own Start, so the first update waits
		// until every Start has run.
		Invoke("UpdateUI", 0);
	}

	public bool SelectNext()
	{
		return Select(planeId + 1);
	}

	public bool SelectPrevious()
	{
		return Select(planeId - 1);
	}

	/// <summary>
	/// Returns false at the ends. The new name fades in, and Animating stays true until it has.
	/// </summary>
	private bool Select(int id)
	{
		if (id < 0 || id >= planes.Count)
		{
			return false;
		}

		planeId = id;
		SaveSelected();
		UpdateUI();

		animating = true;
		iTween.ValueTo(gameObject, iTween.Hash(
			"from", 0f,
			"to", 1f,
			"time", moveTime,
			"onupdate", "OnNameAlphaChange",
			"oncomplete", "OnMoved",
			"ignoretimescale", true));

		return true;
	}

	private void OnNameAlphaChange(float alpha)
	{
		Color color = nameText.color;
		color.a = alpha;
		nameText.color = color;
	}

	private void OnMoved()
	{
		animating = false;
	}

	public void OnNext()
	{
		if (!animating && SelectNext())
		{
			SoundController.instance.PlayClick();
		}
	}

	public void OnPrevious()
	{
		if (!animating && SelectPrevious())
		{
			SoundController.instance.PlayClick();
		}
	}

	/// <summary>
	/// Buys the current plane when it is locked; BuyPlane refuses it when the coins can't pay.
	/// </summary>
	public void OnBuy()
	{
		if (CurrentPlaneAvailable)
		{
			return;
		}

		int price = planes.GetPrice(planeId);
		if (PlayerProfile.instance.BuyPlane(planeId, price))
		{
			ReportManager.instance.PlaneBought(price, planes.GetName(planeId));
			SaveSelected();
			UpdateUI();
		}
	}

	private void SaveSelected()
	{
		if (CurrentPlaneAvailable)
		{
			PlayerProfile.instance.SetSelectedPlane(planeId);
		}
	}

	/// <summary>
	/// The price shows only for a locked plane.
	/// </summary>
	private void UpdateUI()
	{
		nameText.text = planes.GetName(planeId);
		priceText.text = planes.GetPrice(planeId).ToString();
		priceText.gameObject.SetActive(!CurrentPlaneAvailable);
	}

	public bool CurrentPlaneAvailable
	{
		get
		{
			return planes.IsUnlocked(planeId);
		}
	}

	public bool Animating
	{
		get
		{
			return animating;
		}
	}
}
