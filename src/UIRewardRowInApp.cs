/*
 * Fills one in-app purchase row. The title comes from Localization with the enum name as key, and
 * the reward text is a fixed number per pack.
 */
using UnityEngine;

public class UIRewardRowInApp : MonoBehaviour
{
	public enum Item { miniPack, smallPack, mediumPack, bigPack, megaPack, exclusivePack }
	
	[SerializeField]
	private UILabel taskTitle;
	
	[SerializeField]
	private UILabel reward;
	
	
	public Item item;
	
	void Start ()
	{
		RefreshGUI();
	}
	
	private void RefreshGUI ()
	{
		taskTitle.text = Localization.Get(item.ToString());
		switch(item)
		{
		case Item.miniPack:
			reward.text = 1000.ToString();
			break;
		case Item.smallPack:
			reward.text = 5500.ToString();
			break;
		case Item.mediumPack:
			reward.text = 11500.ToString();
			break;
		case Item.bigPack:
			reward.text = 24000.ToString();
			break;
		case Item.megaPack:
			reward.text = 62500.ToString();
			break;
		case Item.exclusivePack:
			reward.text = 200000.ToString();
			break;
		}
		
		// Recentring runs after the reward text is set so it uses the new label size, and is
		// skipped when the label has no UIAutoResizeLabel.
		UIAutoResizeLabel uiAutoResizeLabel = reward.GetComponent<UIAutoResizeLabel>();
		if (uiAutoResizeLabel) {
			uiAutoResizeLabel.RecenterInParent();
		}
	}
}
