/*
 * Drives the secretary's tip balloon: a tap opens it with the next rotating tip or a one-off
 * special message, and a later tap closes it. A small state machine with 0.3 second open and close
 * phases ignores taps until the balloon is idle. State changes requested during a frame take
 * effect at the start of the next Update.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using ELDETEC;

public class TipsController : MonoBehaviour, IPointerClickHandler {
	protected enum EState {
		open,
        openIdle,
        close,
        closeIdle
    }

    public const int cTipsKeyOverDeadline = 2510;
    public const int cTipsKeySuccess = 2511;
    public const int cTipsKeyBigSuccess = 2513;

    [SerializeField]
    protected BalloonController balloon;

    [SerializeField]
    protected Text text;

    [SerializeField]
    protected SecretaryController secretary;

    /// <summary>
    /// Text keys shown in this array order; the persisted counter indexes into it.
    /// </summary>
    protected int[] tipsKeys = {
        2500,
        2509,
        2501,
        2507,
        2502,
        2508,
        2503,
        2512,
        2504,
        2505,
        2506
    };
    protected bool isSetSpecialKey = false;
    protected int specialKey = 0;
    /// <summary>
    /// Index of the next tip, loaded from and saved to PlayerPrefs so the rotation survives
    /// restarts.
    /// </summary>
    protected int tipsCounter;

    protected EState currState;
    protected EState nextState;
    protected int stateCounter;
    protected float stateTimer;


    private void Awake () {
        stateCounter = 0;
        stateTimer = 0f;
        currState = EState.closeIdle;
        nextState = EState.closeIdle;

        tipsCounter = PlayerPrefs.GetInt (PrefKeys.tipsCounter, 0);
    }

    private void Update () {
        stateCounter++;
        stateTimer += Time.deltaTime;


        // 状態が変わったときの処理
        if (currState != nextState) {
            // Applying the requested state here resets counter and timer, so each phase times
            // itself from zero.
            currState = nextState;
            stateCounter = 0;
            stateTimer = 0f;
        }

        switch (currState) {
            case EState.open:
                updateOpen ();
                break;

            case EState.close:
                updateClose ();
                break;
        }
    }


    private void changeState (EState next_state) {
        nextState = next_state;
    }


    private void updateOpen () {
        // After 0.3 s the opening phase settles into openIdle, where taps are accepted again.
        if (stateTimer > 0.3f) {
            changeState (EState.openIdle);
        }
    }

    private void updateClose () {
        if (stateTimer > 0.3f) {
            changeState (EState.closeIdle);
        }
    }


    public void SetSpecialKey (int k) {
        specialKey = k;
        isSetSpecialKey = true;
    }


    public void SetTips () {
        // A special key is used once and then cleared, and it does not advance the rotation.
        if (isSetSpecialKey) {
            text.text = TranslateManager.Instance.GetText (specialKey.ToString ());
            isSetSpecialKey = false;
        }
        else {
            text.text = TranslateManager.Instance.GetText (tipsKeys [tipsCounter].ToString ());
            // Wraps to 0 after the last key: with 11 keys, index 10 is followed by 0.
            tipsCounter = (tipsCounter + 1) % tipsKeys.Length;
            PlayerPrefs.SetInt (PrefKeys.tipsCounter, tipsCounter);
        }
    }

    public void CloseBalloon () {
        balloon.Close ();
        changeState (EState.close);
    }

    public void CloseImmediately() {
        balloon.CloseImmediately();
        changeState(EState.closeIdle);
    }

    public void OpenBalloon () {
        SetTips ();
        balloon.Open ();
        secretary.StartLipSync ();
        changeState (EState.open);
    }


    public virtual void OnPointerClick (PointerEventData event_data) {
        // Taps during the open or close phase match neither branch and are ignored.
        if (currState == EState.openIdle) {
            SoundManager.Instance.PlaySe ("rotate");
            CloseBalloon ();
        }
        else if (currState == EState.closeIdle) {
            SoundManager.Instance.PlaySe ("rotate");
            OpenBalloon ();
        }
    }

}
