/*
 * Defines sealed event classes: three tutorial hint events that carry a hint index, and events for
 * a received notification, a failed version check, a banned user, joining a battle room and a
 * disposed battle room. Every class has public setters and value equality over its payload fields,
 * so two separately built instances with the same payload compare equal and hash alike. Equality
 * is type-exact, because Equals(Object) casts with 'as'. Instances of different event classes
 * therefore never match, even when their fields hold the same values. ToString gives the class
 * name plus the field values, for logging.
 */
using System;
using Assets.Scripts.Game.Events;
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.Server.Api.Rest;

namespace Assets.Scripts.Game.Events
{
    /// <summary>
    /// The parameterless constructor leaves hintIndex at 0, and the other constructor copies its
    /// argument into hintIndex.
    /// </summary>
    public sealed class UiTutorialUseOverwatchEvent : IEvent, IHintEvent, IEquatable<UiTutorialUseOverwatchEvent>
    {
        public UiTutorialUseOverwatchEvent()
        {
        }

        public UiTutorialUseOverwatchEvent(Int32 hintindex)
        {
            hintIndex = hintindex;
        }

        public Int32 hintIndex { get; set; }

        public override Int32 GetHashCode()
        {
            // For an Int32 the hash is the value itself, so both branches give the same result:
            // hintIndex 3 hashes to 3, and 0 hashes to 0. Because the setter changes the hash,
            // keep hintIndex fixed while an instance is a key in a hash-based collection.
            return hintIndex != 0 ? hintIndex.GetHashCode() : 0;
        }

        public override Boolean Equals(Object value)
        {
            // 'as' turns null or any other type into null, which the typed overload rejects, so a
            // UiTutorialBattle1EnemyTurnEvent with the same index is not equal to this one.
            return Equals(value as UiTutorialUseOverwatchEvent);
        }

        public Boolean Equals(UiTutorialUseOverwatchEvent other)
        {
            if (other == null)
                return false;

            // The reference check is only a shortcut; the field comparison below gives the same
            // answer for the same instance.
            if (ReferenceEquals(this, other))
                return true;

            // Object.Equals boxes both ints and compares their values, so indexes 2 and 2 are
            // equal.
            return Object.Equals(hintIndex, other.hintIndex);
        }

        public override String ToString()
        {
            return "UiTutorialUseOverwatchEvent, hintIndex: " + hintIndex;
        }
    }

    /// <summary>
    /// Has the same shape as UiTutorialUseOverwatchEvent: hintIndex alone decides equality and
    /// hash, and the default constructor leaves it at 0.
    /// </summary>
    public sealed class UiTutorialBattle1TurnPointsHintEvent : IEvent, IHintEvent,
        IEquatable<UiTutorialBattle1TurnPointsHintEvent>
    {
        public UiTutorialBattle1TurnPointsHintEvent()
        {
        }

        public UiTutorialBattle1TurnPointsHintEvent(Int32 hintindex)
        {
            hintIndex = hintindex;
        }

        public Int32 hintIndex { get; set; }

        public override Int32 GetHashCode()
        {
            return hintIndex != 0 ? hintIndex.GetHashCode() : 0;
        }

        public override Boolean Equals(Object value)
        {
            return Equals(value as UiTutorialBattle1TurnPointsHintEvent);
        }

        public Boolean Equals(UiTutorialBattle1TurnPointsHintEvent other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            return Object.Equals(hintIndex, other.hintIndex);
        }

        public override String ToString()
        {
            return "UiTutorialBattle1TurnPointsHintEvent, hintIndex: " + hintIndex;
        }
    }

    /// <summary>
    /// Follows the same rules as the other two hint events, and it never equals either of them
    /// because the typed cast fails across classes.
    /// </summary>
    public sealed class UiTutorialBattle1EnemyTurnEvent : IEvent, IHintEvent,
        IEquatable<UiTutorialBattle1EnemyTurnEvent>
    {
        public UiTutorialBattle1EnemyTurnEvent()
        {
        }

        public UiTutorialBattle1EnemyTurnEvent(Int32 hintindex)
        {
            hintIndex = hintindex;
        }

        public Int32 hintIndex { get; set; }

        public override Int32 GetHashCode()
        {
            return hintIndex != 0 ? hintIndex.GetHashCode() : 0;
        }

        public override Boolean Equals(Object value)
        {
            return Equals(value as UiTutorialBattle1EnemyTurnEvent);
        }

        public Boolean Equals(UiTutorialBattle1EnemyTurnEvent other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            return Object.Equals(hintIndex, other.hintIndex);
        }

        public override String ToString()
        {
            return "UiTutorialBattle1EnemyTurnEvent, hintIndex: " + hintIndex;
        }
    }

    /// <summary>
    /// Equality and hash are passed on to NotificationMessageInfo's own Equals and GetHashCode, so
    /// whether two events match depends on that type. A null notification hashes to 0 and equals
    /// only another null.
    /// </summary>
    public sealed class UiNotificationGettedEvent : IEvent, IEquatable<UiNotificationGettedEvent>
    {
        public UiNotificationGettedEvent()
        {
        }

        public UiNotificationGettedEvent(NotificationMessageInfo notification)
        {
            this.notification = notification;
        }

        public NotificationMessageInfo notification { get; set; }

        public override Int32 GetHashCode()
        {
            return notification != null ? notification.GetHashCode() : 0;
        }

        public override Boolean Equals(Object value)
        {
            return Equals(value as UiNotificationGettedEvent);
        }

        public Boolean Equals(UiNotificationGettedEvent other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            return Object.Equals(notification, other.notification);
        }

        public override String ToString()
        {
            // A null notification is concatenated as an empty string, so ToString does not throw.
            return "UiNotificationGettedEvent, notification: " + notification;
        }
    }

    /// <summary>
    /// The string is the only payload. Two instances match when both strings hold the same
    /// characters or both are null.
    /// </summary>
    public sealed class UiVersionCheckFailedEvent : IEvent, IEquatable<UiVersionCheckFailedEvent>
    {
        public UiVersionCheckFailedEvent()
        {
        }

        public UiVersionCheckFailedEvent(String noimportantstring)
        {
            noImportantString = noimportantstring;
        }

        public String noImportantString { get; set; }

        public override Int32 GetHashCode()
        {
            return noImportantString != null ? noImportantString.GetHashCode() : 0;
        }

        public override Boolean Equals(Object value)
        {
            return Equals(value as UiVersionCheckFailedEvent);
        }

        public Boolean Equals(UiVersionCheckFailedEvent other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            return Object.Equals(noImportantString, other.noImportantString);
        }

        public override String ToString()
        {
            return "UiVersionCheckFailedEvent, noImportantString: " + noImportantString;
        }
    }

    /// <summary>
    /// Equality, hash and null handling are the same as in UiVersionCheckFailedEvent, but the two
    /// classes never compare equal to each other.
    /// </summary>
    public sealed class UiUserIsBannedEvent : IEvent, IEquatable<UiUserIsBannedEvent>
    {
        public UiUserIsBannedEvent()
        {
        }

        public UiUserIsBannedEvent(String noimportantstring)
        {
            noImportantString = noimportantstring;
        }

        public String noImportantString { get; set; }

        public override Int32 GetHashCode()
        {
            return noImportantString != null ? noImportantString.GetHashCode() : 0;
        }

        public override Boolean Equals(Object value)
        {
            return Equals(value as UiUserIsBannedEvent);
        }

        public Boolean Equals(UiUserIsBannedEvent other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            return Object.Equals(noImportantString, other.noImportantString);
        }

        public override String ToString()
        {
            return "UiUserIsBannedEvent, noImportantString: " + noImportantString;
        }
    }

    /// <summary>
    /// Both the room client and the game instance must match for two events to be equal.
    /// </summary>
    public sealed class UiJoinedToBattleRoomEvent : IEvent, IEquatable<UiJoinedToBattleRoomEvent>
    {
        public UiJoinedToBattleRoomEvent()
        {
        }

        public UiJoinedToBattleRoomEvent(Net.BattleRoomClient battleroom, TacticalGameInstance tacticalgameinstance)
        {
            battleRoom = battleroom;
            tacticalGameInstance = tacticalgameinstance;
        }

        public Net.BattleRoomClient battleRoom { get; set; }
        public TacticalGameInstance tacticalGameInstance { get; set; }

        public override Int32 GetHashCode()
        {
            // The hash adds the two parts, and a null field adds 0: with battleRoom null, the hash
            // is just tacticalGameInstance's hash. The addition wraps on overflow unless the
            // project compiles with overflow checking.
            return (battleRoom != null ? battleRoom.GetHashCode() : 0) +
                   (tacticalGameInstance != null ? tacticalGameInstance.GetHashCode() : 0);
        }

        public override Boolean Equals(Object value)
        {
            return Equals(value as UiJoinedToBattleRoomEvent);
        }

        public Boolean Equals(UiJoinedToBattleRoomEvent other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // Each side goes through Object.Equals, so a field that is null on both events counts
            // as matching.
            return Object.Equals(battleRoom, other.battleRoom) &&
                   Object.Equals(tacticalGameInstance, other.tacticalGameInstance);
        }

        public override String ToString()
        {
            return "UiJoinedToBattleRoomEvent, battleRoom: " + battleRoom +
                   ", tacticalGameInstance: " + tacticalGameInstance;
        }
    }

    /// <summary>
    /// The disposed room is identified only by its client object, so equality relies on
    /// BattleRoomClient's Equals.
    /// </summary>
    public sealed class UiBattleRoomIsDisposedEvent : IEvent, IEquatable<UiBattleRoomIsDisposedEvent>
    {
        public UiBattleRoomIsDisposedEvent()
        {
        }

        public UiBattleRoomIsDisposedEvent(Net.BattleRoomClient battleroom)
        {
            battleRoom = battleroom;
        }

        public Net.BattleRoomClient battleRoom { get; set; }

        public override Int32 GetHashCode()
        {
            return battleRoom != null ? battleRoom.GetHashCode() : 0;
        }

        public override Boolean Equals(Object value)
        {
            return Equals(value as UiBattleRoomIsDisposedEvent);
        }

        public Boolean Equals(UiBattleRoomIsDisposedEvent other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            return Object.Equals(battleRoom, other.battleRoom);
        }

        public override String ToString()
        {
            return "UiBattleRoomIsDisposedEvent, battleRoom: " + battleRoom;
        }
    }
}
