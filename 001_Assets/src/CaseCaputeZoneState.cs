/// <summary>
/// Enumerates four zone states: Inactive, ReadyToWin and two capture outcomes.
/// </summary>
public enum CaseCaputeZoneState
{
    Inactive,
    ReadyToWin,
    WillBeCaptured,
    WillNotBeCaptured
}
