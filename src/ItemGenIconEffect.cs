/*
 * Sets up a pop-up icon for an item reward. It picks the sprite by item type, stores the target
 * position in the parent's local space, makes the animator rise 200 units from the current
 * position and shows the count, e.g. "x3".
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemGenIconEffect : CityResGenIconEffect {
	public void Set(EItemType t, Vector3 target_world_pos, int num) {
		this.image.sprite = GameVariables.Instance.ItemIcons[(int)t];

		this.localTargetPos = this.cachedTransform.parent.InverseTransformPoint(target_world_pos);

		this.animator.gameObject.SetActive(true);
		this.animator.positionFrom = this.cachedTransform.localPosition;
		this.animator.positionTo = this.animator.positionFrom + new Vector3(0, 200, 0);

		this.text.text = "x" + num.ToString();
	}
}
