/*
 * A client for the matchmaking room channel. Server messages arrive through AcceptMessageAsync and
 * are dispatched by runtime type to handlers. Each handler pushes its event onto the local
 * EventQueue and may complete the promise of a pending search or acceptance. FindGame and
 * AcceptMatchRequest store a fresh promise in a field before sending their request, so a later
 * match-found, battle-created or dropped message settles whichever promise is current at that
 * moment. StopSearchingMatch fails and clears both promises before telling the server to stop.
 */
using System;
using System.Collections.Generic;
using Assets.Plugins.Async;
using Assets.Scripts.Game.Events;
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.Server.Api.Channels.Matchmaker;

namespace Assets.Scripts.Game.Net
{
    public sealed class MatchmakerClient : RoomClient
    {
		/// <summary>
		/// The base constructor receives playerApi before this null check runs.
		/// </summary>
		public MatchmakerClient(PlayerApi playerApi) : base("Matchmaker", playerApi)
		{
            if (playerApi == null)
            {
                throw new ArgumentNullException("playerApi");
            }
            // Created here so that EmitEvent and Dispose can use the queue without checking it for
            // null.
            this.EventQueue = new EventQueue();
        }

	    public EventQueue EventQueue
		{
			get;
			private set;
		}

	    /// <summary>
	    /// Set by FindGame and resolved by OnMatchFound; failed by OnDroppedFromQueue or
	    /// StopSearchingMatch. It is null before the first search and after a stop.
	    /// </summary>
	    private Promise<MatchmakerMatchFoundEvent> findGamePromise;

        /// <summary>
        /// Set by AcceptMatchRequest and resolved by OnBattleIsCreated; failed on a drop or a stop.
        /// </summary>
        private Promise<MatchmakerBattleIsCreatedEvent> acceptMatchPromise;

        private Promise closingPromise;
        
        /// <summary>
        /// The returned promise is already settled when it comes back. On success its result is
        /// null. If a handler throws, the exception is caught and the promise fails instead of the
        /// exception propagating. A message of an unrecognised type is only logged, and only when
        /// warnings are enabled, yet it still counts as success.
        /// </summary>
        public override Promise<object> AcceptMessageAsync(object messageContent)
        {
            if (messageContent == null) throw new ArgumentNullException("messageContent");

            var result = new Promise<object>();
            object returnObject = null;

            try
            {
                if (messageContent is MatchmakerMatchFoundEvent)
                {
                    this.OnMatchFound(messageContent as MatchmakerMatchFoundEvent);
                }
                else if (messageContent is MatchmakerDroppedFromQueueEvent)
                {
                    this.OnDroppedFromQueue(messageContent as MatchmakerDroppedFromQueueEvent);
                }
                else if (messageContent is MatchmakerStatusEvent)
                {
                    this.OnStatus(messageContent as MatchmakerStatusEvent);
                }
                else if (messageContent is MatchmakerBattleIsCreatedEvent)
                {
                    this.OnBattleIsCreated(messageContent as MatchmakerBattleIsCreatedEvent);
                }
                else if (Log.IsWarnEnabled)
                {
                    Log.Warn(string.Format("Unknown message type '{0}' received from server.", messageContent));
                }

                result.SetResult(returnObject);
            }
            catch (Exception ex)
            {
                result.SetFailed(ex);
            }

            return result;
        }

	    /// <summary>
	    /// Every event recognised by the handlers below ends up in this client's own EventQueue,
	    /// which is where listeners read it.
	    /// </summary>
	    protected override void EmitEvent(IEvent eventToEmit)
	    {
	        this.EventQueue.Enqueue(eventToEmit);
	    }


        private void OnBattleIsCreated(MatchmakerBattleIsCreatedEvent battleRoomCreated)
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug(string.Format("MatchmakerBattleIsCreatedEvent event received. BattleRoomId: {0}, TimeToConnect: {1}.",
                    battleRoomCreated.BattleRoomId, battleRoomCreated.TimeToConnect));
            }

			this.EmitEvent(battleRoomCreated);

            if (this.acceptMatchPromise != null)
            {
                this.acceptMatchPromise.TrySetResult(battleRoomCreated);
            }
        }

        private void OnStatus(MatchmakerStatusEvent matchmakerStatus)
        {
	        if (Log.IsDebugEnabled)
	        {
	            Log.Debug(matchmakerStatus + "event received. ");
	        }

			this.EmitEvent(matchmakerStatus);
		}

        private void OnDroppedFromQueue(MatchmakerDroppedFromQueueEvent droppedFromQueue)
        {
	        if (Log.IsDebugEnabled)
	        {
	            Log.Debug(string.Format("MatchmakerDroppedFromQueueEvent event received.  Reason: {0}.", droppedFromQueue.DropReason));
	        }

	        // A single exception instance fails both the search and the acceptance promise. The
	        // dropped event is queued only after both promises have been failed.
	        var exception = new InvalidOperationException(string.Format("User has beed dropped from matchmaking. Reason: {0}.",
		        droppedFromQueue.DropReason));
                
            if (this.findGamePromise != null)
            {
                this.findGamePromise.TrySetFailed(exception);
            }

            if (this.acceptMatchPromise != null)
            {
                this.acceptMatchPromise.TrySetFailed(exception);
            }

			this.EmitEvent(droppedFromQueue);
        }

        private void OnMatchFound(MatchmakerMatchFoundEvent matchFound)
        {
	        if (Log.IsDebugEnabled)
	        {
	            Log.Debug(string.Format("MatchmakerMatchFoundEvent event received. MatchId: {0}, TimeToAccept: {1}.",
	                matchFound.MatchId, matchFound.TimeToAccept));
	        }

			this.EmitEvent(matchFound);

	        if (this.findGamePromise != null)
	        {
	            this.findGamePromise.TrySetResult(matchFound);
	        }
        }

        public Promise<MatchmakerMatchFoundEvent> FindGame(MatchType matchType, string missionTemplateId = null)
        {
            // Overwrites any earlier search promise, so only the latest FindGame call can receive
            // the match-found result.
            this.findGamePromise = new Promise<MatchmakerMatchFoundEvent>();

            var request = new FindMatchRequest();
            request.Type = matchType;
            request.MissionTemplateId = missionTemplateId;

            this.SendEvent(request);

            return this.findGamePromise;
        }
        
        /// <summary>
        /// The default timeout is TimeSpan.Zero, and it is passed unchanged to SendRequestAsync.
        /// </summary>
        public Promise<ChallengeResponse> ChallengePlayer(string opponentId, TimeSpan timeout = new TimeSpan())
        {
            if (opponentId == null) throw new ArgumentNullException("opponentId");

            var request = new ChallengeRequest(opponentId);

            // Unlike FindGame, this call waits on a request/response pair rather than on a pushed
            // server event.
            return this.SendRequestAsync<ChallengeResponse>(request, timeout);
        }

        public Promise<MatchmakerBattleIsCreatedEvent> AcceptMatchRequest(bool isAccepted, List<int> playcardIds, int carId)
        {
            // Replaced on each call, the same way FindGame replaces its promise. playcardIds is
            // passed through without a null check.
            acceptMatchPromise = new Promise<MatchmakerBattleIsCreatedEvent>();

            var request = new AcceptMatchRequest();
            request.IsAccepted = isAccepted;
			request.PlaycardIds = playcardIds;
	        request.CarId = carId;
			this.SendEvent(request);

            return this.acceptMatchPromise;
        }

        public void SetReady(bool isReady)
        {
            var request = new SetReadyRequest(isReady);
            SendEvent(request);
        }

        public void RequestStatus()
        {
			SendEvent(new GetMatchingStatusRequest());
        }

        public void StopSearchingMatch()
        {
            // Both promises are failed before they are cleared, so callers still awaiting them are
            // released. After the clear, any late match-found or battle-created message is still
            // queued, but it settles no promise.
            if (acceptMatchPromise != null)
            {
                acceptMatchPromise.TrySetFailed(new InvalidOperationException("Stopped by player."));
            }
            if (findGamePromise != null)
            {
                findGamePromise.TrySetFailed(new InvalidOperationException("Stopped by player."));
            }

            acceptMatchPromise = null;
            findGamePromise = null;

			this.SendEvent(new StopSearchingMatchRequest());
		}

		protected override void Dispose(bool isDisposed)
		{
			base.Dispose(isDisposed);
			// Listeners are removed only after the base disposal has finished.
			this.EventQueue.UnsubscribeAll();
		}
		
	}
}
