using UnityEngine;

public class CrashableChallangeManager : MonoBehaviour
{
    // Crashes a crashable circuit needs to count as completed and to be posted.
    public const int CRASHABLE_MINIMUM_SCORE = 10;

    // Crashes a circuit must reach for the reward car's status.
    public int minimumCrashesLocal = CRASHABLE_MINIMUM_SCORE;
}
