/// <summary>
/// The challenge that unlocks a car.
/// </summary>
public enum Challenge
{
    Distance,
    Collectables
}
