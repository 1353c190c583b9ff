using System;
using Evrino.MadDogs.Game.Events;

namespace Assets.Scripts.Game.Events
{
    /// <summary>
    /// Marks the start of game initialization. Like the other loading events in this file, it is
    /// identified only by its timestamp.
    /// </summary>
    public sealed class UIGameInitializingEvent : IEvent, IEquatable<UIGameInitializingEvent>
    {
        public UIGameInitializingEvent()
        {
        }

        /// <summary>
        /// The time is stored as given. DateTime equality compares ticks only and ignores Kind, so
        /// a UTC value and a local value with the same ticks count as equal.
        /// </summary>
        public UIGameInitializingEvent(DateTime time)
        {
            Time = time;
        }

        /// <summary>
        /// Gets the time.
        /// </summary>
        public DateTime Time { get; set; }

        /// <summary>Returns a hash code for this instance.</summary>
        public override int GetHashCode()
        {
            // default(DateTime) already hashes to 0, so the guard changes nothing for it. It only
            // keeps the pattern the same as the reference-type fields.
            return (Time != default(DateTime) ? Time.GetHashCode() : 0);
        }

        /// <summary>Determines whether the specified <see cref="System.Object" />, is equal to this instance.</summary>
        public override bool Equals(object value)
        {
            return Equals(value as UIGameInitializingEvent);
        }
        /// <summary>Determines whether the specified <see cref="UIGameInitializingEvent"/>, is equal to this instance.</summary>
        public bool Equals(UIGameInitializingEvent other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Two events created at different ticks are never equal, even when everything else
            // about them matches.
            return Object.Equals(Time, other.Time);
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // The time is formatted with the current culture's default DateTime pattern, so the
            // logged text differs between locales.
            return ("UIGameInitializingEvent, Time: " + Time);
        }
    }

    /// <summary>
    /// Marks the start of game data loading. It compares by time exactly like
    /// UIGameInitializingEvent, but an instance of one never equals an instance of the other.
    /// </summary>
    public sealed class UIGameDataLoadingEvent : IEvent, IEquatable<UIGameDataLoadingEvent>
    {
        public UIGameDataLoadingEvent()
        {
        }

        public UIGameDataLoadingEvent(DateTime time)
        {
            Time = time;
        }

        /// <summary>
        /// Gets the time.
        /// </summary>
        public DateTime Time { get; set; }

        /// <summary>Returns a hash code for this instance.</summary>
        public override int GetHashCode()
        {
            return (Time != default(DateTime) ? Time.GetHashCode() : 0);
        }

        /// <summary>Determines whether the specified <see cref="System.Object" />, is equal to this instance.</summary>
        public override bool Equals(object value)
        {
            return Equals(value as UIGameDataLoadingEvent);
        }
        /// <summary>Determines whether the specified <see cref="UIGameDataLoadingEvent"/>, is equal to this instance.</summary>
        public bool Equals(UIGameDataLoadingEvent other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return Object.Equals(Time, other.Time);
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return ("UIGameDataLoadingEvent, Time: " + Time);
        }
    }

    /// <summary>
    /// Reports finished game data loading together with the data version that was loaded.
    /// </summary>
    public sealed class UIGameDataLoadedEvent : IEvent, IEquatable<UIGameDataLoadedEvent>
    {
        public UIGameDataLoadedEvent()
        {
        }

        /// <summary>
        /// A null version is allowed. It hashes to 0 and equals only another null version.
        /// </summary>
        public UIGameDataLoadedEvent(DateTime time, Version gamedataversion)
        {
            Time = time;
            GameDataVersion = gamedataversion;
        }

        /// <summary>
        /// Gets the time.
        /// </summary>
        public DateTime Time { get; set; }

        /// <summary>
        /// Gets the gameDataVersion.
        /// </summary>
        public Version GameDataVersion { get; set; }

        /// <summary>Returns a hash code for this instance.</summary>
        public override int GetHashCode()
        {
            // The time and version hashes are added in unchecked integer arithmetic, so a large
            // sum wraps around instead of throwing.
            return (Time != default(DateTime) ? Time.GetHashCode() : 0) + (GameDataVersion != null ? GameDataVersion.GetHashCode() : 0);
        }

        /// <summary>Determines whether the specified <see cref="System.Object" />, is equal to this instance.</summary>
        public override bool Equals(object value)
        {
            return Equals(value as UIGameDataLoadedEvent);
        }
        /// <summary>Determines whether the specified <see cref="UIGameDataLoadedEvent"/>, is equal to this instance.</summary>
        public bool Equals(UIGameDataLoadedEvent other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Version equality compares each component, so 1.2 and 1.2.0 are not equal, because
            // the missing build component is -1.
            return Object.Equals(Time, other.Time) && Object.Equals(GameDataVersion, other.GameDataVersion);
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // A null version prints as empty text after "GameDataVersion: ".
            return ("UIGameDataLoadedEvent, Time: " + Time + ", GameDataVersion: " + GameDataVersion);
        }
    }

    /// <summary>
    /// Marks the start of login. It is identified only by its timestamp.
    /// </summary>
    public sealed class UILoginStartedEvent : IEvent, IEquatable<UILoginStartedEvent>
    {
        public UILoginStartedEvent()
        {
        }

        public UILoginStartedEvent(DateTime time)
        {
            Time = time;
        }

        /// <summary>
        /// Gets the time.
        /// </summary>
        public DateTime Time { get; set; }

        /// <summary>Returns a hash code for this instance.</summary>
        public override int GetHashCode()
        {
            return (Time != default(DateTime) ? Time.GetHashCode() : 0);
        }

        /// <summary>Determines whether the specified <see cref="System.Object" />, is equal to this instance.</summary>
        public override bool Equals(object value)
        {
            return Equals(value as UILoginStartedEvent);
        }
        /// <summary>Determines whether the specified <see cref="UILoginStartedEvent"/>, is equal to this instance.</summary>
        public bool Equals(UILoginStartedEvent other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return Object.Equals(Time, other.Time);
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return ("UILoginStartedEvent, Time: " + Time);
        }
    }

    /// <summary>
    /// Reports a completed login with the account id and auth token it produced. All three values
    /// must match for two events to be equal.
    /// </summary>
    public sealed class UILoginFinishedEvent : IEvent, IEquatable<UILoginFinishedEvent>
    {
        public UILoginFinishedEvent()
        {
        }

        /// <summary>
        /// Either string may be null. Hashing, equality and ToString all accept null for both.
        /// </summary>
        public UILoginFinishedEvent(DateTime time, string accountid, string authtoken)
        {
            Time = time;
            AccountId = accountid;
            AuthToken = authtoken;
        }

        /// <summary>
        /// Gets the time.
        /// </summary>
        public DateTime Time { get; set; }

        /// <summary>
        /// Gets the accountId.
        /// </summary>
        public string AccountId { get; set; }

        /// <summary>
        /// Gets the authToken.
        /// </summary>
        public string AuthToken { get; set; }

        /// <summary>Returns a hash code for this instance.</summary>
        public override int GetHashCode()
        {
            // Because the two string hashes are simply added, swapping the account id and the
            // token gives the same hash code. Equality still keeps the two apart.
            return (Time != default(DateTime) ? Time.GetHashCode() : 0) + (AccountId != null ? AccountId.GetHashCode() : 0) + (AuthToken != null ? AuthToken.GetHashCode() : 0);
        }

        /// <summary>Determines whether the specified <see cref="System.Object" />, is equal to this instance.</summary>
        public override bool Equals(object value)
        {
            return Equals(value as UILoginFinishedEvent);
        }
        /// <summary>Determines whether the specified <see cref="UILoginFinishedEvent"/>, is equal to this instance.</summary>
        public bool Equals(UILoginFinishedEvent other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Strings compare by ordinal value through string.Equals, so ids that differ only in
            // letter case are different.
            return Object.Equals(Time, other.Time) && Object.Equals(AccountId, other.AccountId) && Object.Equals(AuthToken, other.AuthToken);
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // The auth token is written out in full, so anything that logs this event through
            // ToString records the token as well.
            return ("UILoginFinishedEvent, Time: " + Time + ", AccountId: " + AccountId + ", AuthToken: " + AuthToken);
        }
    }

    /// <summary>
    /// Marks the start of account loading. It is identified only by its timestamp.
    /// </summary>
    public sealed class UIAccountLoadingEvent : IEvent, IEquatable<UIAccountLoadingEvent>
    {
        public UIAccountLoadingEvent()
        {
        }

        public UIAccountLoadingEvent(DateTime time)
        {
            Time = time;
        }

        /// <summary>
        /// Gets the time.
        /// </summary>
        public DateTime Time { get; set; }

        /// <summary>Returns a hash code for this instance.</summary>
        public override int GetHashCode()
        {
            return (Time != default(DateTime) ? Time.GetHashCode() : 0);
        }

        /// <summary>Determines whether the specified <see cref="System.Object" />, is equal to this instance.</summary>
        public override bool Equals(object value)
        {
            return Equals(value as UIAccountLoadingEvent);
        }
        /// <summary>Determines whether the specified <see cref="UIAccountLoadingEvent"/>, is equal to this instance.</summary>
        public bool Equals(UIAccountLoadingEvent other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return Object.Equals(Time, other.Time);
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return ("UIAccountLoadingEvent, Time: " + Time);
        }
    }

    /// <summary>
    /// Marks the end of account loading. It is identified only by its timestamp.
    /// </summary>
    public sealed class UIAccountLoadedEvent : IEvent, IEquatable<UIAccountLoadedEvent>
    {
        public UIAccountLoadedEvent()
        {
        }

        public UIAccountLoadedEvent(DateTime time)
        {
            Time = time;
        }

        /// <summary>
        /// Gets the time.
        /// </summary>
        public DateTime Time { get; set; }

        /// <summary>Returns a hash code for this instance.</summary>
        public override int GetHashCode()
        {
            return (Time != default(DateTime) ? Time.GetHashCode() : 0);
        }

        /// <summary>Determines whether the specified <see cref="System.Object" />, is equal to this instance.</summary>
        public override bool Equals(object value)
        {
            return Equals(value as UIAccountLoadedEvent);
        }
        /// <summary>Determines whether the specified <see cref="UIAccountLoadedEvent"/>, is equal to this instance.</summary>
        public bool Equals(UIAccountLoadedEvent other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return Object.Equals(Time, other.Time);
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return ("UIAccountLoadedEvent, Time: " + Time);
        }
    }

    /// <summary>
    /// Marks the start of game world loading. It is identified only by its timestamp.
    /// </summary>
    public sealed class UIGameworldLoadingEvent : IEvent, IEquatable<UIGameworldLoadingEvent>
    {
        public UIGameworldLoadingEvent()
        {
        }

        public UIGameworldLoadingEvent(DateTime time)
        {
            Time = time;
        }

        /// <summary>
        /// Gets the time.
        /// </summary>
        public DateTime Time { get; set; }

        /// <summary>Returns a hash code for this instance.</summary>
        public override int GetHashCode()
        {
            return (Time != default(DateTime) ? Time.GetHashCode() : 0);
        }

        /// <summary>Determines whether the specified <see cref="System.Object" />, is equal to this instance.</summary>
        public override bool Equals(object value)
        {
            return Equals(value as UIGameworldLoadingEvent);
        }
        /// <summary>Determines whether the specified <see cref="UIGameworldLoadingEvent"/>, is equal to this instance.</summary>
        public bool Equals(UIGameworldLoadingEvent other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return Object.Equals(Time, other.Time);
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return ("UIGameworldLoadingEvent, Time: " + Time);
        }
    }

    /// <summary>
    /// Reports a loaded game world together with its revision string.
    /// </summary>
    public sealed class UIGameworldLoadedEvent : IEvent, IEquatable<UIGameworldLoadedEvent>
    {
        public UIGameworldLoadedEvent()
        {
        }

        public UIGameworldLoadedEvent(DateTime time, string revision)
        {
            Time = time;
            Revision = revision;
        }

        /// <summary>
        /// Gets the time.
        /// </summary>
        public DateTime Time { get; set; }

        /// <summary>
        /// Gets the revision.
        /// </summary>
        public string Revision { get; set; }

        /// <summary>Returns a hash code for this instance.</summary>
        public override int GetHashCode()
        {
            // A null revision adds 0, so an event with only a time hashes exactly like that time
            // alone.
            return (Time != default(DateTime) ? Time.GetHashCode() : 0) + (Revision != null ? Revision.GetHashCode() : 0);
        }

        /// <summary>Determines whether the specified <see cref="System.Object" />, is equal to this instance.</summary>
        public override bool Equals(object value)
        {
            return Equals(value as UIGameworldLoadedEvent);
        }
        /// <summary>Determines whether the specified <see cref="UIGameworldLoadedEvent"/>, is equal to this instance.</summary>
        public bool Equals(UIGameworldLoadedEvent other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // A null revision equals only another null revision. An empty string is not the same
            // as null.
            return Object.Equals(Time, other.Time) && Object.Equals(Revision, other.Revision);
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return ("UIGameworldLoadedEvent, Time: " + Time + ", Revision: " + Revision);
        }
    }

    /// <summary>
    /// Marks the end of game initialization. It is identified only by its timestamp.
    /// </summary>
    public sealed class UIGameInitializedEvent : IEvent, IEquatable<UIGameInitializedEvent>
    {
        public UIGameInitializedEvent()
        {
        }

        public UIGameInitializedEvent(DateTime time)
        {
            Time = time;
        }

        /// <summary>
        /// Gets the time.
        /// </summary>
        public DateTime Time { get; set; }

        /// <summary>Returns a hash code for this instance.</summary>
        public override int GetHashCode()
        {
            return (Time != default(DateTime) ? Time.GetHashCode() : 0);
        }

        /// <summary>Determines whether the specified <see cref="System.Object" />, is equal to this instance.</summary>
        public override bool Equals(object value)
        {
            return Equals(value as UIGameInitializedEvent);
        }
        /// <summary>Determines whether the specified <see cref="UIGameInitializedEvent"/>, is equal to this instance.</summary>
        public bool Equals(UIGameInitializedEvent other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return Object.Equals(Time, other.Time);
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return ("UIGameInitializedEvent, Time: " + Time);
        }
    }

    /// <summary>
    /// Carries a single flag for the slow-connection state. Every event with the same flag value is
    /// equal, no matter when it was raised.
    /// </summary>
    public sealed class UISlowConnectionStatusEvent : IEvent, IEquatable<UISlowConnectionStatusEvent>
    {
        public UISlowConnectionStatusEvent()
        {
        }

        public UISlowConnectionStatusEvent(bool status)
        {
            this.status = status;
        }

        /// <summary>
        /// Gets the status.
        /// </summary>
        public bool status { get; set; }

        /// <summary>Returns a hash code for this instance.</summary>
        public override int GetHashCode()
        {
            // bool hashes to 1 for true and 0 for false, so only two hash values exist for this
            // type.
            return this.status.GetHashCode();
        }

        /// <summary>Determines whether the specified <see cref="System.Object" />, is equal to this instance.</summary>
        public override bool Equals(object value)
        {
            return Equals(value as UISlowConnectionStatusEvent);
        }
        /// <summary>Determines whether the specified <see cref="UISlowConnectionStatusEvent"/>, is equal to this instance.</summary>
        public bool Equals(UISlowConnectionStatusEvent other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return Object.Equals(this.status, other.status);
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return ("UISlowConnectionStatusEvent, status: " + this.status);
        }
    }

    /// <summary>
    /// Reports that a room connection was established, with the room id and transport name as
    /// given.
    /// </summary>
    public sealed class UIConnectionToRoomEstablishedEvent : IEvent, IEquatable<UIConnectionToRoomEstablishedEvent>
    {
        public UIConnectionToRoomEstablishedEvent()
        {
        }

        public UIConnectionToRoomEstablishedEvent(string roomid, string transport)
        {
            RoomId = roomid;
            Transport = transport;
        }

        /// <summary>
        /// Gets the roomId.
        /// </summary>
        public string RoomId { get; set; }

        /// <summary>
        /// Gets the transport.
        /// </summary>
        public string Transport { get; set; }

        /// <summary>Returns a hash code for this instance.</summary>
        public override int GetHashCode()
        {
            // Added string hashes mean that an event whose room id and transport are swapped
            // hashes the same as the original. Equality below still distinguishes them.
            return (RoomId != null ? RoomId.GetHashCode() : 0) + (Transport != null ? Transport.GetHashCode() : 0);
        }

        /// <summary>Determines whether the specified <see cref="System.Object" />, is equal to this instance.</summary>
        public override bool Equals(object value)
        {
            return Equals(value as UIConnectionToRoomEstablishedEvent);
        }
        /// <summary>Determines whether the specified <see cref="UIConnectionToRoomEstablishedEvent"/>, is equal to this instance.</summary>
        public bool Equals(UIConnectionToRoomEstablishedEvent other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return Object.Equals(RoomId, other.RoomId) && Object.Equals(Transport, other.Transport);
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return ("UIConnectionToRoomEstablishedEvent, RoomId: " + RoomId + ", Transport: " + Transport);
        }
    }

    /// <summary>
    /// Reports a lost room connection. The extra flag is part of equality, so a closed loss and an
    /// open loss for the same room are different events.
    /// </summary>
    public sealed class UIConnectionToRoomLostEvent : IEvent, IEquatable<UIConnectionToRoomLostEvent>
    {
        public UIConnectionToRoomLostEvent()
        {
        }

        public UIConnectionToRoomLostEvent(string roomid, string transport, bool isclosed)
        {
            RoomId = roomid;
            Transport = transport;
            IsClosed = isclosed;
        }

        /// <summary>
        /// Gets the roomId.
        /// </summary>
        public string RoomId { get; set; }

        /// <summary>
        /// Gets the transport.
        /// </summary>
        public string Transport { get; set; }

        /// <summary>
        /// Gets the isClosed.
        /// </summary>
        public bool IsClosed { get; set; }

        /// <summary>Returns a hash code for this instance.</summary>
        public override int GetHashCode()
        {
            // IsClosed adds 1 when true, which shifts the hash away from an otherwise identical
            // event whose flag is false.
            return (RoomId != null ? RoomId.GetHashCode() : 0) + (Transport != null ? Transport.GetHashCode() : 0) + IsClosed.GetHashCode();
        }

        /// <summary>Determines whether the specified <see cref="System.Object" />, is equal to this instance.</summary>
        public override bool Equals(object value)
        {
            return Equals(value as UIConnectionToRoomLostEvent);
        }
        /// <summary>Determines whether the specified <see cref="UIConnectionToRoomLostEvent"/>, is equal to this instance.</summary>
        public bool Equals(UIConnectionToRoomLostEvent other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return Object.Equals(RoomId, other.RoomId) && Object.Equals(Transport, other.Transport) && Object.Equals(IsClosed, other.IsClosed);
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return ("UIConnectionToRoomLostEvent, RoomId: " + RoomId + ", Transport: " + Transport + ", IsClosed: " + IsClosed);
        }
    }

	/// <summary>
	/// Carries only a free-form string, which still decides equality and hashing.
	/// </summary>
	public sealed class UiGameIsDestroyedEvent : IEvent, IEquatable<UiGameIsDestroyedEvent>
	{
		public UiGameIsDestroyedEvent()
		{
		}
		
		public UiGameIsDestroyedEvent(string noimportantstring)
		{
			this.noImportantString = noimportantstring;
		}
		
		/// <summary>
		/// Gets the noImportantString.
		/// </summary>
		public string noImportantString { get; set; }

		/// <summary>Returns a hash code for this instance.</summary>
		public override int GetHashCode()
		{
			return (this.noImportantString != null ? this.noImportantString.GetHashCode() : 0);
		}

		/// <summary>Determines whether the specified <see cref="System.Object" />, is equal to this instance.</summary>
		public override bool Equals(object value)
		{
			return this.Equals(value as UiGameIsDestroyedEvent);
		}
		/// <summary>Determines whether the specified <see cref="UiGameIsDestroyedEvent"/>, is equal to this instance.</summary>
		public bool Equals(UiGameIsDestroyedEvent other)
		{
			if (other == null)
			{
				return false;
			}

			if (ReferenceEquals(this, other))
			{
				return true;
			}

			return Object.Equals(this.noImportantString, other.noImportantString);
		}

		/// <summary>
		/// Returns a <see cref="System.String" /> that represents this instance.
		/// </summary>
		/// <returns>
		/// A <see cref="System.String" /> that represents this instance.
		/// </returns>
		public override string ToString()
		{
			return ("UiGameIsDestroyedEvent, noImportantString: " + this.noImportantString);
		}
	}

    /// <summary>
    /// Carries the server mode as a raw int. The value is stored and compared without any range
    /// check.
    /// </summary>
    public sealed class UiServerOnMaintenanceEvent : IEvent, IEquatable<UiServerOnMaintenanceEvent>
    {
        public UiServerOnMaintenanceEvent()
        {
        }

        /// <summary>
        /// Any int is accepted, including 0 and negative values.
        /// </summary>
        public UiServerOnMaintenanceEvent(int servermode)
        {
            this.serverMode = servermode;
        }

        /// <summary>
        /// Gets the servermode.
        /// </summary>
        public int serverMode { get; set; }

        /// <summary>Returns a hash code for this instance.</summary>
        public override int GetHashCode()
        {
            // int.GetHashCode returns the value itself, so mode 3 hashes to 3.
            return this.serverMode.GetHashCode();
        }

        /// <summary>Determines whether the specified <see cref="System.Object" />, is equal to this instance.</summary>
        public override bool Equals(object value)
        {
            return Equals(value as UiServerOnMaintenanceEvent);
        }
        /// <summary>Determines whether the specified <see cref="UiServerOnMaintenanceEvent"/>, is equal to this instance.</summary>
        public bool Equals(UiServerOnMaintenanceEvent other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return Object.Equals(this.serverMode, other.serverMode);
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return ("UiServerOnMaintenanceEvent, serverMode: " + this.serverMode);
        }
    }

    /// <summary>
    /// Carries a server announcement with its countdown and the server time attached to the
    /// message. All three must match for equality.
    /// </summary>
    public sealed class UiServerMessageEvent : IEvent, IEquatable<UiServerMessageEvent>
    {
        public UiServerMessageEvent()
        {
        }

        /// <summary>
        /// The countdown may be zero or negative, and the message may be null. None of these values
        /// is validated.
        /// </summary>
        public UiServerMessageEvent(string message, TimeSpan countdown, DateTime messageservertime)
        {
            this.message = message;
            this.countDown = countdown;
            this.messageServerTime = messageservertime;
        }

        /// <summary>
        /// Gets the message.
        /// </summary>
        public string message { get; set; }

        /// <summary>
        /// Gets the countdown.
        /// </summary>
        public TimeSpan countDown { get; set; }

        /// <summary>
        /// Gets the messageservertime.
        /// </summary>
        public DateTime messageServerTime { get; set; }

        /// <summary>Returns a hash code for this instance.</summary>
        public override int GetHashCode()
        {
            // TimeSpan.Zero and default(DateTime) already hash to 0, so the guards only keep the
            // pattern uniform. The three parts are summed with wrap-around on overflow.
            return (this.message != null ? this.message.GetHashCode() : 0) + (this.countDown != default(TimeSpan) ? this.countDown.GetHashCode() : 0) + (this.messageServerTime != default(DateTime) ? this.messageServerTime.GetHashCode() : 0);
        }

        /// <summary>Determines whether the specified <see cref="System.Object" />, is equal to this instance.</summary>
        public override bool Equals(object value)
        {
            return Equals(value as UiServerMessageEvent);
        }
        /// <summary>Determines whether the specified <see cref="UiServerMessageEvent"/>, is equal to this instance.</summary>
        public bool Equals(UiServerMessageEvent other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // TimeSpan compares by ticks, so a countdown of 60 seconds equals one of 1 minute.
            return Object.Equals(this.message, other.message) && Object.Equals(this.countDown, other.countDown) && Object.Equals(this.messageServerTime, other.messageServerTime);
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // A null message prints as empty text. The countdown prints in the invariant
            // d.hh:mm:ss form, for example "00:01:30".
            return ("UiServerMessageEvent, message: " + this.message + ", countDown: " + this.countDown + ", messageServerTime: " + this.messageServerTime);
        }
    }

    /// <summary>
    /// Carries only a free-form string, which still decides equality and hashing.
    /// </summary>
    public sealed class UiTutorialBattleCommandExecutedEvent : IEvent, IEquatable<UiTutorialBattleCommandExecutedEvent>
    {
        public UiTutorialBattleCommandExecutedEvent()
        {
        }

        public UiTutorialBattleCommandExecutedEvent(string noimportantstring)
        {
            this.noImportantString = noimportantstring;
        }

        /// <summary>
        /// Gets the noImportantString.
        /// </summary>
        public string noImportantString { get; set; }

        /// <summary>Returns a hash code for this instance.</summary>
        public override int GetHashCode()
        {
            return (this.noImportantString != null ? this.noImportantString.GetHashCode() : 0);
        }

        /// <summary>Determines whether the specified <see cref="System.Object" />, is equal to this instance.</summary>
        public override bool Equals(object value)
        {
            return Equals(value as UiTutorialBattleCommandExecutedEvent);
        }
        /// <summary>Determines whether the specified <see cref="UiTutorialBattleCommandExecutedEvent"/>, is equal to this instance.</summary>
        public bool Equals(UiTutorialBattleCommandExecutedEvent other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return Object.Equals(this.noImportantString, other.noImportantString);
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return ("UiTutorialBattleCommandExecutedEvent, noImportantString: " + this.noImportantString);
        }
    }

    /// <summary>
    /// A tutorial hint that can point at a scene transform. It also implements IHintEvent together
    /// with the other hint events below.
    /// </summary>
    public sealed class UiTutorialBattleHintEvent : IEvent, IHintEvent, IEquatable<UiTutorialBattleHintEvent>
    {
        public UiTutorialBattleHintEvent()
        {
        }

        /// <summary>
        /// Use this constructor when the hint should point at a scene object. The transform
        /// reference is stored as given.
        /// </summary>
        public UiTutorialBattleHintEvent(UnityEngine.Transform targettransform, int hintindex)
        {
            this.targetTransform = targettransform;
            this.hintIndex = hintindex;
        }

        /// <summary>
        /// Leaves targetTransform null. Such an event equals another one only when that one also
        /// has no transform and the same index.
        /// </summary>
        public UiTutorialBattleHintEvent(int hintIndex)
        {
            this.hintIndex = hintIndex;
        }

        /// <summary>
        /// Gets the targetTransform.
        /// </summary>
        public UnityEngine.Transform targetTransform { get; set; }

        /// <summary>
        /// Gets the hintIndex.
        /// </summary>
        public int hintIndex { get; set; }

        /// <summary>Returns a hash code for this instance.</summary>
        public override int GetHashCode()
        {
            // The != here uses Unity's overloaded operator, so a destroyed transform counts as
            // null and hashes to 0. A zero index also adds 0, the same as its own hash.
            return (this.targetTransform != null ? this.targetTransform.GetHashCode() : 0) + (this.hintIndex != default(int) ? this.hintIndex.GetHashCode() : 0);
        }

        /// <summary>Determines whether the specified <see cref="System.Object" />, is equal to this instance.</summary>
        public override bool Equals(object value)
        {
            return Equals(value as UiTutorialBattleHintEvent);
        }
        /// <summary>Determines whether the specified <see cref="UiTutorialBattleHintEvent"/>, is equal to this instance.</summary>
        public bool Equals(UiTutorialBattleHintEvent other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Transforms compare through UnityEngine.Object's Equals, which matches the same
            // engine object. Indices compare by value.
            return Object.Equals(this.targetTransform, other.targetTransform) && Object.Equals(this.hintIndex, other.hintIndex);
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // A null transform prints as empty text, and a live one prints through Unity's
            // ToString for the object.
            return ("UiTutorialBattleHintEvent, targetTransform: " + this.targetTransform + ", hintIndex: " + this.hintIndex);
        }
    }

    /// <summary>
    /// A hint identified only by its index. Two instances with the same index are equal.
    /// </summary>
    public sealed class UiTutorialUseReloadEvent : IEvent, IHintEvent, IEquatable<UiTutorialUseReloadEvent> {
		public UiTutorialUseReloadEvent()
		{
		}

		public UiTutorialUseReloadEvent(int hintindex)
		{
			this.hintIndex = hintindex;
		}

		/// <summary>
		/// Gets the hintIndex.
		/// </summary>
		public int hintIndex { get; set; }

		/// <summary>Returns a hash code for this instance.</summary>
		public override int GetHashCode()
		{
			// The guard has no effect, because index 0 already hashes to 0. Index 5 hashes to 5.
			return (this.hintIndex != default(int) ? this.hintIndex.GetHashCode() : 0);
		}

		/// <summary>Determines whether the specified <see cref="System.Object" />, is equal to this instance.</summary>
		public override bool Equals(object value)
		{
			return Equals(value as UiTutorialUseReloadEvent);
		}
		/// <summary>Determines whether the specified <see cref="UiTutorialUseReloadEvent"/>, is equal to this instance.</summary>
		public bool Equals(UiTutorialUseReloadEvent other)
		{
			if (other == null)
			{
				return false;
			}

			if (ReferenceEquals(this, other))
			{
				return true;
			}

			return Object.Equals(this.hintIndex, other.hintIndex);
		}

		/// <summary>
		/// Returns a <see cref="System.String" /> that represents this instance.
		/// </summary>
		/// <returns>
		/// A <see cref="System.String" /> that represents this instance.
		/// </returns>
		public override string ToString()
		{
			return ("UiTutorialUseReloadEvent, hintIndex: " + this.hintIndex);
		}
	}

    /// <summary>
    /// A hint identified only by its index. It never equals a hint of another type with the same
    /// index, because the `as` cast fails.
    /// </summary>
    public sealed class UiTutorialUseUtilityItemEvent : IEvent, IHintEvent, IEquatable<UiTutorialUseUtilityItemEvent>
    {
        public UiTutorialUseUtilityItemEvent()
        {
        }

        public UiTutorialUseUtilityItemEvent(int hintindex)
        {
            this.hintIndex = hintindex;
        }

        /// <summary>
        /// Gets the hintIndex.
        /// </summary>
        public int hintIndex { get; set; }

        /// <summary>Returns a hash code for this instance.</summary>
        public override int GetHashCode()
        {
            return (this.hintIndex != default(int) ? this.hintIndex.GetHashCode() : 0);
        }

        /// <summary>Determines whether the specified <see cref="System.Object" />, is equal to this instance.</summary>
        public override bool Equals(object value)
        {
            return Equals(value as UiTutorialUseUtilityItemEvent);
        }
        /// <summary>Determines whether the specified <see cref="UiTutorialUseUtilityItemEvent"/>, is equal to this instance.</summary>
        public bool Equals(UiTutorialUseUtilityItemEvent other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return Object.Equals(this.hintIndex, other.hintIndex);
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return ("UiTutorialUseUtilityItemEvent, hintIndex: " + this.hintIndex);
        }
    }

    /// <summary>
    /// A hint identified only by its index. It compares exactly like the other index-only hint
    /// types.
    /// </summary>
    public sealed class UiTutorialUseAbilityEvent : IEvent, IHintEvent, IEquatable<UiTutorialUseAbilityEvent>
    {
        public UiTutorialUseAbilityEvent()
        {
        }

        public UiTutorialUseAbilityEvent(int hintindex)
        {
            this.hintIndex = hintindex;
        }

        /// <summary>
        /// Gets the hintIndex.
        /// </summary>
        public int hintIndex { get; set; }

        /// <summary>Returns a hash code for this instance.</summary>
        public override int GetHashCode()
        {
            return (this.hintIndex != default(int) ? this.hintIndex.GetHashCode() : 0);
        }

        /// <summary>Determines whether the specified <see cref="System.Object" />, is equal to this instance.</summary>
        public override bool Equals(object value)
        {
            return Equals(value as UiTutorialUseAbilityEvent);
        }
        /// <summary>Determines whether the specified <see cref="UiTutorialUseAbilityEvent"/>, is equal to this instance.</summary>
        public bool Equals(UiTutorialUseAbilityEvent other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return Object.Equals(this.hintIndex, other.hintIndex);
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return ("UiTutorialUseAbilityEvent, hintIndex: " + this.hintIndex);
        }
    }

    /// <summary>
    /// A hint identified only by its index. Hash, equality and text all come from that single int.
    /// </summary>
    public sealed class UiTutorialUnlockUiEvent : IEvent, IHintEvent, IEquatable<UiTutorialUnlockUiEvent>
    {
        public UiTutorialUnlockUiEvent()
        {
        }

        public UiTutorialUnlockUiEvent(int hintindex)
        {
            this.hintIndex = hintindex;
        }

        /// <summary>
        /// Gets the hintIndex.
        /// </summary>
        public int hintIndex { get; set; }

        /// <summary>Returns a hash code for this instance.</summary>
        public override int GetHashCode()
        {
            return (this.hintIndex != default(int) ? this.hintIndex.GetHashCode() : 0);
        }

        /// <summary>Determines whether the specified <see cref="System.Object" />, is equal to this instance.</summary>
        public override bool Equals(object value)
        {
            return Equals(value as UiTutorialUnlockUiEvent);
        }
        /// <summary>Determines whether the specified <see cref="UiTutorialUnlockUiEvent"/>, is equal to this instance.</summary>
        public bool Equals(UiTutorialUnlockUiEvent other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return Object.Equals(this.hintIndex, other.hintIndex);
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return ("UiTutorialUnlockUiEvent, hintIndex: " + this.hintIndex);
        }
    }

    /// <summary>
    /// A hint identified only by its index. Negative and zero indices are accepted as they are.
    /// </summary>
    public sealed class UiTutorialBattle1EndTurnHintEvent : IEvent, IHintEvent, IEquatable<UiTutorialBattle1EndTurnHintEvent>
    {
        public UiTutorialBattle1EndTurnHintEvent()
        {
        }

        public UiTutorialBattle1EndTurnHintEvent(int hintindex)
        {
            this.hintIndex = hintindex;
        }

        /// <summary>
        /// Gets the hintIndex.
        /// </summary>
        public int hintIndex { get; set; }

        /// <summary>Returns a hash code for this instance.</summary>
        public override int GetHashCode()
        {
            return (this.hintIndex != default(int) ? this.hintIndex.GetHashCode() : 0);
        }

        /// <summary>Determines whether the specified <see cref="System.Object" />, is equal to this instance.</summary>
        public override bool Equals(object value)
        {
            return Equals(value as UiTutorialBattle1EndTurnHintEvent);
        }
        /// <summary>Determines whether the specified <see cref="UiTutorialBattle1EndTurnHintEvent"/>, is equal to this instance.</summary>
        public bool Equals(UiTutorialBattle1EndTurnHintEvent other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return Object.Equals(this.hintIndex, other.hintIndex);
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return ("UiTutorialBattle1EndTurnHintEvent, hintIndex: " + this.hintIndex);
        }
    }

    /// <summary>
    /// A hint identified only by its index. It compares exactly like
    /// UiTutorialBattle1EndTurnHintEvent, but never equals one of those.
    /// </summary>
    public sealed class UiTutorialBattle3EndTurnHintEvent : IEvent, IHintEvent, IEquatable<UiTutorialBattle3EndTurnHintEvent>
    {
        public UiTutorialBattle3EndTurnHintEvent()
        {
        }

        public UiTutorialBattle3EndTurnHintEvent(int hintindex)
        {
            this.hintIndex = hintindex;
        }

        /// <summary>
        /// Gets the hintIndex.
        /// </summary>
        public int hintIndex { get; set; }

        /// <summary>Returns a hash code for this instance.</summary>
        public override int GetHashCode()
        {
            return (this.hintIndex != default(int) ? this.hintIndex.GetHashCode() : 0);
        }

        /// <summary>Determines whether the specified <see cref="System.Object" />, is equal to this instance.</summary>
        public override bool Equals(object value)
        {
            return Equals(value as UiTutorialBattle3EndTurnHintEvent);
        }
        /// <summary>Determines whether the specified <see cref="UiTutorialBattle3EndTurnHintEvent"/>, is equal to this instance.</summary>
        public bool Equals(UiTutorialBattle3EndTurnHintEvent other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return Object.Equals(this.hintIndex, other.hintIndex);
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return ("UiTutorialBattle3EndTurnHintEvent, hintIndex: " + this.hintIndex);
        }
    }

    /// <summary>
    /// A hint identified only by its index. The property is settable, so changing it while the
    /// event sits in a hash set or dictionary leaves it under its old hash.
    /// </summary>
    public sealed class UiTutorialPrepareToUseUtilityItemEvent : IEvent, IHintEvent, IEquatable<UiTutorialPrepareToUseUtilityItemEvent>
    {
        public UiTutorialPrepareToUseUtilityItemEvent()
        {
        }

        public UiTutorialPrepareToUseUtilityItemEvent(int hintindex)
        {
            this.hintIndex = hintindex;
        }

        /// <summary>
        /// Gets the hintIndex.
        /// </summary>
        public int hintIndex { get; set; }

        /// <summary>Returns a hash code for this instance.</summary>
        public override int GetHashCode()
        {
            return (this.hintIndex != default(int) ? this.hintIndex.GetHashCode() : 0);
        }

        /// <summary>Determines whether the specified <see cref="System.Object" />, is equal to this instance.</summary>
        public override bool Equals(object value)
        {
            return Equals(value as UiTutorialPrepareToUseUtilityItemEvent);
        }
        /// <summary>Determines whether the specified <see cref="UiTutorialPrepareToUseUtilityItemEvent"/>, is equal to this instance.</summary>
        public bool Equals(UiTutorialPrepareToUseUtilityItemEvent other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return Object.Equals(this.hintIndex, other.hintIndex);
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return ("UiTutorialPrepareToUseUtilityItemEvent, hintIndex: " + this.hintIndex);
        }
    }

}
