namespace Assets.Scripts.Game.UI.Common
{
    /// <summary>
    /// Base class for Ui data.
    /// </summary>
    public class UiData : IUiData
    {
        public string Id { get; set; }
    }
}
