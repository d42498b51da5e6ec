/*
 * Holds a car's catalogue data, such as price, pack, reward type, collectable type, colour and
 * icon, and derives its settings key and bought state from id. Initialize copies each field from
 * another InfoCar. For paintable cars it applies the stored colour, or defaultColor, to the body
 * and each paintable LOD mesh. For challenge-reward cars it loads challenge data. Bought state is
 * kept in SettingsManager, not in this object.
 */
using UnityEngine;

public class InfoCar : MonoBehaviour
{
  	public enum PurchasablePack
    {
      	none, 
      	pack1, 
      	pack2,
      	pack3,
      	pack4
    }

  	public enum ChallengeRewardType
    {
      	NONE,
      	TRIAL,
      	RADAR,
      	CRASHABLE
    }

  	[HideInInspector]
  	public string keyCarForSettingsManager
    {
      	get
        {
          	// Example: id 7 gives "keyCar7"; changing this format orphans previously stored
          	// purchases.
          	return "keyCar" + id;
        }
    }
  
    public bool isChallangeReward
  	{
      	get
      	{
        	return !(challegeRewardType == ChallengeRewardType.NONE);
      	}
  	}

    public string idName;
    public int id = 0;
    public Color defaultColor;
    public bool paintable;

    [HideInInspector]
    public bool isCollectable
    {
        get
        {
          return !(collectableType == Collectables.CollectableType.None);
        }
    }

    public bool isBought
    {
        get
        {
			// The car whose id matches the first entry of Manager's carsInfoPrefabs always counts
			// as bought, whatever is stored.
			return MySingleton<Manager>.Instance.carsInfoPrefabs [0].id == id || SettingsManager.IsCarBought (keyCarForSettingsManager);
        }
        set
        {
           SettingsManager.SetCarBought(keyCarForSettingsManager, value);
        }
    }

  	public bool purchasable = false;	// true if the individual needs to buy the car
    public bool dailyReward = false;
    public ChallengeRewardType challegeRewardType = ChallengeRewardType.NONE;
  	public ChallangeInfoCarExtension challangeExtension = null;
  	
  	public PurchasablePack purchasablePack = PurchasablePack.none;
    
  	public float price = 0;
    public Collectables.CollectableType collectableType;
    public int quantity = 0;
    
    public bool mustBeLoggedInFacebook = false;
    
    public string iconName;

    public void Initialize(InfoCar info)
    {
        id = info.id;
        price = info.price;
        collectableType = info.collectableType;
        quantity = info.quantity;
        mustBeLoggedInFacebook = info.mustBeLoggedInFacebook;
        idName = info.idName;
        defaultColor = info.defaultColor;
        paintable = info.paintable;
        iconName = info.iconName;
        purchasable = info.purchasable;
        purchasablePack = info.purchasablePack;
		challangeExtension = info.challangeExtension;
      	dailyReward = info.dailyReward;
      	challegeRewardType = info.challegeRewardType;
    
        if (paintable)
        {
            // A paintable car needs a CarVisuals component on the same object.
            CarVisuals carVisuals = gameObject.GetComponent<CarVisuals>();
            carVisuals.Body.renderer.material.color = SettingsManager.GetCarColor(this.id, this.defaultColor); 
            
            if (carVisuals.paintableLODMesh != null && carVisuals.paintableLODMesh.Length > 0)
            {
                for (int i = 0; i < carVisuals.paintableLODMesh.Length; ++i)
                {
                    carVisuals.paintableLODMesh[i].renderer.material.color = SettingsManager.GetCarColor(this.id, this.defaultColor);
                }
            }
        }
          
    	// Runs after challangeExtension has been copied from info, so the source must carry an
    	// extension whenever its reward type is not NONE.
    	if (isChallangeReward) {
        	challangeExtension.LoadPlayerPref(); 
    	}          
    }
}
