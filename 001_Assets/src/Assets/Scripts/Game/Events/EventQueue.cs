/*
 * Keeps every queued event in one ordered chain and delivers it to named subscribers, each with
 * its own cursor on the next event it has not yet consumed. Enqueue appends events and points each
 * caught-up subscriber's cursor at the first new one. Subscribe and Unsubscribe manage a slot per
 * name across parallel lists. Each of these calls posts at most one pending Update to the
 * synchronization context captured at construction. Update walks every live subscriber forward
 * from its cursor, offering events until the subscriber postpones, asks to stop, or reaches the
 * events that were already queued when the pass began.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Assets.Plugins.Async;
using Assets.Plugins.Logs;
using Evrino.MadDogs;
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.Utils;

namespace Assets.Scripts.Game.Events
{
    public sealed class EventQueue : IEventSubscriber
    {
        private static readonly ILog Log = UnityLogManager.Default.GetLogger(typeof(EventQueue));

        /// <summary>
        /// Every enqueued event in arrival order; nothing here removes a node, so cursors stay
        /// valid and a subscriber placed at First sees the whole history.
        /// </summary>
        private readonly LinkedList<IEvent> eventsChain;
        /// <summary>
        /// Compares by reference, not by the events' Equals overrides, so the same instance cannot
        /// be queued twice while two equal but distinct instances can.
        /// </summary>
        private readonly HashSet<IEvent> eventsSet;
        /// <summary>
        /// Entry i of subscribers, subscribersCurrentNodes, subscribersPredicates and
        /// subscriberNames all describe one slot; an unsubscribed slot keeps its name and cursor
        /// with a null subscriber.
        /// </summary>
        private readonly List<IEventSubscriber> subscribers;
        /// <summary>
        /// Cursor per slot: the next node that slot has not consumed, or null when it has consumed
        /// everything or was never positioned.
        /// </summary>
        private readonly List<LinkedListNode<IEvent>>  subscribersCurrentNodes;
        /// <summary>
        /// Optional filter per slot; an event it rejects counts as accepted and is skipped without
        /// an Offer call.
        /// </summary>
        private readonly List<Predicate<IEvent>> subscribersPredicates;
        private readonly List<String> subscriberNames;
        /// <summary>
        /// Created once so each Post reuses the same delegate instead of building a new one.
        /// </summary>
        private readonly SendOrPostCallback updateCallback;
        private readonly SynchronizationContext synchronizationContext;

        /// <summary>
        /// True while a posted Update is pending, so several changes in one frame post only one
        /// callback.
        /// </summary>
        private Boolean updateScheduled;

        public EventQueue()
        {
          Log.DebugFormat("Start EventQueue");

          this.subscribers = new List<IEventSubscriber>();
          this.subscribersCurrentNodes = new List<LinkedListNode<IEvent>>();
          this.subscribersPredicates = new List<Predicate<IEvent>>();
          this.eventsChain = new LinkedList<IEvent>();
          this.eventsSet = new HashSet<IEvent>(ReferenceEqualityComparer<IEvent>.Default);
          this.subscriberNames = new List<String>();

          this.synchronizationContext = UnitySynchronizationContext.GetOrCreate();
          this.updateCallback = this.Update;
        }

        /// <summary>
        /// Lets a queue subscribe to another queue: each offered event is re-queued here and
        /// reported as accepted at once, never postponed.
        /// </summary>
        EventStatus IEventSubscriber.Offer(IEvent eventObject)
        {
          this.Enqueue(eventObject);
          return EventStatus.Accepted;
        }

        /// <summary>
        /// Runs a pass synchronously; it clears the pending flag, but a callback posted earlier
        /// still runs and makes a further pass.
        /// </summary>
        public void Update()
        {
          this.Update(null);
        }

        private void Update(Object state)
        {
            // Cleared first so an Enqueue or Subscribe made from inside a subscriber's Offer posts
            // the next pass.
            this.updateScheduled = false;
            if (this.eventsChain.Count == 0)
            {
                return;
            }

            var haveDelayedEvents = false;
            // Tail when the pass starts; events appended during the pass sit after this node and
            // are left for the next pass.
            LinkedListNode<IEvent> previousNode = this.eventsChain.Last;
            for (var subscriberIdx = 0; subscriberIdx < this.subscribers.Count; subscriberIdx++)
            {
                IEventSubscriber subscriber = this.subscribers[subscriberIdx];
                LinkedListNode<IEvent> eventNode = this.subscribersCurrentNodes[subscriberIdx];
                Predicate<IEvent> predicate = this.subscribersPredicates[subscriberIdx];

                // A null subscriber marks an unsubscribed slot; its cursor is left as it is.
                if (subscriber == null) {
                  continue;
                }

                // A null cursor means this slot has nothing left to consume.
                if (eventNode == null) {
                  continue;
                }

                EventStatus status = EventStatus.Accepted;
                // Stops at the end of the chain, on Postponed or AcceptedAsLast, or when the new
                // node's Previous is the captured tail. Example: chain A, B with tail B; if
                // Offer(A) enqueues C, the subscriber still gets B, then stops with its cursor on
                // C.
                do
                {
                  // A rejected event is marked accepted, so the cursor moves past it.
                  if (predicate != null && !predicate(eventNode.Value)){
                    status = EventStatus.Accepted;
                  }
                  else{

                    status = subscriber.Offer(eventNode.Value);

                  }

                    // This accumulates over every step and every subscriber, so any Postponed or
                    // AcceptedAsLast status seen in this pass leads to rescheduling.
                    haveDelayedEvents |= status != EventStatus.Accepted;
                    switch (status)
                    {
                        // The cursor stays on this event and the loop exits; the event is offered
                        // again on the rescheduled pass.
                        case EventStatus.Postponed:
                            break;
                        case EventStatus.Accepted:
                        // AcceptedAsLast consumes the event like Accepted but ends this
                        // subscriber's turn until the next pass.
                        case EventStatus.AcceptedAsLast:
                            LinkedListNode<IEvent> nextNode = eventNode.Next;
                            // Written back because eventNode is only a local copy of the slot's
                            // cursor.
                            this.subscribersCurrentNodes[subscriberIdx] = nextNode;
                            eventNode = nextNode;
                            break;
                        default:
                            throw new InvalidOperationException(String.Format("Invalid value '{0}' for EventStatus returned by #{1} subscriber.", status, subscriberIdx));
                    }
                } while (eventNode != null && status != EventStatus.Postponed && status != EventStatus.AcceptedAsLast && eventNode.Previous != previousNode);
            }

            if (haveDelayedEvents)
            {
                this.ScheduleUpdate();
            }
        }

        public void Enqueue(IEvent eventObj)
        {
            if (eventObj == null)
            {
                throw new ArgumentNullException("eventObj");
            }
            this.Enqueue(new[] { eventObj });
        }

        public void Enqueue(params IEvent[] eventObjs)
        {
            this.Enqueue((IEnumerable<IEvent>)eventObjs);
        }

        /// <summary>
        /// Appends in the given order. An instance already queued raises ArgumentException, leaving
        /// earlier events of the same batch queued and posting no update. An empty sequence adds
        /// nothing but still posts an update, which returns at once.
        /// </summary>
        public void Enqueue(IEnumerable<IEvent> eventObjs)
        {
            if (eventObjs == null)
            {
                throw new ArgumentNullException("eventObjs");
            }

            Boolean isFirstEvent = true;
            foreach (IEvent eventObj in eventObjs) {

              if (!this.eventsSet.Add(eventObj)) {
                throw new ArgumentException("Queue already contains passed event object.", "eventObjs");
              }

              LinkedListNode<IEvent> lastNode = this.eventsChain.AddLast(eventObj);
              // Only the first new node matters: a cursor placed on it reaches the rest of the
              // batch through Next.
              if (isFirstEvent) {
                var currentNodes = this.subscribersCurrentNodes;
                for (Int32 i = 0; i < currentNodes.Count; i++) {
                  
                  // A slot with a cursor still reaches the new node by walking Next, and an
                  // unsubscribed slot is left untouched.
                  if ((currentNodes[i] != null) || (this.subscribers[i] == null)) {
                    
                    continue;
                  }

                  currentNodes[i] = lastNode;
                }
              }

              isFirstEvent = false;
            }

            this.ScheduleUpdate();
        }

        /// <summary>
        /// Starts at the next enqueued event and skips those already queued.
        /// </summary>
        public void Subscribe(String name, IEventSubscriber subscriber)
        {
            this.Subscribe(name, subscriber, null, true);
        }

        /// <summary>
        /// Replays from the first queued event, filtered by the predicate.
        /// </summary>
        public void Subscribe(String name, IEventSubscriber subscriber, Predicate<IEvent> predicate)
        {
            this.Subscribe(name, subscriber, predicate, false);
        }

        public void Subscribe(String name, IEventSubscriber subscriber, Predicate<IEvent> predicate, Boolean skipOldEvents)
        {
            if (subscriber == null)
            {
                throw new ArgumentNullException("subscriber");
            }

            if (String.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }

            // Names are never removed, so a name used before gets its old slot back, including any
            // cursor left there.
            var index = this.subscriberNames.IndexOf(name);
            if (index < 0)
            {
                index = this.subscriberNames.Count;
                this.subscriberNames.Add(name);
            }
            else if (this.subscribers[index] != null)
            {
                // A name with a live subscriber may not be reused until it is unsubscribed.
                throw new InvalidOperationException(String.Format("Queue is already has subscriber with name '{0}'.", name));
            }

            if (index >= this.subscribers.Count || this.subscribers[index] == null)
            {
              Log.DebugFormat("A new subscriber '{0}' is added. Type '{1}'.", name, subscriber.GetType());             
            }

            if (index >= this.subscribers.Count)
            {
                // Grows all three lists to index + 1 before the padding loop fills them.
                this.subscribersCurrentNodes.Capacity = this.subscribers.Capacity = this.subscribersPredicates.Capacity = index + 1;
            }

            // Pads with empty slots so the parallel lists reach the index assigned to the name.
            while (index >= this.subscribers.Count)
            {
              this.subscribers.Add(null);
              this.subscribersPredicates.Add(null);
              this.subscribersCurrentNodes.Add(null);
            }

            this.subscribersPredicates[index] = predicate;
            this.subscribers[index] = subscriber;

            // Only a slot with no cursor is repositioned, so a re-subscribed name with a leftover
            // cursor resumes from it even when skipOldEvents is true. With false and a null cursor
            // the subscriber replays the whole chain from First; with true it waits for the next
            // Enqueue.
            if (!skipOldEvents && (this.subscribersCurrentNodes[index] == null) && (this.eventsChain.Count > 0))
            {
                this.subscribersCurrentNodes[index] = this.eventsChain.First;
            }

            // Posts a pass so the new subscriber receives any events its cursor already points at.
            this.ScheduleUpdate();
        }

        public void Unsubscribe(String name)
        {
            if (String.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }

            var index = this.subscriberNames.IndexOf(name);
            if ((index < 0) || (index >= this.subscribers.Count) || (this.subscribers[index] == null))
            {
                throw new InvalidOperationException(String.Format("Queue doesn't has subscriber with name '{0}'.", name));
            }

            // The cursor is kept, and Enqueue skips this slot meanwhile, so re-subscribing the
            // same name resumes where it stopped.
            this.subscribers[index] = null;
            this.subscribersPredicates[index] = null;

            Log.DebugFormat("A subscriber with name '{0}' was removed.", name);

            this.ScheduleUpdate();
        }

        /// <summary>
        /// Clears the subscriber and predicate of every slot but keeps names and cursors, so each
        /// name can subscribe again into its old slot.
        /// </summary>
        public void UnsubscribeAll()
        {
            for (Int32 subscriberIdx = 0; subscriberIdx < this.subscribers.Count; subscriberIdx++)
            {
                if (this.subscribers[subscriberIdx] != null)
                {
                    Log.DebugFormat("A subscriber with name '{0}' was removed.", this.subscriberNames[subscriberIdx]);
                }
                this.subscribers[subscriberIdx] = null;
                this.subscribersPredicates[subscriberIdx] = null;
            }

            this.ScheduleUpdate();
        }

        private void ScheduleUpdate()
        {
            if (this.updateScheduled)
            {
                return;
            }

            this.synchronizationContext.Post(this.updateCallback, null);
            this.updateScheduled = true;
        }

        public override string ToString()
        {
          // LinkedList<T> does not override ToString, so this gives the type name, not the queued
          // events.
          return this.eventsChain.ToString();
        }
    }
}
