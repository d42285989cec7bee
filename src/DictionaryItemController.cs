/*
 * One dictionary cell for a building: Init stores its index into BuildingData.Datas and sets the
 * background color and sprite, and Invalidate re-reads from GameVariables whether the building is
 * open and tints the sprite with Colors.openClose.
 */
using UnityEngine;
using UnityEngine.UI;

public class DictionaryItemController : MonoBehaviour
{
    public bool IsOpened { get; set; }

    int productId;

    [SerializeField]
    protected Image bg;

    [SerializeField]
	protected Image image;

    // Use this for initialization
    void Start()
    {

    }

    public void Init(int product_id)
    {
        productId = product_id;
        var data = BuildingData.Datas[productId];

        bg.color = Colors.blockType[(int)data.blockType];
        image.sprite = data.sprite;

        Invalidate();
    }

    public void Invalidate()
    {
        IsOpened = GameVariables.Instance.IsBuildingOpen(productId);
        image.color = Colors.openClose[IsOpened ? 0 : 1];
    }
}
