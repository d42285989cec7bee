/*
 * Drives a one-use button that asks the stock field for a supply. ResetCount re-arms it with one
 * use, OnClick spends that use, and MakeHaveUsed dims the button to half alpha and stops it taking
 * clicks.
 */
using UnityEngine;

public class ProceedStockButtonController : MonoBehaviour
{
    protected CanvasGroup canvasGroup;

    [SerializeField]
    protected GameObject blinkObj;

    [SerializeField]
    protected StockFieldController stockField;

    protected int count;

    public bool IsClickable() { return canvasGroup.blocksRaycasts; }

    void Start()
    {
        // canvasGroup is only assigned here, so IsClickable, ResetCount and MakeHaveUsed work only
        // after Start has run.
        canvasGroup = GetComponent<CanvasGroup>();
    }

    public void StartBlink() { blinkObj.SetActive( true ); }
    public void StopBlink() { blinkObj.SetActive( false ); }

    public void ResetCount()
    {
        count = 1;
        canvasGroup.blocksRaycasts = true;
        canvasGroup.alpha = 1.0f;
    }

    public void MakeHaveUsed()
    {
        count = 0;
        canvasGroup.blocksRaycasts = false;
        canvasGroup.alpha = 0.5f;
        StopBlink();
    }

    public void OnClick()
    {
        ELDETEC.SoundManager.Instance.PlaySe( "click" );
        stockField.RequestSupply();
        // With the single use from ResetCount, the first click brings count to 0 and disables the
        // button.
        count--;
        if (count <= 0)
        {
            MakeHaveUsed();
        }
    }
}
