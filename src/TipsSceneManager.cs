/*
 * Slides in the tips panel after a game ends and, once the slide completes, opens the tip balloon,
 * choosing a special message from how the game finished.
 */
using UnityEngine;
using UnityEngine.UI;
using ELDETEC;

public class TipsSceneManager : SingletonMonoBehaviour<TipsSceneManager> {

    [SerializeField]
    protected SlideInSceneObjController sceneObj;

    [SerializeField]
    protected TipsController tipsCtrl;


    void Start () {
        sceneObj.gameObject.SetActive (true);
        sceneObj.Init (false, false, false);
    }


    [ContextMenu("EnterScene")]
    public void EnterScene () {
        if (GameSceneManager.Instance.FinishReason == EFinishReason.overTurn || GameVariables.Instance.IsIgnoreDeadline) {
            tipsCtrl.SetSpecialKey (TipsController.cTipsKeyOverDeadline);
        }
        // Checked after the deadline case, so when both hold the success message wins;
        // enhanced-building use selects cTipsKeySuccess, otherwise cTipsKeyBigSuccess.
        if (GameSceneManager.Instance.FinishReason == EFinishReason.successed || GameVariables.Instance.IsIgnore100000people) {
            if (GameVariables.Instance.IsUseEnhancedBuilding ()) {
                tipsCtrl.SetSpecialKey (TipsController.cTipsKeySuccess);
            }
            else {
                tipsCtrl.SetSpecialKey (TipsController.cTipsKeyBigSuccess);
            }
        }

        // The balloon opens only after the slide-in tween completes.
        sceneObj.SlideIn ().OnComplete (() => {
            tipsCtrl.OpenBalloon ();
        });
    }

    public void ExitImmediately()
    {
        tipsCtrl.CloseImmediately();
        sceneObj.SlideOutImmediately();
    }
}
