/*
 * Asks the player for a store review on the results screen. SystemManager installs the condition
 * that marks a play worth asking after; IsAskTiming reports it, and AskToReview opens the common
 * yes/no dialog, whose yes opens the store page through the scene's rating button.
 */
using System;
using UnityEngine;
using ELDETEC;

public class AskReviewSceneManager : SingletonMonoBehaviour<AskReviewSceneManager> {
	[SerializeField]
	protected RatingButton ratingButton;

	private const string cMessageKey = "4001";

	/// <summary>
	/// Set by SystemManager on wake; no condition means never asking.
	/// </summary>
	public Func<bool> IsAskReviewCondition { get; set; }

	public bool IsAskTiming() {
		return IsAskReviewCondition != null && IsAskReviewCondition();
	}

	public void AskToReview() {
		CommonDialogManagerEx.Instance.SetDialog(TranslateManager.Instance.GetText(cMessageKey), () => {
			ratingButton.ClickCallback();
		}, null);
		CommonDialogManagerEx.Instance.EnterDialog();
	}
}
