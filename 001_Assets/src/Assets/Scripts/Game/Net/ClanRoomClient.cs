namespace Assets.Scripts.Game.Net
{
	using System;

	using Assets.Plugins.Async;
	using Scripts.Game.Events;

	using Evrino.MadDogs.Game.Events;
	using Evrino.MadDogs.Server.Api.Channels.ClanRoom;
	using Evrino.MadDogs.Server.Api.Rest;

	using UnityEngine;

	/// <summary>
	///   Connection to Clan chat/room.
	/// </summary>
	public sealed class ClanRoomClient : RoomClient
	{
		/// <summary>
		///   Represents last clan info received.
		/// </summary>
		private Promise<PrivateClanInfo> lastClanInfo;

		/// <summary>
		/// Initializes a new instance of the <see cref="ClanRoomClient"/> class.
		/// </summary>
		public ClanRoomClient( string roomId, PlayerApi playerApi )
			: base( roomId, playerApi )
		{
			// The base constructor has already received these arguments by the time these checks
			// run, so they only decide whether construction completes.
			if (roomId == null)
			{
				throw new ArgumentNullException( "roomId" );
			}
			if (playerApi == null)
			{
				throw new ArgumentNullException( "playerApi" );
			}

			// The queue is created here so that every handler and GetInfo can enqueue from the
			// first message on.
			this.EventQueue = new EventQueue();
		}

		/// <summary>
		///   Gets queue containing events from chat.
		/// </summary>
		public EventQueue EventQueue
		{
			get;
			private set;
		}

		/// <summary>
		///   Accepts incoming message to player from the server.
		/// </summary>
		/// <param name="messageContent"> Message to accept. </param>
		/// <returns> Promise along with possible result. </returns>
		public override Promise<object> AcceptMessageAsync( object messageContent )
		{
			if (messageContent == null)
			{
				throw new ArgumentNullException( "messageContent" );
			}

			var promise = new Promise<object>();

			object result = null;

			try
			{
				// Dispatch is by runtime type, and the first matching branch handles the message.
				if (messageContent is ClanChatMessagePostedEvent)
				{
					this.OnClanChatMessagePostedEvent( messageContent as ClanChatMessagePostedEvent );
				}
				else if (messageContent is ClanChatMessageOfTheDayChangedEvent)
				{
					this.OnClanChatMessageOfTheDayChangedEvent( messageContent as ClanChatMessageOfTheDayChangedEvent );
				}
				else if (messageContent is ClanUpdatedEvent)
				{
					this.OnClanUpdated( messageContent as ClanUpdatedEvent );
				}
				else if (messageContent is ClanPlaycardRequestCooldownEvent)
				{
					this.OnClanPlaycardRequestCooldownEvent( messageContent as ClanPlaycardRequestCooldownEvent );
				}
				else if (messageContent is PrivateClanInfoUpdatedEvent)
				{
					this.OnPrivateClanInfoUpdatedEvent( messageContent as PrivateClanInfoUpdatedEvent );
				}
				else
				{
					// An unknown message type is only logged and is not a failure, so the promise
					// still completes successfully with a null result.
					if (Log.IsWarnEnabled)
					{
						Log.Warn( string.Format( "Unknown message type '{0}' received from server.", messageContent ) );
					}
				}

				// The result is always null, so callers learn only whether a handler threw.
				promise.SetResult( result );
			}
			catch (Exception exception)
			{
				// Any exception from a handler is passed back through the promise instead of being
				// thrown to the caller.
				promise.SetFailed( exception );
			}

			return promise;
		}

		/// <summary>
		///   Handles Clan updated event.
		/// </summary>
		/// <param name="clanUpdated"> Event to handle. </param>
		private void OnClanUpdated( ClanUpdatedEvent clanUpdated )
		{
			if (Log.IsDebugEnabled)
			{
				Log.Debug(
					string.Format(
						"{0} event received. Update:\r\n{1}.",
						clanUpdated.GetType().Name,
						clanUpdated )
					);
			}

			// A clan update makes the cached info stale, so a new request replaces lastClanInfo
			// before the event is queued. The refreshed info arrives later as its own
			// PrivateClanInfoUpdatedEvent.
			this.GetInfo( forceRefresh: true );

			if (this.EventQueue != null)
			{
				this.EventQueue.Enqueue( clanUpdated );
			}
		}

		/// <summary>
		///   Handles Clan Chat Message Posted event.
		/// </summary>
		/// <param name="chatMessagePosted"> Event to handle. </param>
		private void OnClanChatMessagePostedEvent( ClanChatMessagePostedEvent chatMessagePosted )
		{
			if (Log.IsDebugEnabled)
			{
				Log.Debug(
					string.Format(
						"{0} event received. Message:\r\n{1}.",
						chatMessagePosted.GetType().Name,
						chatMessagePosted.Message )
					);
			}

			// Only these message types change membership, ranks, settings or card requests, so
			// only they force a refresh of the clan info. All other types just go to the queue.
			switch (chatMessagePosted.Message.Type)
			{
				case ClanMessageType.ReceivedInvite:
				case ClanMessageType.ReceivedQuit:
				case ClanMessageType.ReceivedKick:
				case ClanMessageType.ReceivedDismiss:
				case ClanMessageType.ReceivedMemberRankChange:
				case ClanMessageType.ReceivedClanUpdated:
				case ClanMessageType.RequestedPlaycards:
				case ClanMessageType.ReceivedDonatedPlaycards:
					this.GetInfo( forceRefresh: true );
					break;
			}

			if (this.EventQueue != null)
			{
				this.EventQueue.Enqueue( chatMessagePosted );
			}
		}

		/// <summary>
		///   Handles Clan Chat Message Of The Day Changed event.
		/// </summary>
		/// <param name="clanChatMessageOfTheDayChangedEvent"> Event to handle. </param>
		private void OnClanChatMessageOfTheDayChangedEvent( ClanChatMessageOfTheDayChangedEvent clanChatMessageOfTheDayChangedEvent )
		{
			if (Log.IsDebugEnabled)
			{
				Log.Debug(
					string.Format(
						"{0} event received. Message:\r\n{1}.",
						clanChatMessageOfTheDayChangedEvent.GetType().Name,
						clanChatMessageOfTheDayChangedEvent.Message )
					);
			}

			if (this.EventQueue != null)
			{
				this.EventQueue.Enqueue( clanChatMessageOfTheDayChangedEvent );
			}
		}

		/// <summary>
		///   Handles Clan Playcards request cooldown event.
		/// </summary>
		/// <param name="clanPlaycardRequestCooldownEvent"> Event to handle. </param>
		private void OnClanPlaycardRequestCooldownEvent( ClanPlaycardRequestCooldownEvent clanPlaycardRequestCooldownEvent )
		{
			if (Log.IsDebugEnabled)
			{
				Log.Debug(
					string.Format(
						"{0} event received. Cooldown:\r\n{1}.",
						clanPlaycardRequestCooldownEvent.GetType().Name,
						clanPlaycardRequestCooldownEvent.Cooldown )
					);
			}

			if (this.EventQueue != null)
			{
				this.EventQueue.Enqueue( clanPlaycardRequestCooldownEvent );
			}
		}

		/// <summary>
		///   Handles Private Clan Info Updated event.
		/// </summary>
		/// <param name="privateClanInfoUpdatedEvent"> Event to handle. </param>
		private void OnPrivateClanInfoUpdatedEvent( PrivateClanInfoUpdatedEvent privateClanInfoUpdatedEvent )
		{
			if (Log.IsDebugEnabled)
			{
				Log.Debug(
					string.Format(
						"{0} event received.",
						privateClanInfoUpdatedEvent.GetType().Name )
					);
			}

			// The pushed info replaces the cache directly, so the next GetInfo call without
			// forceRefresh returns it without sending a request.
			this.lastClanInfo = Promise<PrivateClanInfo>.FromResult( privateClanInfoUpdatedEvent.NewClanInfo );

			if (this.EventQueue != null)
			{
				this.EventQueue.Enqueue( privateClanInfoUpdatedEvent );
			}
		}

		/// <summary>
		///   Requests messages from clan channel.
		/// </summary>
		/// <param name="fromTime"> Time to request messages from. </param>
		/// <param name="toTime"> Time to request messages to. </param>
		/// <param name="limitCount"> Count limit. </param>
		/// <param name="timeout"> Request timeout. </param>
		/// <returns> <see cref="ClanMessageFeedResponse"/> result request. </returns>
		public Promise<ClanMessageFeedResponse> RequestMessages( DateTime? fromTime , DateTime? toTime , int? limitCount , TimeSpan timeout = default( TimeSpan ) )
		{
			// Either bound may be left open. Only when both are given must fromTime not be later
			// than toTime, and equal bounds are accepted.
			if (fromTime != null && toTime != null && fromTime > toTime)
			{
				throw new ArgumentOutOfRangeException( "fromTime" );
			}
			// Null means no limit, and a given limit must be at least 1.
			if (limitCount != null && limitCount <= 0)
			{
				throw new ArgumentOutOfRangeException( "limitCount" );
			}

			var clanMessageFeedRequest = new ClanMessageFeedRequest( fromTime: fromTime, toTime: toTime, limitCount: limitCount );

			return this.SendRequestAsync<ClanMessageFeedResponse>( clanMessageFeedRequest, timeout );
		}

		/// <summary>
		///   Posts message to clan channel.
		/// </summary>
		/// <param name="content"> Content to post. </param>
		/// <param name="messageOfTheDayExpiration"> Timeout for the new message of the day. Can be null. </param>
		/// <param name="timeout"> Request timeout. </param>
		/// <returns> Operation result. </returns>
		public Promise<ClanPostMessageResponse> PostMessage( string content, TimeSpan? messageOfTheDayExpiration = null, TimeSpan timeout = default( TimeSpan ) )
		{
			if (string.IsNullOrEmpty( content ))
			{
				throw new ArgumentNullException( "content" );
			}

			// A given expiration both marks the post as message of the day and sets its maximum
			// age. Null sends an ordinary message with a zero maximum age.
			var clanPostMessageRequest = new ClanPostMessageRequest(
				content: content,
				isMessageOfTheDay: messageOfTheDayExpiration.HasValue,
				maxAge: messageOfTheDayExpiration ?? default( TimeSpan ) );

			return this.SendRequestAsync<ClanPostMessageResponse>( clanPostMessageRequest, timeout );
		}

		/// <summary>
		///   Requests receiving of messages. Both historical and real-time messages will be received.
		/// </summary>
		/// <param name="silent"> Silent mode for join operation. </param>
		/// <param name="timeout"> Request timeout. </param>
		/// <returns> Operation result. </returns>
		public Promise<SuccessResponse> JoinChat( bool silent, TimeSpan timeout = default( TimeSpan ) )
		{
			var clanJoinChatRequest = new ClanJoinChatRequest( silent );

			return this.SendRequestAsync<SuccessResponse>( clanJoinChatRequest, timeout );
		}

		/// <summary>
		///   Invites player to clan.
		/// </summary>
		/// <param name="profileIdToInvite"> Profile Id of player to invite. </param>
		/// <param name="timeout"> Request timeout. </param>
		/// <returns> Operation result. </returns>
		public Promise<ClanInviteResponse> InviteToClan( string profileIdToInvite, TimeSpan timeout = default( TimeSpan ) )
		{
			if (string.IsNullOrEmpty( profileIdToInvite ))
			{
				throw new ArgumentException( "Argument couldn't be null or empty string.", "profileIdToInvite" );
			}

			var clanInviteRequest = new ClanInviteRequest( profileIdToInvite );

			return this.SendRequestAsync<ClanInviteResponse>( clanInviteRequest, timeout );
		}

		/// <summary>
		///   Accepts candidate to clan.
		/// </summary>
		/// <param name="candidateProfileIdToAccept"> Profile Id of player to accept. </param>
		/// <param name="timeout"> Request timeout. </param>
		/// <returns> Operation result. </returns>
		public Promise<ClanInviteResponse> AcceptClanJoinRequest( string candidateProfileIdToAccept, TimeSpan timeout = default( TimeSpan ) )
		{
			// Accepting a candidate is sent as an invite of that profile, so it shares
			// InviteToClan's argument check and response type.
			return this.InviteToClan( candidateProfileIdToAccept, timeout );
		}

		/// <summary>
		///   Rejects candidate to clan.
		/// </summary>
		/// <param name="candidateProfileIdToReject"> Profile Id of player to reject. </param>
		/// <param name="timeout"> Request timeout. </param>
		/// <returns> Operation result. </returns>
		public Promise<SuccessResponse> RejectClanJoinRequest( string candidateProfileIdToReject, TimeSpan timeout = default( TimeSpan ) )
		{
 			if (string.IsNullOrEmpty( candidateProfileIdToReject ))
			{
				throw new ArgumentException( "Argument couldn't be null or empty string.", "candidateProfileIdToReject" );
			}

			var clanRejectCandidateRequest = new ClanRejectCandidateRequest( candidateProfileIdToReject );

			return this.SendRequestAsync<SuccessResponse>( clanRejectCandidateRequest, timeout );
		}

		/// <summary>
		///   Kicks clan member.
		/// </summary>
		/// <param name="memberIdToKick"> Player Id of member to kick. </param>
		/// <param name="timeout"> Request timeout. </param>
		/// <returns> Operation result. </returns>
		public Promise<SuccessResponse> KickClanMember( string memberIdToKick, TimeSpan timeout = default( TimeSpan ) )
		{
			if (string.IsNullOrEmpty( memberIdToKick ))
			{
				throw new ArgumentException( "Argument couldn't be null or empty string.", "memberIdToKick" );
			}

			var clanKickRequest = new ClanKickRequest( memberIdToKick );

			return this.SendRequestAsync<SuccessResponse>( clanKickRequest, timeout );
		}

		/// <summary>
		///   Promotes clan member.
		/// </summary>
		/// <param name="memberIdToPromote"> Profile Id of member to promote. </param>
		/// <param name="fromRank"> From rank. </param>
		/// <param name="timeout"> Request timeout. </param>
		/// <returns> Operation result. </returns>
		public Promise<ClanPromoteResponse> PromoteClanMember( string memberIdToPromote, int fromRank, TimeSpan timeout = default( TimeSpan ) )
		{
			if (string.IsNullOrEmpty( memberIdToPromote ))
			{
				throw new ArgumentException( "Argument couldn't be null or empty string.", "memberIdToPromote" );
			}

			// fromRank is sent with the request as given and is not checked here.
			var clanPromoteRequest = new ClanPromoteRequest( memberIdToPromote, fromRank );

			return this.SendRequestAsync<ClanPromoteResponse>( clanPromoteRequest, timeout );
		}

		/// <summary>
		///   Demotes clan member.
		/// </summary>
		/// <param name="memberIdToDemote"> Profile Id of member to demote. </param>
		/// <param name="fromRank"> From rank. </param>
		/// <param name="timeout"> Request timeout. </param>
		/// <returns> Operation result. </returns>
		public Promise<ClanPromoteResponse> DemoteClanMember( string memberIdToDemote, int fromRank, TimeSpan timeout = default( TimeSpan ) )
		{
			if (string.IsNullOrEmpty( memberIdToDemote ))
			{
				throw new ArgumentException( "Argument couldn't be null or empty string.", "memberIdToDemote" );
			}

			var clanDemoteRequest = new ClanDemoteRequest( memberIdToDemote, fromRank );

			// Demotion is answered with the same response type as promotion.
			return this.SendRequestAsync<ClanPromoteResponse>( clanDemoteRequest, timeout );
		}

		/// <summary>
		///   Dismisses clan.
		/// </summary>
		/// <param name="leaveMessage"> Message to leave. </param>
		/// <param name="timeout"> Request timeout. </param>
		/// <returns> Operation result. </returns>
		public Promise<SuccessResponse> DismissClan( string leaveMessage = null, TimeSpan timeout = default( TimeSpan ) )
		{
			// leaveMessage may be null and is passed on without any check.
			var clanDismissRequest = new ClanDismissRequest( leaveMessage );

			return this.SendRequestAsync<SuccessResponse>( clanDismissRequest, timeout );
		}

		/// <summary>
		///   Leaves clan.
		/// </summary>
		/// <param name="leaveMessage"> Message to leave. </param>
		/// <param name="timeout"> Request timeout. </param>
		/// <returns> Operation result. </returns>
		public Promise<SuccessResponse> LeaveClan( string leaveMessage = null, TimeSpan timeout = default( TimeSpan ) )
		{
			var clanLeaveRequest = new ClanLeaveRequest( leaveMessage );

			return this.SendRequestAsync<SuccessResponse>( clanLeaveRequest, timeout );
		}

		/// <summary>
		///   Updates clan's settings.
		/// </summary>
		/// <param name="newName">New name. Null or empty string means no change.</param>
		/// <param name="newPicture">New picture. Null or empty string means no change.</param>
		/// <param name="newDescription">New description. Null means no change.</param>
		/// <param name="newMembershipConditions">Membership conditions. Null means no change.</param>
		/// <param name="newMembershipScoreRequirement">Membership score requirement. Null means no change.</param>
		/// <param name="newLocation">New location part. Null or empty string means no change.</param>
		/// <param name="timeout">Request timeout.</param>
		/// <returns>The operation result.</returns>
		public Promise<ClanUpdateResponse> UpdateClan(
			string newName,
			string newPicture,
			string newDescription,
			ClanMembershipConditions? newMembershipConditions,
			int? newMembershipScoreRequirement,
			string newLocation,
			TimeSpan timeout = default( TimeSpan ) )
		{
			// All arguments are passed through unchecked. Which null or empty values mean no
			// change is described in the parameter notes above.
			var clanUpdateRequest = new ClanUpdateRequest(
				newName, newPicture, newDescription, newMembershipConditions, newMembershipScoreRequirement, newLocation );

			return this.SendRequestAsync<ClanUpdateResponse>( clanUpdateRequest, timeout );
		}

		/// <summary>
		/// Requests the needed number of playcards from my clan.
		/// </summary>
		/// <param name="playcardTemplateId">Requested playcard template id.</param>
		/// <param name="quantity">Requested playcard quantiry.</param>
		/// <param name="timeout">Request timeout.</param>
		/// <returns>The async operation result promise.</returns>
		public Promise<SuccessResponse> AskPlaycards(string playcardTemplateId, int quantity, TimeSpan timeout = default( TimeSpan ))
		{
			if (string.IsNullOrEmpty( playcardTemplateId ))
			{
				throw new ArgumentException("Argument couldn't be null or empty string.", "playcardTemplateId");
			}

			// A quantity of zero is accepted, and only negative quantities are rejected.
			if (quantity < 0)
			{
				throw new ArgumentOutOfRangeException( "quantity" );
			}

			var clanAskPlaycardsRequest = new ClanAskPlaycardsRequest(playcardTemplateId, quantity);

			return this.SendRequestAsync<SuccessResponse>(clanAskPlaycardsRequest, timeout);
		}

		/// <summary>
		/// Donates the needed number of playcards to my clan.
		/// </summary>
		/// <param name="askingMemberId">Member identifier to cover with the playcards.</param>
		/// <param name="playcardTemplateId">Requested playcard template id.</param>
		/// <param name="quantity">Requested playcard quantiry.</param>
		/// <param name="timeout">Request timeout.</param>
		/// <returns>The async operation result promise.</returns>
		public Promise<ClanDonationResponse> DonatePlaycards(string askingMemberId, string playcardTemplateId, int quantity, TimeSpan timeout = default( TimeSpan ))
		{
			if (string.IsNullOrEmpty(askingMemberId))
			{
				throw new ArgumentException("Argument couldn't be null or empty string.", "askingMemberId");
			}

			if (string.IsNullOrEmpty(playcardTemplateId))
			{
				throw new ArgumentException("Argument couldn't be null or empty string.", "playcardTemplateId");
			}

			if (quantity < 0)
			{
				throw new ArgumentOutOfRangeException("quantity");
			}

			var clanDonatePlaycardsRequest = new ClanDonatePlaycardsRequest(askingMemberId, playcardTemplateId, quantity);

			return this.SendRequestAsync<ClanDonationResponse>(clanDonatePlaycardsRequest, timeout);
		}

		/// <summary>
		///   Retrieves information about clan.
		/// </summary>
		/// <param name="forceRefresh"> Indicates refresh argument. </param>
		/// <param name="timeout"> Request timeout. </param>
		/// <returns> <see cref="PrivateClanInfo"/> result request. </returns>
		public Promise<PrivateClanInfo> GetInfo( bool forceRefresh = false, TimeSpan timeout = default( TimeSpan ) )
		{
			// A cached promise is returned even while it is still pending, so repeated calls share
			// one request instead of sending several.
			if (this.lastClanInfo != null && !forceRefresh)
			{
				return this.lastClanInfo;
			}

			// The server identifies the clan by the room id without its "Clan_" prefix, so
			// "Clan_42" is sent as "42". A room id shorter than the prefix makes Substring throw.
			var getPrivateClanInfoRequest = new GetPrivateClanInfoRequest( RoomId.Substring( "Clan_".Length ) );
			// The cache holds the pending promise before any reply arrives, so a following call
			// without forceRefresh waits on this same request.
			this.lastClanInfo = this.SendRequestAsync<PrivateClanResponse>( getPrivateClanInfoRequest, timeout ).ContinueWith( OnClanInfoReceived );

			return this.lastClanInfo;
		}

		/// <summary>
		/// Handles the received message with clan info.
		/// </summary>
		/// <param name="promise">The request promise with result.</param>
		/// <returns>The private clan info.</returns>
		private PrivateClanInfo OnClanInfoReceived( Promise<PrivateClanResponse> promise )
		{
			// This runs after the request completes. The received info is also queued as an update
			// event, so listeners see it the same way as a server push.
			var privateClanResponse = promise.GetResult();

			this.EventQueue.Enqueue( new PrivateClanInfoUpdatedEvent( privateClanResponse.Clan ) );

			return privateClanResponse.Clan;
		}

		/// <summary>
		///   Emits event to queue and to subscribers.
		/// </summary>
		/// <param name="eventToEmit"> Event to emit. </param>
		protected override void EmitEvent( IEvent eventToEmit )
		{
			// Events emitted by the base class go only into the queue, and subscribers are reached
			// through the queue.
			this.EventQueue.Enqueue( eventToEmit );
		}

		/// <summary>
		///   Releases all resource used by the <see cref="ClanRoomClient" /> object.
		/// </summary>
		/// <param name="isDisposed">
		///   If set to <c>true</c> it is a direct call and all managed and un-managed resources needed to be dispose. If set
		///   to <c>false</c> it is a inner call from finalizer and only un-managed resources needed to be dispose.
		/// </param>
		protected override void Dispose( bool isDisposed )
		{
			// Base resources are released first. Then Update delivers any events still queued, and
			// only after that are all subscribers removed, so queued events reach their listeners
			// before the unsubscribe.
			base.Dispose( isDisposed );

			if (this.EventQueue != null)
			{
				this.EventQueue.Update();
				this.EventQueue.UnsubscribeAll();
			}
		}
	}
}
