/*
 * Defines three achievements in two categories, each with a coin reward and a description string.
 * Start fills the per-category money and description tables, merges them into the intern
 * dictionaries and builds each category's member list; ApplyAchivement relies on all of this
 * having run. Claimed state is stored through SettingsManager under each achievement's enum name,
 * where 0 means still claimable. A claim credits the reward through BillingManager and shows a
 * popup panel for four seconds. It then checks whether the whole category is claimed, and if so
 * raises AchievementCategoryCompleted and stores the category as done.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class AchievementManager : MySingleton<AchievementManager>
{

	public GameObject prefabPanelAchievement;
	
	/// <summary>
	/// Created from prefabPanelAchievement on the first claim and re-enabled on later claims.
	/// </summary>
	private GameObject instantiatedPanelAchievement;
	
	public enum Achievement
	{
		MULTIPLAYER_PLAY_FACEBOOK_FRIEND,
		MULTIPLAYER_PLAY_FACEBOOK_FRIEND_FULL_ROOM,
		
		GENERAL_SHARE_SCREENSHOT_CAR_ON_FACEBOOK
	}
	
	/// <summary>
	/// Filled from the per-category tables by InitInternMoneyDictionary with Add, so an achievement
	/// in both category tables, or a second run of Start, throws on the duplicate key.
	/// ApplyAchivement reads internMoneyDictionary by indexer, so every claimable achievement needs
	/// a money entry.
	/// </summary>
	public Dictionary<Achievement, string> internDescriptionDictionary = new Dictionary<Achievement, string>();
	public Dictionary<Achievement, int> internMoneyDictionary = new Dictionary<Achievement, int>();
	
	public enum AchievementCategory {
		MULTIPLAYER,
		GENERAL
	}
	
	/// <summary>
	/// Every category starts false in Start and is set true by CheckIfCategoryCompleted;
	/// IsCategoryCompleted reads the stored SettingsManager value instead of this dictionary.
	/// </summary>
	public Dictionary<AchievementCategory, bool> categoriesCompleted = 
		new Dictionary<AchievementCategory, bool>();
	public Dictionary<AchievementCategory, List<Achievement>>
		achievementsByCategory = 
			new Dictionary<AchievementCategory, List<Achievement>>();
	
	public delegate void AchievementCategoryCompletedHandler(AchievementCategory achievementCategory);
	public event AchievementCategoryCompletedHandler AchievementCategoryCompleted;
	
	public Dictionary<AchievementCategory, string> categoryNameDictionary { get; set; }
	
	public Dictionary<Achievement, int> multiplayerAchievementDictionaryMoney { get; set; }
	public Dictionary<Achievement, string> multiplayerAchievementDictionaryDescription { get; set; }
	public Dictionary<Achievement, int> generalAchievementDictionaryMoney { get; set; }
	public Dictionary<Achievement, string> generalAchievementDictionaryDescription { get; set; }
	
	// Use this for initialization
	public void Start ()
	{
		categoryNameDictionary = new Dictionary<AchievementCategory, string> ();
		
		multiplayerAchievementDictionaryMoney = new Dictionary<Achievement, int>();
		multiplayerAchievementDictionaryDescription = new Dictionary<Achievement, string>();
		generalAchievementDictionaryMoney = new Dictionary<Achievement, int>();
		generalAchievementDictionaryDescription = new Dictionary<Achievement, string>();
		
		// Order matters: the four per-category tables must be filled before
		// InitInternMoneyDictionary copies them.
		InitAchievementsCategoryNames();
		InitMultiplayerAchievementDictionaryMoney();
		InitMultiplayerAchievementDictionaryDescription();
		InitGeneralAchievementDictionaryMoney();
		InitGeneralAchievementDictionaryDescription();
		InitInternMoneyDictionary();
		InitNumAchievementsCompleted();
		InitAchievementsByCategory();
	}
	
	private void InitNumAchievementsCompleted ()
	{
		foreach(AchievementCategory achievementCategory in Enum.GetValues(typeof(AchievementCategory)))
		{
			categoriesCompleted.Add (achievementCategory, false);
		}
	}
	
	private void InitAchievementsByCategory ()
	{
		List<Achievement> generalAchievementList = new List<Achievement> ();
		List<Achievement> multiplayerAchievementList = new List<Achievement>();
		
		// Each value is placed by GetCategory, so a new achievement lands in the right list purely
		// by its name prefix: MULTIPLAYER_PLAY_FACEBOOK_FRIEND goes to MULTIPLAYER and
		// GENERAL_SHARE_SCREENSHOT_CAR_ON_FACEBOOK to GENERAL.
		foreach(Achievement achievement in Enum.GetValues(typeof(Achievement)))
		{
			switch(GetCategory(achievement))
			{
			case AchievementCategory.GENERAL:
				generalAchievementList.Add (achievement);
				break;
			case AchievementCategory.MULTIPLAYER:
				multiplayerAchievementList.Add (achievement);
				break;
			}
		}
		
		achievementsByCategory[AchievementCategory.GENERAL] = generalAchievementList;
		achievementsByCategory[AchievementCategory.MULTIPLAYER] = multiplayerAchievementList;
	}
	
	private void InitInternMoneyDictionary () 
	{
		foreach(KeyValuePair<Achievement, int> pair in multiplayerAchievementDictionaryMoney)
		{
			internMoneyDictionary.Add (pair.Key, pair.Value);
		}
		
		foreach(KeyValuePair<Achievement, string> pair in multiplayerAchievementDictionaryDescription)
		{
			internDescriptionDictionary.Add (pair.Key, pair.Value);
		}
		
		foreach(KeyValuePair<Achievement, int> pair in generalAchievementDictionaryMoney)
		{
			internMoneyDictionary.Add (pair.Key, pair.Value);
		}
		
		foreach(KeyValuePair<Achievement, string> pair in generalAchievementDictionaryDescription)
		{
			internDescriptionDictionary.Add (pair.Key, pair.Value);
		}
	}
	
	private void InitAchievementsCategoryNames ()
	{
		categoryNameDictionary [AchievementCategory.GENERAL] = "general_achievements_category";
		categoryNameDictionary [AchievementCategory.MULTIPLAYER] = "multiplayer_achievements_category";
	}
	
	private void InitMultiplayerAchievementDictionaryMoney()
	{
		multiplayerAchievementDictionaryMoney [Achievement.MULTIPLAYER_PLAY_FACEBOOK_FRIEND] = 500;
		multiplayerAchievementDictionaryMoney [Achievement.MULTIPLAYER_PLAY_FACEBOOK_FRIEND_FULL_ROOM] = 2000;
	}
	
	private void InitMultiplayerAchievementDictionaryDescription()
	{
		multiplayerAchievementDictionaryDescription [Achievement.MULTIPLAYER_PLAY_FACEBOOK_FRIEND] = "multiplayer_facebook_friend";
		multiplayerAchievementDictionaryDescription [Achievement.MULTIPLAYER_PLAY_FACEBOOK_FRIEND_FULL_ROOM] = "multiplayer_facebook_friend_full_room";
	}
	
	private void InitGeneralAchievementDictionaryMoney()
	{
		generalAchievementDictionaryMoney [Achievement.GENERAL_SHARE_SCREENSHOT_CAR_ON_FACEBOOK] = 500;
	}
	
	private void InitGeneralAchievementDictionaryDescription()
	{
		generalAchievementDictionaryDescription [Achievement.GENERAL_SHARE_SCREENSHOT_CAR_ON_FACEBOOK] = "screenshot_car_facebook";
	}
	
	/// <summary>
	/// Returns false with no side effects once the achievement is stored as claimed. Storing the
	/// claim before CheckIfCategoryCompleted is what lets this achievement count as done in that
	/// check.
	/// </summary>
	public bool ApplyAchivement (Achievement achievement)
	{
		if(CanClaimReward(achievement))
		{
			SettingsManager.SetAchievement(achievement.ToString (), 1);
			BillingManager.CreditBalance(internMoneyDictionary[achievement]);
			ManagePnAchievement();
			CheckIfCategoryCompleted(achievement);
			return true;
		}
		
		return false;
	}
	
	
	/// <summary>
	/// A category is complete when none of its achievements can still be claimed. For example,
	/// MULTIPLAYER has two members, and after both are claimed the count is 2 &gt;= 2. Because the
	/// check runs only after a successful claim, the event fires on the claim that completes the
	/// category.
	/// </summary>
	private void CheckIfCategoryCompleted (Achievement achievement)
	{
		AchievementCategory category = GetCategory(achievement);
		List<Achievement> achievements = achievementsByCategory [category]; 
		int achievementsCompleted = 0;
		
		foreach(Achievement achievementCompleted in achievements)
		{
			if(!CanClaimReward(achievementCompleted))
			{
				achievementsCompleted++;
			}
		}
		
		if(achievementsCompleted >= achievements.Count)
		{
			categoriesCompleted [category] = true;
			
			if(AchievementCategoryCompleted != null)
				AchievementCategoryCompleted (category);
			
			SettingsManager.SetAchievementCategory(category.ToString ());
		}
	}
	
	public bool IsCategoryCompleted (AchievementCategory category)
	{
		return SettingsManager.GetAchievementCategory(category.ToString ()) == 1;
	}
	
	private void ManagePnAchievement()
	{
		if(instantiatedPanelAchievement == null)
		{
			instantiatedPanelAchievement = (GameObject) Instantiate (prefabPanelAchievement);
		}
		else
		{
			NGUITools.SetActive (instantiatedPanelAchievement, true);
		}
		
		// Invoke is called by method name, so renaming HideAchievementPanel breaks the hide
		// silently. A second claim within four seconds schedules another hide, and the earlier
		// pending hide can close the panel sooner.
		Invoke ("HideAchievementPanel", 4f);
	}
	
	private void HideAchievementPanel()
	{
		NGUITools.SetActive (instantiatedPanelAchievement, false);
	}
	
	public bool CanClaimReward (Achievement achievementType)
	{
		// An unset value reads as 0 and counts as claimable; ApplyAchivement writes 1.
		return SettingsManager.GetAchievement (achievementType.ToString()) == 0;
	}
	
	public AchievementCategory GetCategory (Achievement achievement) 
	{
		AchievementCategory category = AchievementCategory.GENERAL;
		
		// Any name without the MULTIPLAYER_ prefix falls back to GENERAL.
		if(achievement.ToString().StartsWith("MULTIPLAYER_"))
		{
			category = AchievementCategory.MULTIPLAYER;
		}
		
		return category;
	}
}
