/*
 * Drives one store package tile. UpdateState looks up the package through the button's callback
 * parameter in the store table, then shows one of two views. An unlocked package gets an
 * "unlocked" label, the mask and a disabled button. A locked one gets the price, an optional
 * rebate badge and an enabled button. Price and Rebate must be set before calling it.
 */
using UnityEngine;

public class InAppGuiController : MonoBehaviour
{
	public SpriteButton Button = null;
	
	public GameObject BackgroundMask = null;
	
	public GameObject PriceContainerObj = null;
	public GameObject RebateContainerObj = null;
	
	public TextMesh PackagePrice = null;
	public TextMesh RebateText = null;
	
	public float Price;
	public float Rebate;
	
	public string BundleID
	{
		get
		{
			return ProjectConfig.BlooBuzzStore_Gobber[Button.CallbackParameter];
		}
	}
	
	public void UpdateState()
	{
		if(MarketScreen.IsPackageUnlocked(BundleID))
		{
			RebateContainerObj.SetActiveRecursively(false);
			BackgroundMask.SetActiveRecursively(true);
			
			PackagePrice.text = TagManager.instance.Get(Tags.Text.T_UNLOCKED_ITEM);
			PackagePrice.characterSize = 4.0f;
			
			Button.SetButtonState(false);
		}
		else
		{
			PriceContainerObj.SetActiveRecursively(true);
			RebateContainerObj.SetActiveRecursively(true);
			
			PackagePrice.gameObject.SetActiveRecursively(true);

			
			BackgroundMask.SetActiveRecursively(false);
			PackagePrice.characterSize = 5.5f;
			PackagePrice.text = Price + "$" ;
			// The percentage text below is written either way; only the container's visibility
			// depends on Rebate being zero.
			if(Rebate == 0)
			{
				RebateContainerObj.SetActiveRecursively(false);
			}
			else
			{
				RebateContainerObj.SetActiveRecursively(true);
			}
			RebateText.text = Rebate + "%";
			
			
			Button.SetButtonState(true);
		}
	}
}
