using System.Collections.Generic;
using UnityEngine;
using GaldaRa.Network;

/// <summary>
/// Holds the game's parts. Its own parts are taken from its GameObject (added when the scene put
/// none there); the scene objects below are set by the scene.
/// </summary>
public class Manager : MySingleton<Manager>
{
    public enum Platform
    {
        Android,
        IOS,
        Amazon
    }

    public enum GameMode
    {
        SinglePlayer,
        Multiplayer
    }

    public enum SelectedGame
    {
        ExtremeCarDriving,
        ExtremeSUVDriving,
        SanFrancisco
    }

    public Platform platform;
    public GameMode gameMode;
    public SelectedGame selectedGame;
    public bool isMultiplayerAvailable;
    public bool isNewGUI;

    // Scene objects
    public GameLogic gameLogic;
    public GUIGameLogic guiGameLogic;
    public GUIChallangeModeLogic guiChallangeModeLogic;
    public ChallangeManager challangeManager;
    public ChallangeModeManager challangeModeManager;
    public InfoCar[] carsInfoPrefabs = new InfoCar[0];
    public List<CollectablesInfoList> collectablesCollection = new List<CollectablesInfoList>();
    public List<CollectablesInfoList> collectablesZone1 = new List<CollectablesInfoList>();
    public List<CollectablesInfoList> collectablesZone2 = new List<CollectablesInfoList>();
    public List<CollectablesInfoList> collectablesZone3 = new List<CollectablesInfoList>();

    // Own parts
    public NetworkManager networkManager;
    public NetworkGame networkGame;
    public NetworkFriends networkFriends;
    public NetworkRooms networkRooms;
    public Connection connection;
    public FacebookManager facebookManager;
    public GameServicesManager gameServicesManager;
    public AdsManager ads;
    public Stats stats;

    private void Awake()
    {
        // The network manager comes first: NetworkGame and NetworkFriends subscribe to it when
        // they wake and start.
        networkManager = Part<NetworkManager>();
        connection = new Connection();
        networkRooms = new NetworkRooms();
        facebookManager = new FacebookManager();
        gameServicesManager = new GameServicesManager();
        ads = new AdsManager();
        stats = new Stats();
        networkGame = Part<NetworkGame>();
        networkFriends = Part<NetworkFriends>();
    }

    private T Part<T>() where T : Component
    {
        T part = GetComponent<T>();
        if (part == null)
        {
            part = gameObject.AddComponent<T>();
        }
        return part;
    }
}
