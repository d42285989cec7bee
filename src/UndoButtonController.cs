/*
 * Controls the paid undo button, which is enabled each frame only when the player has enough
 * diamonds and a previous game state exists. A click only stores the price for the confirmation
 * text and asks the game manager to start the undo. ExecUndo then restores the state, charges the
 * price and doubles the next price.
 */
using UnityEngine;
using UnityEngine.UI;
using ELDETEC;
using Mathf = UnityEngine.Mathf;

public class UndoButtonController : MonoBehaviour {

    protected CanvasGroup canvasGroup;

    [SerializeField]
    protected Text priceText;

    protected int useCount;
    private int price;

    private bool isEnable;

    public int UseCount {
        get {
            return useCount;
        }
        set {
            useCount = value;
        }
    }

    public bool IsClickable () {
        return canvasGroup.blocksRaycasts;
    }

    public int Price {
        get {
            return price;
        }
    }

    private void Start () {
        canvasGroup = GetComponent<CanvasGroup> ();

        isEnable = false;
        canvasGroup.blocksRaycasts = false;
        canvasGroup.alpha = 0.5f;
    }

    public void Update () {
        bool valid_diamond = price <= GameVariables.Instance.NumDiamond;
        bool valid_prev_game_state = GameSceneManager.Instance.IsExistPrevGameStateData ();

        // Both conditions are evaluated every frame; SetEnable returns early when nothing changes.
        SetEnable (valid_diamond & valid_prev_game_state);
    }

    public void UpdatePrice () {
        updatePrice ();
    }

    private void updatePrice () {
        // Doubles per use: 40, 80, 160, 320 for use counts 0 to 3.
        price = (int)((float)40 * Mathf.Pow (2, useCount));
        priceText.text = price.ToString ();
    }

    public void Clear () {
        // A new game resets the price to 40 and leaves the button disabled until Update re-enables
        // it.
        useCount = 0;
        SetEnable (false);
        updatePrice ();
    }


    public void SetEnable (bool enable) {
        if (isEnable == enable)
            return;

        isEnable = enable;

        if (isEnable) {
            canvasGroup.blocksRaycasts = true;
            canvasGroup.alpha = 1f;
        }
        else {
            canvasGroup.blocksRaycasts = false;
            canvasGroup.alpha = 0.5f;
        }
    }

    public void ExecUndo () {
        // The restored day brings back its own undo count: charge and count on from the current one.
        int count = useCount;
        GameVariables.Instance.AddNumDiamond (-price);
        GameSceneManager.Instance.ReadPrevGameState ();
        useCount = count + 1;
        updatePrice ();

        ItemSceneManager.Instance.ExitScene ();
        GameSceneManager.Instance.GoToIdle();
    }


    public void OnClick () {
        SoundManager.Instance.PlaySe ("click");

        TagProcessor.Instance.SetUseDiamond (price);

        GameSceneManager.Instance.GoToUndo ();
    }
}
