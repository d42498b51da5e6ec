/// <summary>
/// A car row of the achievements screen, with one UnlockInfo per way to unlock the car.
/// </summary>
public class CarEntryInfo
{
    public int carID;
    public string carIconName;
    public InfoCar infoCar;
    public CarEntryView entryView;
    public UnlockInfo[] unlockInfo;

    public CarEntryInfo(int unlockOptions)
    {
        unlockInfo = new UnlockInfo[unlockOptions];
        for (int i = 0; i < unlockOptions; i++)
        {
            unlockInfo[i] = new UnlockInfo();
        }
    }
}
