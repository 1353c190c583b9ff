/*
 * Data for a training slot tab: its state, which picks the icon and visible controls, plus price
 * and time values.
 */
using Assets.Scripts.Game.UI.Common;

namespace Assets.Scripts.Game.UI.Custom.Tabs
{
    public class UiTrainingTabData : UiData
    {
        public enum TrainingSlotState
        {
            Free,
            Training,
            BuySlot
        }

        public TrainingSlotState State;
        public int Price;
        public int Time;
    }
}
