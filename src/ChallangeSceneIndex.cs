/// <summary>
/// A challenge circuit's scene: the name without the leading "_" is the additive scene and its root
/// object, and the name is part of the best score keys.
/// </summary>
public enum ChallangeSceneIndex
{
    _2Game_Trial_01,
    _2Game_Trial_02,
    _2Game_Trial_03,
    _2Game_Trial_04,
    _2Game_Radar_01,
    _2Game_Radar_02,
    _2Game_Radar_03,
    _2Game_Radar_04,
    _2Game_Crashable_01,
    _2Game_Crashable_02,
    _2Game_Crashable_03,
    _2Game_Crashable_04
}
