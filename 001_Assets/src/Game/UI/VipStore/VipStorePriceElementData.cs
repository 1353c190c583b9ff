/*
 * Plain data for one VIP store offer, read by VipStorePriceElement.SetData; a new instance starts
 * in the Active state with a price of 0.
 */
namespace Game.UI.VipStore
{
    using Evrino.MadDogs.GameParameters;

    public class VipStorePriceElementData
    {
        public enum State : byte
        {
            Active,
            InActive,
            TimerIsActive,
        }

        public State ActiveState = State.Active;

        public int Price = 0;

        public string Length;

        public int Id;

        public ItemWithQuantity Cost;

        public int Quantity;
    }
}
