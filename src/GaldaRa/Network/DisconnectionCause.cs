namespace GaldaRa.Network
{
    /// <summary>
    /// The game's own disconnect causes: Photon's DisconnectCause ones plus the game's reasons.
    /// </summary>
    public enum DisconnectionCause
    {
        Inactivity,
        LatencyTooHigh,
        ExceptionOnConnect,
        DisconnectByClientTimeout,
        InternalReceiveException,
        DisconnectByServerTimeout,
        DisconnectByServerLogic,
        DisconnectByServerUserLimit,
        Exception,
        InvalidRegion,
        MaxCcuReached,
        InvalidAuthentication,
        DisconnectBecauseOfRoomIsFull
    }
}
