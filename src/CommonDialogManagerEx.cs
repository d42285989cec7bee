/*
 * Wraps ELDETEC.CommonDialogManager with three display modes: yes/no, loading and loading-failed.
 * Each mode toggles four of this object's child objects before forwarding EnterDialog, while the
 * message, exit and button callbacks pass straight through. SetDialog supplies the message and
 * both actions, and callers such as ExhibisionManager call it before EnterDialog.
 */
using System;
using UnityEngine;
using ELDETEC;

public class CommonDialogManagerEx : SingletonMonoBehaviour<CommonDialogManagerEx>
{
    [SerializeField]
    protected GameObject yesButton;

    [SerializeField]
    protected GameObject noButton;

    [SerializeField]
    protected GameObject loadingObj;

    [SerializeField]
    protected GameObject xButton;

    public void SetDialog(string message, Action yes_button_action, Action no_button_action)
    {
        ELDETEC.CommonDialogManager.Instance.SetDialog(message, yes_button_action, no_button_action);
    }

    public void EnterLoadingDialog()
    {
        // Loading mode shows only loadingObj and no button, so the dialog can only be closed from
        // code through ExitDialog.
        yesButton.SetActive(false);
        noButton.SetActive(false);
        loadingObj.SetActive(true);
        xButton.SetActive(false);

        ELDETEC.CommonDialogManager.Instance.EnterDialog();
    }


    public void EnterLoadingFailedDialog()
    {
        yesButton.SetActive(false);
        noButton.SetActive(false);
        loadingObj.SetActive(false);
        // Failure mode leaves the x button as the only visible control.
        xButton.SetActive(true);
        ELDETEC.CommonDialogManager.Instance.EnterDialog();
    }

    public void EnterDialog()
    {
        yesButton.SetActive(true);
        noButton.SetActive(true);
        loadingObj.SetActive(false);
        xButton.SetActive(false);
        ELDETEC.CommonDialogManager.Instance.EnterDialog();
    }

    public void ExitDialog()
    {
        ELDETEC.CommonDialogManager.Instance.ExitDialog();
    }

    public void YesButtonCallback()
    {
        ELDETEC.CommonDialogManager.Instance.YesButtonCallback();
    }

    public void NoButtonCallback()
    {
        ELDETEC.CommonDialogManager.Instance.NoButtonCallback();
    }
}
