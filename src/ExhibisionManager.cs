/*
 * Acts as a hidden reset. The tenth click on this object opens a yes/no dialog whose yes action
 * deletes all PlayerPrefs and whose no action is null. Because only exactly the tenth click
 * matches, later clicks never reopen it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using ELDETEC;

public class ExhibisionManager : MonoBehaviour, IPointerClickHandler
{
    protected int tapCounter = 0;

    // Use this for initialization
    void Start () {
    
    }
    
    // Update is called once per frame
    void Update () {
    
    }


    public virtual void OnPointerClick(PointerEventData event_data)
    {
        tapCounter++;

        if(tapCounter==10)
        {
            CommonDialogManagerEx.Instance.SetDialog("セーブを削除しますか？", () =>
            {
                PlayerPrefs.DeleteAll();
            }, null);
            CommonDialogManagerEx.Instance.EnterDialog();
        }
    }

}
