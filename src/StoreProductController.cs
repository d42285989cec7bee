/*
 * Drives one store entry for a building bought with diamonds. Init fills its image, price, colour
 * and explanation from BuildingData. Invalidate enables or hides the buy button and shows the
 * on/off toggle once the building is bought. Buying goes through a confirmation dialog; accepting
 * opens the building, charges the price and makes it the building in use for its type and level.
 * It then refreshes every product and the game's buildings before returning to the store scene.
 */
using UnityEngine;
using UnityEngine.UI;
using ELDETEC;

public class StoreProductController : MonoBehaviour 
{
	[SerializeField]
	protected Image bg;

	[SerializeField]
	protected Image image;
	
	[SerializeField]
	protected Text explanation;

	[SerializeField]
	protected Text priceText;

	[SerializeField]
	protected Button button;

	[SerializeField]
	protected ToggleSwitchController toggleButton;

	protected int price;
	protected int productId;

	/// <summary>
	/// Set to true whenever a store building is put into use; nothing in this class clears it.
	/// </summary>
	static public bool IsUseBuildingUpdated;

	void Start() 
	{
	}

	public void Init(BuildingData d)
	{
		this.productId = d.productId;
		this.price = d.price;
		
		image.sprite = d.sprite;
		priceText.text = price.ToString();
		bg.color = Colors.blockType[(int)d.blockType];
		
		// The explanation key depends on the building effect, with "1000" used for any effect not
		// listed.
		string message_key = "1000";
		if (d.effect == EBuildingEffect.scaleDiamond)
		{
			message_key = "1001";
		}
		else if (d.effect == EBuildingEffect.genResource)
		{
			message_key = "1002";
		}

		TagProcessor.Instance.SetProductLevel(d.level);
		// The rate is scaled by 100, so 0.05 is passed as 5.
		TagProcessor.Instance.SetProductRate(d.genRate * 100);
		TagProcessor.Instance.SetProductNumGen(d.genDiamond);
		TagProcessor.Instance.SetProductScale(d.resultScale);
        TagProcessor.Instance.SetProductType(d.blockType);
        explanation.text = TranslateManager.Instance.GetText(message_key);

		if (GameVariables.Instance.IsBuildingOpen(productId))
		{
			image.color = Colors.openClose[0];
		}
		else
		{
			image.color = Colors.openClose[1];
		}
	}

	public void Invalidate()
	{
		// The button is disabled when the price exceeds the diamond count or the building is
		// already open; for example, a 50-diamond product with 49 diamonds stays disabled.
		if(price > GameVariables.Instance.NumDiamond || hasPurchased()) 
		{
			button.interactable = false;
		}
		else
		{
			button.interactable = true;
		}

		// Once bought, the buy button gives way to the toggle.
		if (hasPurchased())
		{
			button.gameObject.SetActive(false);
			toggleButton.gameObject.SetActive(true);
		}
		else
		{
			button.gameObject.SetActive(true);
			toggleButton.gameObject.SetActive(false);
		}
		
		updateBuildingImages();
	}

	private bool hasPurchased()
	{
		return GameVariables.Instance.IsBuildingOpen(productId);
	}

	public void GoToPurchaseDialog()
	{
		// The scene switches to the dialog first. When the player can afford the product, the
		// dialog offers purchase or notPurchased; otherwise it shows only a message with no
		// callbacks.
		SystemManager.Instance.ChangeScene(EScene.storeItemDialog);
		if (price <= GameVariables.Instance.NumDiamond) 
		{
            CommonDialogManagerEx.Instance.SetDialog(
                                                      TranslateManager.Instance.GetText("2150"),
                                                      () => this.purchase(),
                                                      () => this.notPurchased() );
        }
        else
        {
            CommonDialogManagerEx.Instance.SetDialog(
                                                      TranslateManager.Instance.GetText("2151"),
                                                      null, null);
        }
		CommonDialogManagerEx.Instance.EnterDialog();
	}

	private void updateBuildingImages()
	{
		BuildingData data = BuildingData.Datas[productId];
		int using_build_id = GameVariables.Instance.GetUsingBuilding(data.blockType, data.level);
		Debug.Log("updateBuildingState : " + using_build_id.ToString() + "," + productId.ToString());
		// The image is lit only when this product is the building currently used for its type and
		// level; the toggle snaps to match without animating.
		if (using_build_id == productId)
		{
			image.color = Colors.openClose[0];
			bool is_on = toggleButton.GoToOnImmediately();
			Debug.Assert(is_on);
		}
		else
		{
			image.color = Colors.openClose[1];
			bool is_off = toggleButton.GoToOffImmediately();
			Debug.Assert(is_off);
		}
	}

	public void EnableBuilding()
	{
		useThisBuilding();
		// Both the game's buildings and every store entry are refreshed, so other toggles for the
		// same type and level update too.
		GameSceneManager.Instance.InvalidateBuildings();
		StoreSceneManager.Instance.InvalidateAllProducts();
	}

	public void DisableBuilding()
	{
		useDefaultBuilding();
		GameSceneManager.Instance.InvalidateBuildings();
		StoreSceneManager.Instance.InvalidateAllProducts();
	}

	protected void useThisBuilding()
	{
		var data = BuildingData.Datas[this.productId];
		GameVariables.Instance.SetUsingBuilding(data.blockType, data.level, this.productId);
		StoreProductController.IsUseBuildingUpdated = true;
	}

	protected void useDefaultBuilding()
	{
		var data = BuildingData.Datas[this.productId];
		// Unlike useThisBuilding, this leaves IsUseBuildingUpdated unchanged.
		GameVariables.Instance.SetUsingDefaultBuilding(data.blockType, data.level);
	}

	protected void purchase()
	{
		Debug.Log("Purchase !");
		GameVariables.Instance.SetBuildingOpen(productId, true);
		// The price is subtracted as a negative amount; affordability was checked when the dialog
		// opened.
		GameVariables.Instance.AddNumDiamond(-price);
		StoreSceneManager.Instance.UpdateNumDiamondOnStore();
		toggleButton.GoToOn();
		this.useThisBuilding();
		GameSceneManager.Instance.InvalidateBuildings();
		StoreSceneManager.Instance.InvalidateAllProducts();
		SystemManager.Instance.ChangeScene(EScene.store);
	}

	protected void notPurchased()
	{
		// Declining also returns to the store scene, with nothing changed.
		SystemManager.Instance.ChangeScene(EScene.store);
	}
	
}
