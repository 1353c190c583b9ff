/*
 * Implemented by UI parts that accept game events passed through Offer.
 */
namespace Assets.Scripts.Game.UI.Components.Tutorial
{
    using Evrino.MadDogs.Game.Events;

    public interface IUiEventSubscriber
    {
        void Offer(IEvent eventObject);
    }
}
