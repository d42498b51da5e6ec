/*
 * Builds the data for an achievements panel and passes it to UIref.Init once, the first time the
 * component is enabled. OnEnable first marks collected items from saved stats. It then calls
 * GetChallengeScores, GetCarsInfo and GetChallengeScores again. The first pass fills the per-type
 * completed and total counters that GetCarsInfo copies into challenge-reward cars. GetCarsInfo
 * records the reward car of each challenge type, which only the second pass can attach to
 * challenge entries. Collectable groups and achievement categories are built last from Manager and
 * AchievementManager data, each as a nested list with one inner list per type, group or category.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Unibill;

public class AchievementsPanelLogic : MonoBehaviour {

    /// <summary>
    /// Each count must not exceed the number of leaderboard IDs added for that type in OnEnable
    /// (four each), because GetChallengeScores indexes those lists with i - 1 for i from 1 up to
    /// the count.
    /// </summary>
    public const int TOTAL_TRIAL_CHALLENGES = 4;
    public const int TOTAL_RADAR_CHALLENGES = 4;
    public const int TOTAL_CRASHABLES_CHALLENGES = 4;

    /// <summary>
    /// Localization keys for each challenge type's display name; GetChallengeScores appends a space
    /// and the challenge number to the localized text.
    /// </summary>
    public const string TRIAL_NAME = "challange_trial_name";
    public const string RADAR_NAME = "challange_radar_name";
    public const string CRASH_NAME = "challange_crashable_name";

    /// <summary>
    /// Icon names shared by challenge entries and by car entries that unlock through that challenge
    /// type.
    /// </summary>
    public const string TRIAL_NAME_ICON = "icon_trialchagenge";
    public const string RADAR_NAME_ICON = "icon_radarchagenge";
    public const string CRASH_NAME_ICON = "icon_crasheablechagenge";

    /// <summary>
    /// A challenge's save key is this base plus its 1-based number, so trial challenge 3 reads the
    /// key ending in "_03".
    /// </summary>
    public const string TRIAL_CHALLENGE_NAMEBASE_KEY = "chgBest_Trial__2Game_Trial_0";
    public const string RADAR_CHALLENGE_NAMEBASE_KEY = "chgBest_Radar__2Game_Radar_0";
    public const string CRASHABLES_CHALLENGE_NAMEBASE_KEY = "chgBest_Crashable__2Game_Crashable_0";

    /// <summary>
    /// Localized name given to every entry of the general collection group in GetCollectables.
    /// </summary>
    public const string COLLECTION_CATEGORY_NAME = "collection_general";

    public const string CITY_ECDS_CATEGORY_NAME = "collection_city";
    public const string FOREST_ECDS_CATEGORY_NAME = "collection_forest";
    public const string AIRPORT_ECDS_CATEGORY_NAME = "collection_airport";

    public const string DESERT_SUV_CATEGORY_NAME = "collection_desert_suv";
    public const string MOUNTAIN_SUV_CATEGORY_NAME = "collection_mountain_suv";
    public const string FOREST_SUV_CATEGORY_NAME = "collection_forest_suv";

    /// <summary>
    /// Receives all panel data in a single Init call from OnEnable.
    /// </summary>
    public UIAchievementsBehaviour UIref;

    /// <summary>
    /// Reward car per challenge type, recorded by GetCarsInfo and copied into every challenge entry
    /// of that type by GetChallengeScores; still null during the first GetChallengeScores call in
    /// OnEnable.
    /// </summary>
    private InfoCar trialCarReward;
    private InfoCar radarCarReward;
    private InfoCar crashableCarReward;

    /// <summary>
    /// Filled by GetChallengeScores and read by GetCarsInfo when it describes cars unlocked through
    /// a challenge type.
    /// </summary>
    private int trialChallengesTotal = 0;
    private int trialChallengesCompleted = 0;
    private int radarChallengesTotal = 0;
    private int radarChallengesCompleted = 0;
    private int crashChallengesTotal = 0;
    private int crashChallengesCompleted = 0;

    /// <summary>
    /// Leaderboard IDs per challenge type, rebuilt on every enable; position i - 1 belongs to
    /// challenge number i.
    /// </summary>
    private List<string> trialLeaderboards;
    private List<string> radarLeaderboards;
    private List<string> crashLeaderboards;

    /// <summary>
    /// Set once UIref.Init has run, so later enables skip rebuilding the panel data and only
    /// rebuild the leaderboard lists and collected flags.
    /// </summary>
    private bool initialize;

    /// <summary>
    /// Zone category names for the selected game; left empty for games the switch in OnEnable does
    /// not list, and only the first one is set for SanFrancisco.
    /// </summary>
    public string tempCategory_1 = string.Empty;
    public string tempCategory_2 = string.Empty;
    public string tempCategory_3 = string.Empty;

    void OnEnable(){
        trialLeaderboards = new List<string>();
        trialLeaderboards.Add(ChallangeManager.LEADERBOARDID_TRIAL_1);
        trialLeaderboards.Add(ChallangeManager.LEADERBOARDID_TRIAL_2);
        trialLeaderboards.Add(ChallangeManager.LEADERBOARDID_TRIAL_3);
        trialLeaderboards.Add(ChallangeManager.LEADERBOARDID_TRIAL_4);

        
        radarLeaderboards = new List<string>();
        radarLeaderboards.Add(ChallangeManager.LEADERBOARDID_RADAR_1);
        radarLeaderboards.Add(ChallangeManager.LEADERBOARDID_RADAR_2);
        radarLeaderboards.Add(ChallangeManager.LEADERBOARDID_RADAR_3);
        radarLeaderboards.Add(ChallangeManager.LEADERBOARDID_RADAR_4);
        
        crashLeaderboards = new List<string>();
        crashLeaderboards.Add(ChallangeManager.LEADERBOARDID_CRASHABLE_1);
        crashLeaderboards.Add(ChallangeManager.LEADERBOARDID_CRASHABLE_2);
        crashLeaderboards.Add(ChallangeManager.LEADERBOARDID_CRASHABLE_3);
        crashLeaderboards.Add(ChallangeManager.LEADERBOARDID_CRASHABLE_4);
        
        // Runs on every enable, before the guard, so collected flags are refreshed each time even
        // though the panel data below is built only once.
        ReadCollectablesProgress();
        if (!initialize)
        {
            // Example: for ExtremeSUVDriving the three fields become the forest, desert and
            // mountain SUV category names, in that order.
            switch (Manager.Instance.selectedGame)
            {
                case Manager.SelectedGame.ExtremeCarDriving:
                    tempCategory_1 = AchievementsPanelLogic.CITY_ECDS_CATEGORY_NAME;
                    tempCategory_2 = AchievementsPanelLogic.FOREST_ECDS_CATEGORY_NAME;
                    tempCategory_3 = AchievementsPanelLogic.AIRPORT_ECDS_CATEGORY_NAME;
                    break;

                case Manager.SelectedGame.ExtremeSUVDriving:
                    tempCategory_1 = AchievementsPanelLogic.FOREST_SUV_CATEGORY_NAME;
                    tempCategory_2 = AchievementsPanelLogic.DESERT_SUV_CATEGORY_NAME;
                    tempCategory_3 = AchievementsPanelLogic.MOUNTAIN_SUV_CATEGORY_NAME;
                    break;
                case Manager.SelectedGame.SanFrancisco:
                    tempCategory_1 = AchievementsPanelLogic.CITY_ECDS_CATEGORY_NAME;
                    break;
                default:
                    break;
            }

            // Order matters: this first pass produces the counters GetCarsInfo reads, and
            // GetCarsInfo produces the reward cars that only the second pass can place into
            // challenge entries; the first pass's lists are cleared and replaced.
            List<List<ChallengeEntryInfo>> challengesEntry = GetChallengeScores();
            List<CarEntryInfo> carsEntry = GetCarsInfo();
            challengesEntry.Clear();
            challengesEntry = GetChallengeScores();



            List<List<CollectablesEntryInfo>> collectablesEntry = GetCollectables();
            List<List<AchievementsEntryInfo>> achievementsEntry = GetAchievements();
            
            // The collectables and achievements lists may hold fewer inner lists than their
            // sources when groups are empty or a category is skipped.
            UIref.Init(carsEntry, challengesEntry,collectablesEntry,achievementsEntry);

            initialize = true;
        }
      
    }
    
    /// <summary>
    /// Describes how each car in carsInfoPrefabs is unlocked, producing one entry per car except
    /// cars no branch matches, which are logged and left out. The branches are tried in order and
    /// only the first match is used. A bought car is therefore Unlocked whatever its other flags,
    /// and a priced car takes a distance branch before any pack or challenge flag is checked. After
    /// the branch, every challenge-reward car is also remembered by reward type, and a later car of
    /// the same type replaces an earlier one.
    /// </summary>
    List<CarEntryInfo> GetCarsInfo(){
        List<CarEntryInfo> retVal = new List<CarEntryInfo>();

        foreach (InfoCar carInfo in Manager.Instance.carsInfoPrefabs)
        {
            CarEntryInfo entry;

            if (carInfo.isBought)
            {

                // Entries built with 2 also fill unlockInfo[1]; those built with 1 use only index
                // 0.
                entry = new CarEntryInfo(1);
                entry.carIconName = carInfo.iconName;
                entry.carID = carInfo.id;
                entry.infoCar = carInfo;
                entry.entryView = CarEntryView.Unlocked;
                entry.unlockInfo[0].completed = true;

                retVal.Add(entry);
            }
            else if (carInfo.collectableType == Collectables.CollectableType.None && carInfo.price > 0)
            {

                entry = new CarEntryInfo(1);
                entry.carIconName = carInfo.iconName;
                entry.carID = carInfo.id;
                entry.infoCar = carInfo;
                entry.entryView = CarEntryView.OneChallenge;
                entry.unlockInfo[0].completed = false;
                entry.unlockInfo[0].challengeKind = Challenge.Distance;
                entry.unlockInfo[0].challengeTarget = carInfo.price;
                entry.unlockInfo[0].challengePogress = Manager.Instance.stats.metersDrove;

                retVal.Add(entry);
            }
            else if (carInfo.collectableType != Collectables.CollectableType.None && carInfo.price > 0)
            {

                entry = new CarEntryInfo(2);
                entry.carIconName = carInfo.iconName;
                entry.carID = carInfo.id;
                entry.infoCar = carInfo;
                entry.entryView = CarEntryView.TwoChallenges;
                entry.unlockInfo[0].completed = false;
                entry.unlockInfo[0].challengeKind = Challenge.Distance;
                entry.unlockInfo[0].challengeTarget = carInfo.price;
                entry.unlockInfo[0].challengePogress = Manager.Instance.stats.metersDrove;
                entry.unlockInfo[1].completed = false;
                entry.unlockInfo[1].challengeKind = Challenge.Collectables;
                entry.unlockInfo[1].challengePogress = carInfo.quantity - Manager.Instance.stats.GetCollectablesRemainingForThisCar(carInfo);
                entry.unlockInfo[1].challengeTarget = carInfo.quantity;
                retVal.Add(entry);
            }
            else if (carInfo.isChallangeReward && carInfo.purchasablePack != InfoCar.PurchasablePack.none)
            {
               
                entry = new CarEntryInfo(2);
                entry.carIconName = carInfo.iconName;
                entry.carID = carInfo.id;
                entry.infoCar = carInfo;
                entry.entryView = CarEntryView.BuyPackAndChallenge;
				entry.unlockInfo[0].carPrice = 5500;

                // The credits balance is cast to int, dropping any fractional part.
                entry.unlockInfo[0].playerMoney = (int)Unibiller.GetCurrencyBalance("credits");

                switch (carInfo.challegeRewardType)
                {
                    case InfoCar.ChallengeRewardType.TRIAL:
                        entry.unlockInfo[1].challengesCompleted = trialChallengesCompleted;
                        entry.unlockInfo[1].challengesTotal = trialChallengesTotal;
                        entry.unlockInfo[1].iconUnlockOptionName = TRIAL_NAME_ICON;
                        break;
                    case InfoCar.ChallengeRewardType.RADAR:
                        entry.unlockInfo[1].challengesCompleted = radarChallengesCompleted;
                        entry.unlockInfo[1].challengesTotal = radarChallengesTotal;
                        entry.unlockInfo[1].iconUnlockOptionName = RADAR_NAME_ICON;
                        break;
                    case InfoCar.ChallengeRewardType.CRASHABLE:
                        entry.unlockInfo[1].challengesCompleted = crashChallengesCompleted;
                        entry.unlockInfo[1].challengesTotal = crashChallengesTotal;
                        entry.unlockInfo[1].iconUnlockOptionName = CRASH_NAME_ICON;
                        break;
                    // A reward type not listed here leaves the second slot's challenge fields
                    // unset.
                    default:
                        break;
                }


                retVal.Add(entry);
            }
            else if (carInfo.purchasable && carInfo.purchasablePack != InfoCar.PurchasablePack.none)
            {

                entry = new CarEntryInfo(1);
                entry.carIconName = carInfo.iconName;
                entry.carID = carInfo.id;
                entry.infoCar = carInfo;
                entry.entryView = CarEntryView.BuyPack;

				entry.unlockInfo[0].carPrice = 3500;

                entry.unlockInfo[0].playerMoney = (int)Unibiller.GetCurrencyBalance("credits");


                retVal.Add(entry);
            }
            else if (carInfo.purchasable && carInfo.purchasablePack == InfoCar.PurchasablePack.none)
            {

                entry = new CarEntryInfo(1);
                entry.carIconName = carInfo.iconName;
                entry.carID = carInfo.id;
                entry.infoCar = carInfo;
                entry.entryView = CarEntryView.BuyOption;
                entry.unlockInfo[0].carPrice = 3500;

                entry.unlockInfo[0].playerMoney = (int)Unibiller.GetCurrencyBalance("credits");

                retVal.Add(entry);
            }
            else if (carInfo.purchasablePack != InfoCar.PurchasablePack.none)
            {

                entry = new CarEntryInfo(1);
                entry.carIconName = carInfo.iconName;
                entry.carID = carInfo.id;
                entry.infoCar = carInfo;
                entry.entryView = CarEntryView.BuyPack;
				entry.unlockInfo[0].carPrice = 5500;

                entry.unlockInfo[0].playerMoney = (int)Unibiller.GetCurrencyBalance("credits");


                retVal.Add(entry);
            }
            else if (!carInfo.purchasable && carInfo.isChallangeReward)
            {
                entry = new CarEntryInfo(1);
                entry.carIconName = carInfo.iconName;
                entry.carID = carInfo.id;
                entry.infoCar = carInfo;
                entry.entryView = CarEntryView.BuyOnlyChallenge;
                switch (carInfo.challegeRewardType)
                {
                    case InfoCar.ChallengeRewardType.TRIAL:
                        entry.unlockInfo[0].challengesCompleted = trialChallengesCompleted;
                        entry.unlockInfo[0].challengesTotal = trialChallengesTotal;
                        entry.unlockInfo[0].iconUnlockOptionName = TRIAL_NAME_ICON;
                        break;
                    case InfoCar.ChallengeRewardType.RADAR:
                        entry.unlockInfo[0].challengesCompleted = radarChallengesCompleted;
                        entry.unlockInfo[0].challengesTotal = radarChallengesTotal;
                        entry.unlockInfo[0].iconUnlockOptionName = RADAR_NAME_ICON;
                        break;
                    case InfoCar.ChallengeRewardType.CRASHABLE:
                        entry.unlockInfo[0].challengesCompleted = crashChallengesCompleted;
                        entry.unlockInfo[0].challengesTotal = crashChallengesTotal;
                        entry.unlockInfo[0].iconUnlockOptionName = CRASH_NAME_ICON;
                        break;
                    default:
                        break;
                }
                retVal.Add(entry);
            }
            else
            {
                // Cars matching no branch are logged by idName and get no entry, so the panel
                // lists fewer cars than carsInfoPrefabs.
                Debug.LogError("CASO NO CONTEMPLADO - Este coche no se mostrara: " + carInfo.idName);
            }

            // Runs for every car, including bought and logged ones, so the reward car is known
            // even when it is already owned.
            if (carInfo.isChallangeReward)
            {
                switch (carInfo.challegeRewardType)
                {
                    case InfoCar.ChallengeRewardType.TRIAL:
                    {
                        trialCarReward = carInfo;
                        } break;
                    case InfoCar.ChallengeRewardType.RADAR:
                    {
                        radarCarReward = carInfo;
                        } break;
                    case InfoCar.ChallengeRewardType.CRASHABLE:
                    {
                        crashableCarReward = carInfo;
                        } break;
                    default:
                    {
                        } break;
                }
            }
        }
        return retVal;
    }

    /// <summary>
    /// Reads the saved best score of every challenge and returns three lists in a fixed order
    /// (trial, radar, crash), each with one entry per challenge numbered from 1. Each completed
    /// challenge raises its type's completed counter, and every challenge raises the total counter;
    /// GetCarsInfo reads those fields.
    /// </summary>
    List<List<ChallengeEntryInfo>> GetChallengeScores(){
        float[] trialScores = { 0, 0, 0, 0, };
        float[] radarScores = { 0, 0, 0, 0, };
        float[] crashScores = { 0, 0, 0, 0, };

        List<List<ChallengeEntryInfo>> retVal = new List<List<ChallengeEntryInfo>>();
        ChallengeEntryInfo entry;

        List<ChallengeEntryInfo> finalTrialList = new List<ChallengeEntryInfo>();

        for (int i = 1; i <= TOTAL_TRIAL_CHALLENGES; i++)
        {
            entry = new ChallengeEntryInfo();

            string trialName = TRIAL_CHALLENGE_NAMEBASE_KEY + i;
            float trialScore = ObscuredPrefs.GetFloat(trialName);

            entry.challengeCategory = ChallengeKind.Trial;

            // Trial challenges count as completed for any score above zero; a zero score means not
            // completed.
            if (trialScore > 0)
            {
                entry.challengeCompleted = true;
                trialChallengesCompleted++;
            }
            else
            {
                entry.challengeCompleted = false;
            }

            trialChallengesTotal++;
            // Localized type name plus the number, for example the trial name followed by " 2" for
            // the second challenge.
            entry.challengeName = Localization.Get(TRIAL_NAME) + " " + i;
            entry.challengeCategoryIconName = TRIAL_NAME_ICON;
            entry.challengeScore = trialScore;
            // Null on the first call from OnEnable, because GetCarsInfo has not yet recorded the
            // reward cars.
            entry.carRewardInfo = trialCarReward;
            // Maps the 1-based challenge number to the 0-based list index, so challenge 1 uses the
            // first leaderboard ID.
            entry.challengeLeaderboardKey = trialLeaderboards[i - 1];

            finalTrialList.Add(entry);
        }

        List<ChallengeEntryInfo> finalRadarList = new List<ChallengeEntryInfo>();

        for (int i = 1; i <= TOTAL_RADAR_CHALLENGES; i++)
        {
            entry = new ChallengeEntryInfo();

            string radarName = RADAR_CHALLENGE_NAMEBASE_KEY + i;
            float radarScore = ObscuredPrefs.GetFloat(radarName);

            entry.challengeCategory = ChallengeKind.Radar;

            // Radar uses the same rule as trial: any positive score counts as completed.
            if (radarScore > 0)
            {
                entry.challengeCompleted = true;
                radarChallengesCompleted++;
            }
            else
            {
                entry.challengeCompleted = false;
            }

            radarChallengesTotal++;
            entry.challengeName = Localization.Get(RADAR_NAME) + " " + i;
            entry.challengeCategoryIconName = RADAR_NAME_ICON;
            entry.challengeScore = radarScore;
            entry.carRewardInfo = radarCarReward;
            entry.challengeLeaderboardKey = radarLeaderboards[i - 1];

            finalRadarList.Add(entry);
        }

        List<ChallengeEntryInfo> finalCrashList = new List<ChallengeEntryInfo>();

        for (int i = 1; i <= TOTAL_CRASHABLES_CHALLENGES; i++)
        {
            entry = new ChallengeEntryInfo();

            string crashName = CRASHABLES_CHALLENGE_NAMEBASE_KEY + i;
            // Crash scores are stored as integers and widened to float here so they fit the shared
            // challengeScore field.
            float crashScore = ObscuredPrefs.GetInt(crashName);

            entry.challengeCategory = ChallengeKind.Crash;

            // Unlike trial and radar, crash challenges need at least
            // CrashableChallangeManager.CRASHABLE_MINIMUM_SCORE, so a positive score below it is
            // still incomplete.
            if (crashScore >= CrashableChallangeManager.CRASHABLE_MINIMUM_SCORE)
            {
                entry.challengeCompleted = true;
                crashChallengesCompleted++;
            }
            else
            {
                entry.challengeCompleted = false;
            }

            crashChallengesTotal++;
            entry.challengeName = Localization.Get(CRASH_NAME) + " " + i;
            entry.challengeCategoryIconName = CRASH_NAME_ICON;
            entry.challengeScore = crashScore;
            entry.carRewardInfo = crashableCarReward;
            entry.challengeLeaderboardKey = crashLeaderboards[i - 1];

            finalCrashList.Add(entry);
        }

        // Index 0 holds trial, 1 radar and 2 crash.
        retVal.Add(finalTrialList);
        retVal.Add(finalRadarList);
        retVal.Add(finalCrashList);

        return retVal;
    }

    /// <summary>
    /// Builds up to four groups of collectable progress, from the general collection and then zones
    /// 1 to 3. A group is added only when its source list is not empty, so with an empty zone 1 the
    /// zone 2 group moves to index 1. Each entry takes its icon from the first collectable in its
    /// list, so no list may be empty.
    /// </summary>
    List<List<CollectablesEntryInfo>> GetCollectables()
    {
        List<List<CollectablesEntryInfo>> retVal = new List<List<CollectablesEntryInfo>>();
        List<CollectablesEntryInfo> it = new List<CollectablesEntryInfo>();
        if (Manager.Instance.collectablesCollection.Count != 0)
        {   int j = Manager.Instance.collectablesCollection.Count;
            CollectablesEntryInfo entry = new CollectablesEntryInfo();
            for (int i = 0; i < j; i++)
            {
                // countdata is called on each list before its numberCollected and
                // totalCollectables are read.
                Manager.Instance.collectablesCollection[i].countdata();
                // General collection entries share one localized category name and set no category
                // icon, unlike zone entries, which take both from their list.
                entry.categoryName = Localization.Get(COLLECTION_CATEGORY_NAME);
                entry.collectableIconName = Manager.Instance.collectablesCollection[i].collectablesList[0].collectableIconName;
                entry.collectablesGot = Manager.Instance.collectablesCollection[i].numberCollected;
                entry.collectablesTotal = Manager.Instance.collectablesCollection[i].totalCollectables;
                it.Add(entry);
				entry = new CollectablesEntryInfo();
            }
            retVal.Add(it);
        }
		// The group list is replaced before each source so that each group holds only its own
		// entries.
		it = new List<CollectablesEntryInfo>();
        if (Manager.Instance.collectablesZone1.Count != 0)
        {
            int j = Manager.Instance.collectablesZone1.Count;
            CollectablesEntryInfo entry = new CollectablesEntryInfo();
            for (int i = 0; i < j; i++)
            {
                Manager.Instance.collectablesZone1[i].countdata();
                entry.categoryName = Localization.Get(Manager.Instance.collectablesZone1[i].categoryName);
                entry.categoryIconName = Manager.Instance.collectablesZone1[i].categoryIconName;
                entry.collectableIconName = Manager.Instance.collectablesZone1[i].collectablesList[0].collectableIconName;
                entry.collectablesGot = Manager.Instance.collectablesZone1[i].numberCollected;
                entry.collectablesTotal = Manager.Instance.collectablesZone1[i].totalCollectables;
                it.Add(entry);
				entry = new CollectablesEntryInfo();
            }
            retVal.Add(it);
        }
		it = new List<CollectablesEntryInfo>();
        if (Manager.Instance.collectablesZone2.Count != 0)
        {
            int j = Manager.Instance.collectablesZone2.Count;
            CollectablesEntryInfo entry = new CollectablesEntryInfo();
            for (int i = 0; i < j; i++)
            {
                Manager.Instance.collectablesZone2[i].countdata();
                entry.categoryName = Localization.Get(Manager.Instance.collectablesZone2[i].categoryName);
                entry.categoryIconName = Manager.Instance.collectablesZone2[i].categoryIconName;
                entry.collectableIconName = Manager.Instance.collectablesZone2[i].collectablesList[0].collectableIconName;
                entry.collectablesGot = Manager.Instance.collectablesZone2[i].numberCollected;
                entry.collectablesTotal = Manager.Instance.collectablesZone2[i].totalCollectables;
                it.Add(entry);
				entry = new CollectablesEntryInfo();
            }
            retVal.Add(it);
        }
		it = new List<CollectablesEntryInfo>();
        if (Manager.Instance.collectablesZone3.Count != 0)
        {
            int j = Manager.Instance.collectablesZone3.Count;
            CollectablesEntryInfo entry = new CollectablesEntryInfo();
            for (int i = 0; i < j; i++)
            {
                Manager.Instance.collectablesZone3[i].countdata();
                entry.categoryName = Localization.Get(Manager.Instance.collectablesZone3[i].categoryName);
                entry.categoryIconName = Manager.Instance.collectablesZone3[i].categoryIconName;
                entry.collectableIconName = Manager.Instance.collectablesZone3[i].collectablesList[0].collectableIconName;
                entry.collectablesGot = Manager.Instance.collectablesZone3[i].numberCollected;
                entry.collectablesTotal = Manager.Instance.collectablesZone3[i].totalCollectables;
                it.Add(entry);
				entry = new CollectablesEntryInfo();
            }
            retVal.Add(it);
        }
        return retVal;
    }

    /// <summary>
    /// Marks collectables as collected when their ID is among the IDs saved in stats for their
    /// type; it only sets the flag to true and never clears it. The type comes from the first
    /// collectable of each list, so every collectable in a list is checked against that one type's
    /// IDs.
    /// </summary>
    public void ReadCollectablesProgress()
    {
        foreach(CollectablesInfoList collectableInfoList in Manager.Instance.collectablesCollection)
        {
            List<int> collectedIds = new List<int>();
            // TryGetValue replaces the list created above; the null check below covers a type that
            // has nothing stored.
            Manager.Instance.stats.collectablesCounter.TryGetValue(collectableInfoList.collectablesList[0].collectableType, out collectedIds);
            foreach (CollectablesInfo collectable in collectableInfoList.collectablesList)
            {
                if (collectedIds != null)
                {
                    if (collectedIds.Contains(collectable.collectableID))
                    {
                        collectable.collected = true;
                    }
                }
            }
        }

        // Zones are handled the same way as the general collection, one list at a time.
        if (Manager.Instance.collectablesZone1.Count != 0){
        foreach(CollectablesInfoList collectableInfoList in Manager.Instance.collectablesZone1)
        {
            List<int> collectedIds = new List<int>();
            Manager.Instance.stats.collectablesCounter.TryGetValue(collectableInfoList.collectablesList[0].collectableType, out collectedIds);
            foreach (CollectablesInfo collectable in collectableInfoList.collectablesList)
            {
                if (collectedIds != null)
                {
                    if (collectedIds.Contains(collectable.collectableID))
                    {
                        collectable.collected = true;
                    }
                }
            }
        }}
        if (Manager.Instance.collectablesZone2.Count != 0){
        foreach(CollectablesInfoList collectableInfoList in Manager.Instance.collectablesZone2)
        {
            List<int> collectedIds = new List<int>();
            Manager.Instance.stats.collectablesCounter.TryGetValue(collectableInfoList.collectablesList[0].collectableType, out collectedIds);
            foreach (CollectablesInfo collectable in collectableInfoList.collectablesList)
            {
                if (collectedIds != null)
                {
                    if (collectedIds.Contains(collectable.collectableID))
                    {
                        collectable.collected = true;
                    }
                }
            }
        }}
        if (Manager.Instance.collectablesZone3.Count != 0){
        foreach(CollectablesInfoList collectableInfoList in Manager.Instance.collectablesZone3)
        {
            List<int> collectedIds = new List<int>();
            Manager.Instance.stats.collectablesCounter.TryGetValue(collectableInfoList.collectablesList[0].collectableType, out collectedIds);
            foreach (CollectablesInfo collectable in collectableInfoList.collectablesList)
            {
                if (collectedIds != null)
                {
                    if (collectedIds.Contains(collectable.collectableID))
                    {
                        collectable.collected = true;
                    }
                }
            }
        }}
    }

    /// <summary>
    /// Builds one list of entries per achievement category, walking Enum.GetValues in the enum's
    /// value order. MULTIPLAYER is skipped when Manager reports multiplayer unavailable, and later
    /// categories then shift down one index. Every category that is not skipped must have entries
    /// in achievementsByCategory and categoryNameDictionary, and every achievement must have
    /// entries in internDescriptionDictionary and internMoneyDictionary.
    /// </summary>
    List<List<AchievementsEntryInfo>> GetAchievements()
    {
        List<List<AchievementsEntryInfo>> retVal = new List<List<AchievementsEntryInfo>>();
        AchievementsEntryInfo entry;

        foreach (AchievementManager.AchievementCategory category in Enum.GetValues(typeof(AchievementManager.AchievementCategory)))
        {
            List<AchievementsEntryInfo> temp = new List<AchievementsEntryInfo>();
            List<AchievementManager.Achievement> achievements = new List<AchievementManager.Achievement>();

            if (!Manager.Instance.isMultiplayerAvailable && category == AchievementManager.AchievementCategory.MULTIPLAYER)
                continue;

            achievements = AchievementManager.Instance.achievementsByCategory[category];

            foreach (AchievementManager.Achievement achievement in achievements)
            {
                entry = new AchievementsEntryInfo();
                entry.categoryName = Localization.Get(AchievementManager.Instance.categoryNameDictionary[category]);

                // Status is read by the achievement's ToString name; only 1 counts as completed,
                // and any other value, including 0, shows as not completed.
                int achievementStatus = SettingsManager.GetAchievement(achievement.ToString());

                if (achievementStatus == 1)
                {
                    entry.completed = true;
                }
                else
                {
                    entry.completed = false;
                }

                entry.description = Localization.Get(AchievementManager.Instance.internDescriptionDictionary[achievement]);

                // The reward amount is looked up per achievement in the money dictionary.
                entry.reward = AchievementManager.Instance.internMoneyDictionary[achievement];
					
                temp.Add(entry);
            }
            retVal.Add(temp);
        }
        return retVal;
    }
}
