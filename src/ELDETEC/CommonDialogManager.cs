/*
 * Shows the shared yes/no dialog: SetDialog puts the message and keeps the two actions, EnterDialog
 * opens the panel and ExitDialog closes it. Each button closes the dialog and then runs its action
 * once (none when it is null), so the action may open the dialog again.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace ELDETEC
{
	//! 共通ダイアログ管理クラス
	public class CommonDialogManager : SingletonMonoBehaviour<CommonDialogManager>
	{
		[SerializeField] protected GameObject dialogObj;
		[SerializeField] protected Text messageText;

		protected Action yesAction;
		protected Action noAction;

		public void SetDialog(string message, Action yes_button_action, Action no_button_action)
		{
			messageText.text = message;
			yesAction = yes_button_action;
			noAction = no_button_action;
		}

		public void EnterDialog()
		{
			dialogObj.SetActive(true);
		}

		public void ExitDialog()
		{
			dialogObj.SetActive(false);
		}

		public void YesButtonCallback()
		{
			close(yesAction);
		}

		public void NoButtonCallback()
		{
			close(noAction);
		}

		private void close(Action action)
		{
			yesAction = null;
			noAction = null;
			ExitDialog();
			if (action != null)
			{
				action();
			}
		}
	}
}
