/*
 * Tracks UI components that depend on this owner's data, notifies each one when the data changes,
 * and calls their ManualUpdate on every Update. Once data has been set, a new subscriber is
 * notified as soon as it subscribes.
 */
using System.Collections.Generic;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Canvas;

namespace Assets.Scripts.Game.UI.DataOwner {
    public class UiDataOwner : UiCanvasElement {
        private readonly List<UiDataOwnerComponent> subscribers = new List<UiDataOwnerComponent>();
        private bool dataIsSetted;

        public void Subscribe(UiDataOwnerComponent newSubscriber) {
            // A repeated subscribe keeps one list entry, but it still triggers a notification if
            // data is already set.
            if (!subscribers.Contains(newSubscriber)) {
                subscribers.Add(newSubscriber);
            }
            if (dataIsSetted) {
                newSubscriber.OnDataUpdated();
            }
        }

        public void Unsubscribe(UiDataOwnerComponent subscriber) {
            subscribers.Remove(subscriber);
        }

        public void OnDataUpdated() {
            dataIsSetted = true;
            foreach (var subscriber in subscribers) {
                subscriber.OnDataUpdated();
            }
        }
        public new UiCanvas Canvas{get { return UiCanvas; }}

        public void Update() {
            // The count is read once, so a subscriber added during the loop is first updated on
            // the next Update call.
            for (int i = 0, n = subscribers.Count; i < n; i++) {
                subscribers[i].ManualUpdate();
            }
        }
    }
}
