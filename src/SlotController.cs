/*
 * Drop-slot marker: Open shows it with an animation and a sound, while BlockOver and BlockOut tint
 * it as a dragged block enters or leaves, restoring an alternating base colour chosen by IsOdd.
 */
using UnityEngine;
using UnityEngine.UI;
using ELDETEC;

public class SlotController : MonoBehaviour 
{
	[SerializeField]
	protected Image image;

	[SerializeField]
	protected Image headImage;

	[SerializeField]
	protected CurveAnimator animator;

	protected Transform cachedTransform;
	public Transform CachedTransform { get { return cachedTransform; } }

	public bool IsOdd { get; set; }

	/// <summary>
	/// Guards the hover sound so it plays once on entering, not on every BlockOver call while the
	/// block stays over the slot.
	/// </summary>
	protected bool isOver;

	public void SetEnableHead(bool enable)
	{
		headImage.gameObject.SetActive(enable);
	}

	public void Open()
	{
		gameObject.SetActive(true);
		animator.Play();
		SoundManager.Instance.PlaySe("placementAppear");
	}

	void Awake()
	{
		cachedTransform = transform;
		isOver = false;
	}

	public void BlockOver()
	{
		if (!isOver) 
		{
			SoundManager.Instance.PlaySe("drag_ka");
		}
		image.color = Colors.slot[2];
		isOver = true;
	}

	public void BlockOut()
	{
		image.color = Colors.slot[IsOdd ? 1 : 0];
		isOver = false;
	}
}
