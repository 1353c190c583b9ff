public partial class SoundData
{
    /// <summary>
    /// Explicit values keep My at 0 and Opponent at 1, whatever the member order.
    /// </summary>
    public enum UiSpeechObjectOwner
    {
        My = 0,
        Opponent = 1
    }
}
