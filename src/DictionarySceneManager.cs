/*
 * Shows the building dictionary as a sliding panel of grid cells, one per BuildingData entry.
 * Start sizes the scroll content to fit all rows. The first EnterScene instantiates the cells, and
 * every EnterScene refreshes their open state and the opened/total count before sliding in.
 * ExitScene switches back to the menu scene and hides the panel once the slide-out completes.
 */
using UnityEngine;
using UnityEngine.UI;
using ELDETEC;
using Mathf = UnityEngine.Mathf;

public class DictionarySceneManager : SingletonMonoBehaviour<DictionarySceneManager>
{
    [SerializeField]
    protected SlideInSceneObjController sceneObj;

    [SerializeField]
    protected GameObject dictionaryItemPrehab;

    [SerializeField]
    protected Transform itemsRoot;

    [SerializeField]
    protected Text countText;

    [SerializeField]
    protected RectTransform contentTransform;

    [SerializeField]
    protected GridLayoutGroup gridLayoutGroup;

    protected bool isLoaded = false;
    protected DictionaryItemController[] itemCtrls;

    // Use this for initialization
    protected void Start()
    {
        sceneObj.gameObject.SetActive(true);

        sceneObj.Init();

        // A content width of 600 with a cell width of 200 gives 3 cells per row; 10 buildings then
        // need ceil(10/3) = 4 rows, so the height is 4 cell heights.
        int itemNumInLine = (int)Mathf.Floor(contentTransform.sizeDelta.x / gridLayoutGroup.cellSize.x);
        int buildingsNum = (int)Mathf.Ceil((float)BuildingData.Datas.Length / itemNumInLine);

        float height = gridLayoutGroup.cellSize.y * buildingsNum;

        contentTransform.sizeDelta = new Vector2(contentTransform.sizeDelta.x, height);

        sceneObj.gameObject.SetActive(false);
    }

    [ContextMenu("EnterScene")]
    public void EnterScene()
    {
        SystemManager.Instance.ChangeScene(EScene.dictionary);

        sceneObj.gameObject.SetActive(true);
        ELDETEC.SoundManager.Instance.PlaySe("click");

        // Cells are built only on the first entry, and later entries reuse them.
        if (!isLoaded)
        {
            itemCtrls = new DictionaryItemController[BuildingData.Datas.Length];

            for (int i = 0; i < BuildingData.Datas.Length; i++)
            {
                var itemObj = Instantiate(dictionaryItemPrehab, itemsRoot);
                var itemCtrl = itemObj.GetComponent<DictionaryItemController>();

                itemCtrl.Init(i);

                itemCtrls[i] = itemCtrl;
            }
            isLoaded = true;
        }

        InvalidateAllItems();

        sceneObj.SlideIn();
    }

    [ContextMenu("ExitScene")]
    public void ExitScene()
    {
        SystemManager.Instance.ChangeScene(EScene.menu);
        ELDETEC.SoundManager.Instance.PlaySe("rotate");
        sceneObj.SlideOut().OnComplete(() =>
        {
            sceneObj.gameObject.SetActive(false);
        });
    }

    /// <summary>
    /// Needs itemCtrls, which exists only after the first EnterScene; with 7 of 10 buildings opened
    /// the text reads 7/10.
    /// </summary>
    public void InvalidateAllItems()
    {
        int count = 0;

        for(int i=0; i<itemCtrls.Length; i++)
        {
            itemCtrls[i].Invalidate();
            if(itemCtrls[i].IsOpened)
            {
                count++;
            }
        }

        countText.text = count.ToString() + "/" + itemCtrls.Length.ToString();
    }
}
