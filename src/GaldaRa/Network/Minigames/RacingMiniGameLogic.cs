using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GaldaRa.Network.Minigames
{
    /// <summary>
    /// Clase que gestiona el minijuego de carreras.
    /// </summary>
    public class RacingMiniGameLogic : MiniGameLogic
    {
        /// <summary>
        /// Child transform looked up under the mini-games parent in InitGUILogic; renaming that GUI
        /// object breaks initialisation with a null reference.
        /// </summary>
        private const String GUILOGIC_NAME = "pnRacingMiniGame";

        /// <summary>
        /// Coin rewards by finishing position, used by CalculateReward. Position 0 (no finish
        /// registered) pays nothing; any position of four or more pays the last value.
        /// </summary>
        private const int REWARD_FIRST = 50;
        private const int REWARD_SECOND = 30;
        private const int REWARD_THIRTH = 20;
        private const int REWARD_FOURTH_OR_LOWER = 10;

        /// <summary>
        /// Countdown lengths in seconds, measured against the shared Photon timestamp in
        /// currentServerTimestamp rather than local frame time.
        /// </summary>
        private const int COUNTDOWN_WAITING = 10;
        private const int COUNTDOWN_START = 3;
        /// <summary>
        /// The final countdown begins with the Finishing phase, so when the first car finishes,
        /// others have about this many seconds before rewards are given and ads start.
        /// </summary>
        private const int COUNTDOWN_FINAL = 10;
        private const int COUNTDOWN_RESET = 50;

        /// <summary>
        /// Ready players plus spectators at or above this value make the master set the room's
        /// custom full flag, so no more players are matched in.
        /// </summary>
        public const byte MAX_REAL_PLAYER_COUNT = 4;

        /// <summary>
        /// El timestamp del servidor en el que está el juego. Evita problemas de desincronización haciendo que se originen en el tiempo del maestro.
        /// </summary>
        public double currentServerTimestamp;

        /// <summary>
        /// One-based finishing position of the local player; 0 means not finished, which gives no
        /// reward.
        /// </summary>
        private int yourPosition;

        /// <summary>
        /// Índice de circuito seleccionado.
        /// </summary>
        public int selectedTrack;

        /// <summary>
        /// Componente que controla la vista del minijuego.
        /// </summary>
        private GUIRacingMiniGameLogic guiLogic;

        /// <summary>
        /// Referencia al NetworkPlayer que controla el coche del cliente.
        /// </summary>
        private NetworkPlayer yourPlayer;

        /// <summary>
        /// Todos los jugadores en orden de finalización de la carrera.
        /// </summary>
        private SortedDictionary<double, NetworkPlayer> playersByFinishTime;

        /// <summary>
        /// Todos los jugadores en orden de finalización de la carrera.
        /// </summary>
        private List<NetworkPlayer> playerRanking;

        /// <summary>
        /// Lista de todos los posibles circuitos de carrera del minijuego.
        /// </summary>
        public Track[] tracks;

        /// <summary>
        /// Fase actual de la partida.
        /// </summary>
        public MiniGamePhase currentPhase;

        /// <summary>
        /// Control del countdown de waiting de la partida en colocación de circuitos.
        /// </summary>
        private bool waitingCountdownActive = false;

        /// <summary>
        /// Control del countdown de la fase de preparación del minijuego en colocación de circuitos.
        /// </summary>
        private bool startCountdownActive = false;

        /// <summary>
        /// Control del countdown de final del minijuego en colocación de circuitos.
        /// </summary>
        private bool finalCountdownActive = false;

        /// <summary>
        /// Control del countdown de resetorio de la partida previa.
        /// </summary>
        private bool resetCountdownActive = false;

        /// <summary>
        /// Control de recepción de recompensa.
        /// </summary>
        private bool rewardGiven = false;

        /// <summary>
        /// Control de haber llegado a la meta.
        /// </summary>
        private bool goalReached = false;



        /// <summary>
        /// Fases de ejecución de la partida.
        /// </summary>
        public enum MiniGamePhase
        {
            /// <summary>
            /// Cast to and from the byte room property "gameStatus", so reordering these values
            /// breaks clients that disagree on the order.
            /// </summary>
            None,
            Waiting,
            Preparing,
            Running,
            Finishing,
            ShowingAds
        }


        /// <summary>
        /// Número de jugadores presentes en la sala.
        /// </summary>
        private int playerCount
        {
            get
            {
                // Counts everyone in the room, ready players and spectators alike.
                return Manager.Instance.networkGame.playerCount;
            }
        }

        /// <summary>
        /// Número de jugadores preparados para la próxima partida.
        /// </summary>
        private int playersReadyCount
        {
            get
            {
                int count = 0;

                // Recounted on every read; callers compare it several times per event, so the
                // value can change between reads only if a property update lands in between.
                for (int i = 0; i < Manager.Instance.networkGame.playerCount; i++)
                {
                    if (Manager.Instance.networkGame.playerList[i].isReady)
                    {
                        count++;
                    }
                }

                return count;
            }
        }

        /// <summary>
        /// Número de jugadores NO preparados para la próxima partida.
        /// </summary>
        private int spectatorsCount
        {
            get
            {
                int count = 0;

                for (int i = 0; i < Manager.Instance.networkGame.playerCount; i++)
                {
                    if (Manager.Instance.networkGame.playerList[i].isSpectator)
                    {
                        count++;
                    }
                }

                return count;
            }
        }

        /// <summary>
        /// Used by the master to decide whether a newly arrived car needs the current countdown
        /// timestamp resent.
        /// </summary>
        private bool someCountdownIsActive
        {
            get
            {
                return waitingCountdownActive || startCountdownActive || finalCountdownActive || resetCountdownActive;
            }
        }

        /// <summary>
        /// Actualiza los componentes necesarios para las carreras.
        /// </summary>
        [ContextMenu("Load Race Data")]
        public void LoadRaceData()
        {
            // Only direct or nested children under a child called "Tracks" are collected; without
            // it, tracks is left unchanged.
            Transform tracksBase = transform.FindChild("Tracks");
            if (tracksBase)
            {
                tracks = tracksBase.GetComponentsInChildren<Track>();
                foreach (Track t in tracks)
                {
                    t.raceLogic = this;
                    t.LoadTrackData();
                }
            }
        }

        /// <summary>
        /// Inicializa el componente y suscribe los métodos a eventos de GameLogic.
        /// </summary>
        protected override void Awake()
        {
            // Base setup runs before the full check so that an early disconnect still leaves the
            // base class initialised.
            base.Awake();

            // Checkeo por si han entrado dos personas con el mismo escaparate oculto y a ninguna les ha pasado el
            // custom full
            if (Manager.Instance.networkRooms.GetCustomFull())
            {
                // Two players can join a hidden room at the same time before the flag is set; the
                // late one leaves here before subscribing to any events.
                Manager.Instance.connection.Disconnect(DisconnectionCause.DisconnectBecauseOfRoomIsFull);
                return;
            }

            playersByFinishTime = new SortedDictionary<double, NetworkPlayer>();
            playerRanking = new List<NetworkPlayer>();

            // Cosas de variables locales con lo que realmente leo del netwotk
            yourPlayer = Manager.Instance.networkManager.player;
            yourPosition = 0;

            // Controles de GUI...
            InitGUILogic();

            //Envent Handlers
            Manager.Instance.networkManager.OnAIMRoomPropertiesChanged += OnRoomPropertiesChanged;
            Manager.Instance.networkManager.OnAIMPlayerPropertiesChanged += OnPlayerPropertiesChanged;
            Manager.Instance.networkManager.OnAIMMasterClientSwitched += OnMasterClientChanged;

            // Joining clients take the phase the master last wrote to the room, so they can enter
            // in the middle of a race or during ads.
            currentPhase = (MiniGamePhase)Manager.Instance.networkRooms.GetGameStatus();

            //Llama al método que precisa cada estado en base al momento en el que se está entrando...

                DecideWhatToDoOnJoined();

                // Run once on join so a master that just created the room, or the player that
                // completes the ready count, starts the waiting countdown immediately.
                DecideWhatToDoOnPlayerCountChanged();

            // Cars that were created before this component existed never raised
            // OnNewCarInstantiated, so spectator layers are applied to them here.
            UpdatePlayersCarsOnAwake();
        }

        /// <summary>
        /// Inicializa el componente que gestiona la UI del minijuego.
        /// </summary>
        private void InitGUILogic()
        {
            Transform guiTransform = Manager.Instance.guiGameLogic.miniGamesParent.FindChild(GUILOGIC_NAME);
            guiLogic = guiTransform.GetComponent<GUIRacingMiniGameLogic>();
            guiLogic.gameObject.SetActive(true);
        }

        /// <summary>
        /// Inspecciona el estado de la partida; activa el jugador como 'Spectator' en caso de haberse unido mientras el juego
        /// ya estaba en progreso, activa la fase de waiting si es el máster al incorporarse a una sala vacía y prepara la
        /// petición de coche inmediatamente después comprobando que coincidan los momentos temporales.
        /// </summary>
        private void DecideWhatToDoOnJoined()
        {
            // Only the master of an empty room (phase still None) opens the round; others follow
            // the phase stored in the room.
            if (yourPlayer.isMaster && currentPhase == MiniGamePhase.None)
            {
                yourPlayer.isReady = true;
                ChangePhase(MiniGamePhase.Waiting);
            }
            else
            {
                if (currentPhase == MiniGamePhase.Waiting)
                {
                    yourPlayer.isReady = true;
                    ChangePhase(currentPhase);
                }
                else
                {
                    if (currentPhase == MiniGamePhase.ShowingAds)
                    {
                        // No one is ready during the ad pause, so there is no round to join and
                        // the newcomer is sent away as if the room were full.
                        if (playersReadyCount == 0)
                        {
                            Manager.Instance.connection.Disconnect(DisconnectionCause.DisconnectBecauseOfRoomIsFull);
                            return;
                        }
                        else
                        {
                            yourPlayer.isReady = true;

                            ChangePhase(currentPhase);
                        }
                    }
                    else
                    {
                        // Joining during Preparing, Running or Finishing makes the player a
                        // spectator until the next Waiting phase clears the flag in ResetGame.
                        yourPlayer.isReady = false;
                        yourPlayer.isSpectator = true;

                        ChangePhase(currentPhase);
                        // ChangePhase(Finishing) already calls Finish, which starts
                        // FinalCountdown; this check keeps a second copy from being started.
                        if (currentPhase == MiniGamePhase.Finishing && !finalCountdownActive)
                        {
                            StartCoroutine(FinalCountdown());
                        }

                    }
                }

            }
        }

        /// <summary>
        /// Ejecuta las acciones necesarias que correspondan cada vez que se detecte un cambio en el número total
        /// de jugadores.
        /// </summary>
        private void DecideWhatToDoOnPlayerCountChanged()
        {
            // Only the master writes the custom full room property.
            if (yourPlayer.isMaster)
            {
                CheckCustomFull();
            }

            switch (currentPhase)
            {
                case MiniGamePhase.Waiting:
                    // A countdown needs at least two ready players; dropping to one clears the
                    // flag, and the running coroutine notices and stops.
                    if (playersReadyCount > 1)
                    {
                        if (!waitingCountdownActive)
                        {
                            StartCoroutine(WaitingCountdown());
                        }
                    }
                    else if(playersReadyCount <= 1)
                    {
                        if (waitingCountdownActive)
                        {
                            waitingCountdownActive = false;
                        }
                        guiLogic.ShowWaitingForPlayers();
                    }
                    break;
                case MiniGamePhase.Running:
                    // If every racer has left mid-race, the round restarts instead of waiting for
                    // a finish that will never come.
                    if (playersReadyCount == 0)
                    {
                        ChangePhase(MiniGamePhase.Waiting);
                    }
                    break;
                case MiniGamePhase.ShowingAds:
                    if (yourPlayer.isMaster)
                    {
                        // Resent so that newly counted players align their reset countdown with
                        // the master's timestamp.
                        SendFixedCountdownTimestamp(currentServerTimestamp);
                    }
                    // Four ready players, or everyone in the room ready, ends the ad pause early
                    // and starts the next round.
                    if (playersReadyCount == MAX_REAL_PLAYER_COUNT || playersReadyCount == playerCount)
                    {
                        ChangePhase(MiniGamePhase.Waiting);
                    }
                    break;
            }
        }

        /// <summary>
        /// Actualiza las visuales de los coches que ya están presentes en el minijuego al iniciar el componente.
        /// </summary>
        private void UpdatePlayersCarsOnAwake()
        {
            foreach (var p in Manager.Instance.networkGame.carsByPlayers.Keys)
            {
                OnNewCarInstantiated(Manager.Instance.networkGame.carsByPlayers[p].gameObject, p);
            }
        }

            
        /// <summary>
        /// Manda a modo espectador el jugador indicado.
        /// </summary>
        /// <param name="player">El jugador a mandar a modo espectador.</param>
        /// <param name="spectator">Si el jugador pasa a modo espectador o vuelve a jugar.</param>
        private void SetPlayerAsSpectator(NetworkPlayer player, bool spectator)
        {
            // The local player changes its own cameras and collisions; remote players only have
            // their car's layers and markers changed.
            if (player.isLocal)
            {
                if(spectator)
                {
                    guiLogic.ShowSpectatorMode();
                }
                else
                {
                    guiLogic.HideSpectatorMode();
                }

                // Spectators may pass through racing cars; active players collide with spectators'
                // layer turned off.
                Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Car"), LayerMask.NameToLayer("Spectator"), !spectator);

                //Modifica la máscara de culling de las cámaras del gameLogic dependiendo de si el jugador en cuestión es el local.
                Camera[] cameras = Manager.Instance.gameLogic.currentCar.GetComponent<CarCameras>().FixedCameras;

                for (int i = 0; i < cameras.Length; i++)
                {
                    if (cameras[i])
                    {
                        if (spectator)
                        {
                            // Se ven los coches remotos y spectadores
                            int spectatorMask = LayerMask.GetMask(new string[] { "RemoteCar", "Spectator" });
                            // A spectator sees both racing and spectating cars.
                            cameras[i].cullingMask |= spectatorMask;
                        }
                        else
                        {
                            // No se ven los spectadores
                            int noReadyMask = ~LayerMask.GetMask(new string[] { "Spectator" });
                            // An active player hides spectators but still sees the racing cars;
                            // clearing then setting bits keeps other mask bits unchanged.
                            cameras[i].cullingMask &= noReadyMask;

                            // Pero sí los remotos
                            int readyMask = LayerMask.GetMask(new string[] { "RemoteCar" });
                            cameras[i].cullingMask |= readyMask;
                        }

                    }
                }
            }
            else
            {
                CarVisuals carVisuals = Manager.Instance.networkGame.carsByPlayers[player].GetComponent<CarVisuals>();
                if (spectator)
                {
                    //Modifica la layer del coche para que no suene en la radio y se comporte como un modo espectador
                    ReplaceLayerHierarchically(carVisuals.exteriorRoot.transform, "RemoteCar", "Spectator");

                    // The collider is set directly because it may not be under exteriorRoot, which
                    // is all ReplaceLayerHierarchically walks.
                    carVisuals.colliderBase.gameObject.layer = LayerMask.NameToLayer("Spectator");

                    //Activa marcadores solo si el que está mirando también está en modo espectador
                    bool showMarker = yourPlayer.isSpectator;
                    // Markers over spectating cars show only to viewers who are themselves
                    // spectating.
                    carVisuals.nameMarker.SetActive(showMarker);
                    carVisuals.iconMarker.SetActive(showMarker);
                }
                else
                {
                    //Modifica la layer del coche para que suene en la radio y se comporte como un jugador activo
                    ReplaceLayerHierarchically(carVisuals.exteriorRoot.transform, "Spectator", "RemoteCar");

                    carVisuals.colliderBase.gameObject.layer = LayerMask.NameToLayer("RemoteCar");

                    //Activa de nuevo los marcadores
                    carVisuals.nameMarker.SetActive(true);
                    carVisuals.iconMarker.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Cambia la fase actual de la partida.
        /// </summary>
        /// <param name="newPhase">La fase a la que se cambia.</param>
        private void ChangePhase(MiniGamePhase newPhase)
        {
            // Every countdown flag is cleared first, so any running countdown coroutine sees the
            // change on its next frame and stops without acting.
            waitingCountdownActive = false;
            startCountdownActive = false;
            finalCountdownActive = false;
            resetCountdownActive = false;

            switch (newPhase)
            {
                case MiniGamePhase.None:
                    Debug.LogError("Se eligió cambiar a Fase None");
                    break;
                case MiniGamePhase.Waiting:
                    ResetGame();
                    break;
                case MiniGamePhase.Preparing:

                    PrepareCarsToStart();
                    break;
                case MiniGamePhase.Running:
                    StartGame();
                    break;
                case MiniGamePhase.Finishing:
                    Finish();
                    break;
                case MiniGamePhase.ShowingAds:
                    ShowAd();
                    break;
                default:
                    break;
            }

            // Set after the phase handler runs, so handlers still see the old phase in
            // currentPhase.
            currentPhase = newPhase;

            //El máster guarda la nueva fase en las propiedades de la sala para que la reciban los demás jugadores
            if (yourPlayer.isMaster)
            {
                // Written only by the master; other clients reach ChangePhase through
                // OnRoomPropertiesChanged when this property arrives.
                Manager.Instance.networkRooms.SetGameStatus((byte)newPhase);
                // Sent at once, so the new phase leaves before an ad can pause the app.
                PhotonNetwork.SendOutgoingCommands();
            }
        }

        private void SelectNextTrack(int index = -1)
        {
            int selected = 0;
            // An out-of-range or default index picks a random track; Random.Range with ints
            // excludes the upper bound, so with 3 tracks it returns 0, 1 or 2.
            if (index < 0 || index >= tracks.Length)
            {
                selected = UnityEngine.Random.Range(0, tracks.Length);
            }
            else
            {
                selected = index;
            }

            this.selectedTrack = selected;
            // Stored as a byte, so indexes over 255 do not survive the round trip.
            Manager.Instance.networkRooms.SetTrackSelected((byte)selected);
        }

        /// <summary>
        /// Establece el objetivo del arrow del nuevo marcador de race point.
        /// </summary>
        public void SetTargetForWaypointArrow(Transform newTarget = null)
        {
            guiLogic.currentTargetArrowTransform = newTarget;

            // Converts the Transform to a bool with Unity's implicit check: a null or destroyed
            // target hides the arrow.
            guiLogic.arrowIsActive = guiLogic.currentTargetArrowTransform;
            guiLogic.wayPointArrow.gameObject.SetActive(guiLogic.arrowIsActive);
        }

        /// <summary>
        /// Propaga a todos los jugadores del juego el timestamp de referencia para el inicio del juego
        /// para garantizar una sincronización precisa.
        /// </summary>
        /// <param name="fixedTimestamp">El timestamp con el que se ajustarán los contadores de los clientes.</param>
        private void SendFixedCountdownTimestamp(double fixedTimestamp)
        {
            // Sent to All, including the sender, so the master also takes the value through the
            // RPC.
            networkView.RPC("RPC_SendFixedCountdownTimestamp", PhotonTargets.All, fixedTimestamp);
        }

        /// <summary>
        /// RPC que recibe por parte de un jugador el timestamp de referencia para ajustar su cuenta atrás.
        /// </summary>
        /// <param name="fixedTimestamp">El timestamp de referencia para ajustar su cuenta atrás.</param>
        [RPC]
        private void RPC_SendFixedCountdownTimestamp(double fixedTimestamp)
        {
            currentServerTimestamp = fixedTimestamp;
        }

        public void GoalReached()
        {
            // Guards against reporting the finish twice if several goal triggers fire.
            if (!goalReached)
            {
                goalReached = true;
                finished = true;
                guiLogic.ShowFinalResultPanel();
                tracks[selectedTrack].DisableTrack();

                // Finish time is Photon server time, so ranking compares the same clock across all
                // clients.
                networkView.RPC("RPC_GoalReached", PhotonTargets.All, PhotonNetwork.time);
            }
        }

        [RPC]
        private void RPC_GoalReached(double timestamp, PhotonMessageInfo info)
        {
            // Wraps the sender of the RPC, so the finisher is whoever called GoalReached, not
            // anyone named in the data.
            NetworkPlayer winner = new NetworkPlayer(info.sender);
            // Only the first finish RPC moves everyone into Finishing; later ones only add to the
            // ranking.
            if (!hasWinner)
            {
                hasWinner = true;
                if (!winner.isLocal)
                {
                    guiLogic.ShowPlayerWon(winner.name);
                }
                RegisterPlayerScore(winner, timestamp);

                ChangePhase(MiniGamePhase.Finishing);
            }
            else
            {
                RegisterPlayerScore(winner, timestamp);
            }
        }

        /// <summary>
        /// Actualiza los datos de la UI relacionados con las recompensas por quedar en cierta posición.
        /// </summary>
        private void RegisterPlayerScore(NetworkPlayer player, double score)
        {
            // A sorted dictionary cannot hold duplicate keys; a tie is pushed back one
            // millisecond. A third identical time would still collide with the shifted key and
            // throw.
            if (playersByFinishTime.ContainsKey(score))
            {
                playersByFinishTime.Add(score + 0.001d, player);
            }
            else
            {
                playersByFinishTime.Add(score, player);
            }

            // Ordenación y Join
            playerRanking.Clear();
            // Keys come out in ascending time order, so earliest finisher is first; e.g. times
            // 12.4, 12.9 give positions 1 and 2.
            foreach (double t in playersByFinishTime.Keys)
            {
                playerRanking.Add(playersByFinishTime[t]);
            }

            if (player.isLocal)
            {
                // IndexOf is zero-based, hence the +1.
                yourPosition = playerRanking.IndexOf(player) + 1;
                guiLogic.SetFinalResultTextData(yourPosition, CalculateReward(yourPosition));
            }

            // The ranking list only updates while the results panel is open.
            if (guiLogic.pnFinalResults.gameObject.activeSelf)
            {
                guiLogic.SetRankingData(playerRanking);
            }
        }

        /// <summary>
        /// Calcula las recompensas que obtendrá el jugador.
        /// </summary>
        private int CalculateReward(int position)
        {
            // A player who never finished keeps position 0 and gets nothing.
            if (position == 0)
            {
                return 0;
            }

            if (position == 1)
            {
                return REWARD_FIRST;
            }
            else if (position == 2)
            {
                return REWARD_SECOND;
            }
            else if (position == 3)
            {
                return REWARD_THIRTH;
            }
            else
            {
                return REWARD_FOURTH_OR_LOWER;
            }
        }

        private void GiveReward(int position)
        {
            // One reward per round; rewardGiven is cleared only in ResetGame.
            if (!rewardGiven)
            {
                RewardCredit reward = new RewardCredit(CalculateReward(position));
                reward.GiveReward();
                rewardGiven = true;
            }
        }

        private void CheckCustomFull()
        {
            // Skipped during ads because ShowAd forces the flag on for the whole pause.
            if (currentPhase != MiniGamePhase.ShowingAds)
            {
                Debug.Log("CHECK CFULL " + playersReadyCount + " + " + spectatorsCount + " >= " + MAX_REAL_PLAYER_COUNT + " && " + !Manager.Instance.networkRooms.GetCustomFull());
                if (playersReadyCount + spectatorsCount >= MAX_REAL_PLAYER_COUNT && !Manager.Instance.networkRooms.GetCustomFull())
                {
                    Manager.Instance.networkRooms.SetCustomFull(true);
                }
                else if (playersReadyCount + spectatorsCount < MAX_REAL_PLAYER_COUNT && Manager.Instance.networkRooms.GetCustomFull())
                {
                    Manager.Instance.networkRooms.SetCustomFull(false);
                }
            }
        }

        /// <summary>
        /// Inicia las cuentas atrás de la fase de waiting.
        /// </summary>
        private IEnumerator WaitingCountdown()
        {
            // A second start while one runs exits immediately; the flag doubles as the cancel
            // signal read in the loop.
            if (waitingCountdownActive)
            {
                Debug.Log("Intento WaitingCountdown fallido");
                yield break;
            }
            else
            {
                Debug.Log("Intento WaitingCountdown con exito");
                waitingCountdownActive = true;
            }

            // Each client starts from its own time, then takes the master's timestamp once the RPC
            // arrives; the loop reads the field each frame so it picks up the new value.
            currentServerTimestamp = PhotonNetwork.time;

            if (yourPlayer.isMaster)
            {
                SendFixedCountdownTimestamp(currentServerTimestamp);
            }

            float seconds = COUNTDOWN_WAITING - (float)(PhotonNetwork.time - currentServerTimestamp);

            // Actualiza el tiempo restante del temporizador mientras yourCountdown no haya llegado a cero, y que no hayan cambiado las reglas del juego apagando el countdown.
            while (seconds > 1.0f && waitingCountdownActive)
            {
                seconds = COUNTDOWN_WAITING - (float)(PhotonNetwork.time - currentServerTimestamp);
                guiLogic.SetWaitCountdown((int)seconds);
                yield return null;
            }

            // Si el countdown se detuvo sin haber sido cancelado por un cambio de las reglas del juego me muevo a la cuenta atrás previa del minijuego.
            if (waitingCountdownActive)
            {
                Debug.Log("WaitingCountdown finalizada");
                waitingCountdownActive = false;

                // Rechecked after the wait because players may have left during the countdown.
                if (playerCount > 1)
                {
                    ChangePhase(MiniGamePhase.Preparing);
                }
            }
            else
            {
                Debug.Log("WaitingCountdown cancelada");
            }

            guiLogic.HideWaitCountdown();
        }

        /// <summary>
        /// Inicia las cuentas atrás de la fase previa al minijuego.
        /// </summary>
        private IEnumerator StartCountdown()
        {
            if (startCountdownActive)
            {
                Debug.Log("Intento StartCountdown fallido");
                yield break;
            }
            else
            {
                Debug.Log("Intento StartCountdown con exito");
                startCountdownActive = true;
            }

            currentServerTimestamp = PhotonNetwork.time;

            if (yourPlayer.isMaster)
            {
                SendFixedCountdownTimestamp(currentServerTimestamp);
            }

            // One extra second so the integer display starts at 3 rather than 2, e.g. 4 - 0.5 =
            // 3.5 shows 3.
            float seconds = COUNTDOWN_START + 1;

            // Actualiza el tiempo restante del temporizador mientras yourCountdown no haya llegado a cero, y que no hayan cambiado las reglas del juego apagando el countdown.
            while (seconds > 1.0f && startCountdownActive)
            {
                seconds = (COUNTDOWN_START + 1) - (float)(PhotonNetwork.time - currentServerTimestamp);
                guiLogic.SetStartCountdown((int)seconds);
                yield return null;
            }

            // Si el countdown se detuvo sin haber sido cancelado por un cambio de las reglas del juego se inicia la carrera.
            if (startCountdownActive)
            {
                Debug.Log("StartCountdown finalizada");
                startCountdownActive = false;

                // Shows 0 (start) for one second before the label is hidden.
                guiLogic.SetStartCountdown(0);
                ChangePhase(MiniGamePhase.Running);
                yield return new WaitForSeconds(1);
            }
            else
            {
                Debug.Log("StartCountdown cancelada");
            }

            guiLogic.HideStartCountdown();
        }

        /// <summary>
        /// Inicia las cuentas atrás que se lanza al finalizar una carrera o pasar 10 segundos durante la carrera desde que el primero ha terminado.
        /// </summary>
        private IEnumerator FinalCountdown()
        {
            if (finalCountdownActive)
            {
                Debug.Log("Intento FinalCountdown fallido");
                yield break;
            }
            else
            {
                Debug.Log("Intento FinalCountdown con exito");
                finalCountdownActive = true;
            }

            // Set at the first finish and synchronised by the master, so all clients share one
            // deadline.
            currentServerTimestamp = PhotonNetwork.time;

            if (yourPlayer.isMaster)
            {
                SendFixedCountdownTimestamp(currentServerTimestamp);
            }

            float seconds = COUNTDOWN_FINAL - (float)(PhotonNetwork.time - currentServerTimestamp);

            // Actualiza el tiempo restante del temporizador mientras yourCountdown no haya llegado a cero, y que no
            // hayan cambiado las reglas del juego apagando el countdown.
            while (seconds > 1.0f && finalCountdownActive)
            {
                seconds = COUNTDOWN_FINAL - (float)(PhotonNetwork.time - currentServerTimestamp);
                // Racers still on track see the time they have left; those who finished see it as
                // the reset timer.
                if (!finished)
                {
                    guiLogic.SetFinalCountdown((int)seconds);
                }
                else
                {
                    guiLogic.SetResetCountdown((int)seconds);
                }
                
                yield return null;
            }

            // Si el countdown se detuvo sin haber sido cancelado por un cambio de las reglas del juego se entrega
            // la recompensa y se pasa a la fase de anuncios.
            if (finalCountdownActive)
            {
                Debug.Log("FinalCountdown finalizada");
                finalCountdownActive = false;

                // Cleared before ShowingAds so this player counts as not ready during the pause
                // and must return from the ad to rejoin.
                yourPlayer.isReady = false;
                GiveReward(yourPosition);
                yield return new WaitForSeconds(1);

                ChangePhase(MiniGamePhase.ShowingAds);
            }
            else
            {
                Debug.Log("FinalCountdown cancelada");
            }

            guiLogic.HideFinalCountdown();
            guiLogic.HideFinalResultPanel();
        }

        /// <summary>
        /// Inicia la cuenta atrás empezada tras el anuncio que hace que se resetee el estado del gameLogic y el jugador
        /// se reincorpore a la siguiente partida tras un tiempo predefinido.
        /// </summary>
        private IEnumerator ResetCountdown()
        {
            if (resetCountdownActive)
            {
                Debug.Log("Intento ResetCountdown fallido");
                yield break;
            }
            else
            {
                Debug.Log("Intento ResetCountdown con exito");
                resetCountdownActive = true;
            }

            // Unlike the other countdowns, the timestamp is not renewed here; it keeps the one set
            // in ShowAd.
            if (yourPlayer.isMaster)
            {
                SendFixedCountdownTimestamp(currentServerTimestamp);
            }

            float seconds = COUNTDOWN_RESET - (float)(PhotonNetwork.time - currentServerTimestamp);

            while (seconds > 1.0f && resetCountdownActive)
            {
                seconds = COUNTDOWN_RESET - (float)(PhotonNetwork.time - currentServerTimestamp);
                guiLogic.SetFinalCountdown((int)seconds);
                yield return null;
            }

            if (resetCountdownActive)
            {
                Debug.Log("ResetCountdown finalizada");
                resetCountdownActive = false;
                if (yourPlayer.isMaster)
                {
                    // Players who are not ready during the pause are the ones still watching ads,
                    // so the room is reopened for them.
                    if(playerCount > playersReadyCount)
                    {
                        Manager.Instance.networkRooms.SetCustomFull(false);
                    }
                }
                ChangePhase(MiniGamePhase.Waiting);
            }
            else
            {
                Debug.Log("ResetCountdown cancelada");
            }

            guiLogic.HideFinalCountdown();
        }



        /// <summary>
        /// Controla la fase de waiting de la máquina de estados.
        /// </summary>
        protected override void ResetGame()
        {
            base.ResetGame();
            Debug.Log("Fase Waiting");
            // Every new round clears spectator status and marks the local player ready, so
            // latecomers from the last race take part.
            if(yourPlayer.isSpectator)
            {
                yourPlayer.isSpectator = false;
            }

            if (!yourPlayer.isReady)
            {
                yourPlayer.isReady = true;
            }

            finished = false;
            hasWinner = false;
            rewardGiven = false;
            goalReached = false;
            yourPosition = 0;
            playerRanking.Clear();
            playersByFinishTime.Clear();

            // All tracks are turned off; only the selected one is prepared in the next phase.
            foreach (var track in tracks)
            {
                track.DisableTrack();
            }

            //Activar las collisiones entre playerCars.
            Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Car"), LayerMask.NameToLayer("Car"), false);
            Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Car"), LayerMask.NameToLayer("RemoteCar"), false);

            if (playersReadyCount > 1)
            {
                StartCoroutine(WaitingCountdown());
            }
            else
            {
                waitingCountdownActive = false;
                guiLogic.ShowWaitingForPlayers();
            }

            // Only the master chooses the track; others read it, and OnRoomPropertiesChanged
            // corrects the value if the master's choice arrives later.
            if (Manager.Instance.networkManager.player.isMaster)
            {
                SelectNextTrack();
                CheckCustomFull();
            }
            else
            {
                selectedTrack = Manager.Instance.networkRooms.GetSelectedTrack();
            }
        }

        /// <summary>
        /// Controla la fase de prepare de la máquina de estados.
        /// </summary>
        protected override void PrepareCarsToStart()
        {
            base.PrepareCarsToStart();
            Debug.Log("Fase Prepare");

            tracks[selectedTrack].PrepareTrack();

            Manager.Instance.gameLogic.currentCar.GetComponent<CarLogic>().LockXZMovements(true);
            Manager.Instance.gameLogic.currentCar.GetComponent<CarControl>().enabled = false;
            
            // playerCars must already be sized large enough for every ready player; more ready
            // cars than slots overflows the array.
            int i = 0;
            foreach (NetworkPlayer p in Manager.Instance.networkGame.carsByPlayers.Keys)
            {
                if (p.isReady)
                {
                    playerCars[i] = Manager.Instance.networkGame.carsByPlayers[p];
                    i++;
                }
            }

            // Sorting by Photon owner ID gives every client the same spawn order; empty slots sort
            // last because a missing entry counts as int.MaxValue.
            Array.Sort(playerCars, new ComparableByOwnerID());

            for (int j = 0; j < playerCars.Length; j++)
            {
                if (playerCars[j])
                {
                    // Slot j takes spawn point j, so spawnPoints needs at least as many entries as
                    // playerCars.
                    playerCars[j].position = spawnPoints[j].position;
                    playerCars[j].rotation = spawnPoints[j].rotation;
                    if (playerCars[j].rigidbody)
                    {
                        playerCars[j].rigidbody.velocity = Vector3.zero;
                        playerCars[j].rigidbody.angularVelocity = Vector3.zero;
                    }
                }
            }

            // Spectators never run the start countdown, so only racers move the game to Running.
            if (!yourPlayer.isSpectator)
            {
                StartCoroutine(StartCountdown());
            }
        }

        /// <summary>
        /// Inicia el minijuego.
        /// </summary>
        protected override void StartGame()
        {
            base.StartGame();
            Debug.Log("Fase Start");

            //Desactivar las collisiones entre playerCars.
            Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Car"), LayerMask.NameToLayer("Car"), true);
            Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Car"), LayerMask.NameToLayer("RemoteCar"), true);

            if (!yourPlayer.isSpectator)
            {
                Manager.Instance.gameLogic.currentCar.GetComponent<CarLogic>().LockXZMovements(false);
                Manager.Instance.gameLogic.currentCar.GetComponent<CarControl>().enabled = true;

                tracks[selectedTrack].StartTrack();
            }
        }

        /// <summary>
        /// Finaliza el minijuego.
        /// </summary>
        protected override void Finish()
        {
            base.Finish();
            Debug.Log("Fase Finish");

            //Desactivar las collisiones entre playerCars.
            Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Car"), LayerMask.NameToLayer("Car"), true);
            Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Car"), LayerMask.NameToLayer("RemoteCar"), true);

            StartCoroutine(FinalCountdown());
        }

        /// <summary>
        /// Controla la fase de ad de la máquina de estados.
        /// </summary>
        private void ShowAd()
        {
            Debug.Log("Fase ShowingAd");
            if (yourPlayer.isMaster)
            {
                // The room is closed for the whole ad pause so no one joins between rounds.
                Manager.Instance.networkRooms.SetCustomFull(true);
            }

            tracks[selectedTrack].DisableTrack();

            // Fixes the reset countdown's start; sending at once lets the room's closing leave
            // before an ad can pause the app (ChangePhase sends the new phase after this).
            currentServerTimestamp = PhotonNetwork.time;
            PhotonNetwork.SendOutgoingCommands();

            // A player still ready here skipped FinalCountdown, which clears ready, and goes
            // straight to the reset countdown; players who are not ready wait for the ad to end.
            if (yourPlayer.isReady)
            {
                StartCoroutine(ResetCountdown());
            }
            else
            {
                if (Manager.Instance.ads.disabledAds)
                {
                    OnAdEnded();
                }
            }
        }

        /// <summary>
        /// Modifica la layer de la jerarquía completa de componentes que indique 'previousLayerName' por 'newLayerName'.
        /// </summary>
        private void ReplaceLayerHierarchically(Transform parentTransform, String previousLayerName, String newLayerName)
        {
            for (int i = 0; i < parentTransform.childCount; i++)
            {
                Transform currentTransform = parentTransform.GetChild(i);
                // Only children with the old layer are changed, so other layers inside the car
                // stay as they were.
                if (LayerMask.LayerToName(currentTransform.gameObject.layer).Equals(previousLayerName))
                {
                    currentTransform.gameObject.layer = LayerMask.NameToLayer(newLayerName);
                }
                // Recursion covers the whole subtree; the root transform itself is never changed.
                ReplaceLayerHierarchically(currentTransform, previousLayerName, newLayerName);
            }
        }

        /// <summary>
        /// Callback que desactiva el estado de ready del jugador en caso de haberse mostrado un anuncio y decide qué hacer inmediatamente después de
        /// terminado.
        /// </summary>
        private void OnAdEnded()
        {
            if (yourPlayer.isReady)
            {
                Debug.Log("Este jugador ha vuelto del anuncio y estaba a ready.");
                yourPlayer.isReady = false;
            }

            StartCoroutine(WaitOneFrameToReceiveDelayedNetworkDataAndDoOnAdEnded());
        }

        /// <summary>
        /// Tras un frame de espera, decide qué hacer tras el anuncio dependiendo de la información actualizada recibida a través de la red.
        /// </summary>
        /// <returns></returns>
        private IEnumerator WaitOneFrameToReceiveDelayedNetworkDataAndDoOnAdEnded()
        {
            // One frame of delay lets ready flags changed by others during the ad arrive before
            // they are counted.
            yield return null;

            // A full set of returning players leaves no place for this one.
            if(playersReadyCount >= MAX_REAL_PLAYER_COUNT)
            {
                Manager.Instance.connection.Disconnect(DisconnectionCause.DisconnectBecauseOfRoomIsFull);
                yield break;
            }
            else
            {
                if (!yourPlayer.isReady)
                {
                    yourPlayer.isReady = true;
                }

                // When this is the only ready player, it takes over as master so the next round
                // has an active owner, and the room is reopened if there is space.
                if (playersReadyCount == 1)
                {
                    PhotonNetwork.SetMasterClient(yourPlayer.player);
                    if (playerCount < MAX_REAL_PLAYER_COUNT)
                    {
                        Manager.Instance.networkRooms.SetCustomFull(false);
                    }
                }

                StartCoroutine(ResetCountdown());
            }
        }

        #region NetworkCallbacks

        protected override void OnNewPlayerJoin(NetworkPlayer player)
        {
            base.OnNewPlayerJoin(player);
            DecideWhatToDoOnPlayerCountChanged();
        }

        protected override void OnPlayerLeft(NetworkPlayer player)
        {
            base.OnPlayerLeft(player);
            DecideWhatToDoOnPlayerCountChanged();
        }

        protected override void OnNewCarInstantiated(GameObject car, NetworkPlayer owner)
        {
            base.OnNewCarInstantiated(car, owner);
            // A car spawned during a countdown belongs to a late player, who needs the master's
            // timestamp to align its timer.
            if (yourPlayer.isMaster && !owner.isLocal && someCountdownIsActive)
            {
                SendFixedCountdownTimestamp(currentServerTimestamp);
            }

            if (owner.isSpectator)
            {
                SetPlayerAsSpectator(owner, owner.isSpectator);
            }
        }

        private void OnRoomPropertiesChanged(ExitGames.Client.Photon.Hashtable propertiesThatChanged)
        {
            bool gameUpdated = propertiesThatChanged.ContainsKey("gameStatus");
            bool trackUpdated = propertiesThatChanged.ContainsKey("track");

            if (gameUpdated)
            {
                MiniGamePhase newPhase = (MiniGamePhase)Manager.Instance.networkRooms.GetGameStatus();
                // A player still in the ad when the next round starts has lost its place and is
                // disconnected.
                if (newPhase == MiniGamePhase.Preparing && currentPhase == MiniGamePhase.ShowingAds && !yourPlayer.isReady)
                {
                    Manager.Instance.connection.Disconnect(DisconnectionCause.DisconnectBecauseOfRoomIsFull);
                }
                else
                {
                    if (newPhase != currentPhase)
                    {
                        // Phase changes are ignored while this player is watching an ad and not
                        // ready; OnAdEnded resumes play from here.
                        if (currentPhase != MiniGamePhase.ShowingAds || yourPlayer.isReady)
                        {
                            ChangePhase(newPhase);
                        }
                    }
                }
            }

            if (trackUpdated)
            {
                 selectedTrack = Manager.Instance.networkRooms.GetSelectedTrack();
            }
        }

        private void OnMasterClientChanged(NetworkPlayer player)
        {
            // A new master re-publishes its own phase if the room property disagrees, which keeps
            // the room going after the old master leaves.
            if (player.isLocal && (int)currentPhase != Manager.Instance.networkRooms.GetGameStatus())
            {
                Manager.Instance.networkRooms.SetGameStatus((byte)currentPhase);
            }
        }

        private void OnPlayerPropertiesChanged(object[] codeAndMsg)
        {
            NetworkPlayer player = new NetworkPlayer((PhotonPlayer)codeAndMsg[0]);

            // Index 0 is the Photon player and index 1 the changed properties hashtable.
            ExitGames.Client.Photon.Hashtable props = codeAndMsg[1] as ExitGames.Client.Photon.Hashtable;
            bool spectatorUpdated = props.ContainsKey("spectator");
            bool readyUpdated = props.ContainsKey("ready");

            if (spectatorUpdated)
            {
                SetPlayerAsSpectator(player, player.isSpectator);

                if (yourPlayer.isMaster)
                {
                    CheckCustomFull();
                }
            }
            if (readyUpdated)
            {
                DecideWhatToDoOnPlayerCountChanged();
            }
        }

        #endregion

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Manager may already be destroyed when the scene unloads, so unsubscribing is skipped
            // then.
            if (Manager.Instance)
            {
                Manager.Instance.networkManager.OnAIMPlayerPropertiesChanged -= OnPlayerPropertiesChanged;
                Manager.Instance.networkManager.OnAIMRoomPropertiesChanged -= OnRoomPropertiesChanged;
                Manager.Instance.networkManager.OnAIMMasterClientSwitched -= OnMasterClientChanged;
            }

        }

        /// <summary>
        /// Clase para comparar dos objetos Transform en función del ownerId de su compoente PhotonView.
        /// </summary>
        protected class ComparableByOwnerID : IComparer<Transform>
        {
            public int Compare(Transform x, Transform y)
            {
                // Missing transforms count as owner ID int.MaxValue, so they sort after real cars.
                if (!x && !y)
                {
                    return 0;
                }
                else if (!x)
                {
                    int yID = y.GetComponent<PhotonView>().ownerId;
                    return int.MaxValue.CompareTo(yID);
                }
                else if (!y)
                {
                    int xID = x.GetComponent<PhotonView>().ownerId;
                    return xID.CompareTo(int.MaxValue);
                }
                else
                {
                    int xID = x.GetComponent<PhotonView>().ownerId;
                    int yID = y.GetComponent<PhotonView>().ownerId;
                    return xID.CompareTo(yID);
                }
            }
        }
    }
}
