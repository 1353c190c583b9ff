using System;
using UnityEngine;
using Evrino.MadDogs.Game.Events;


namespace Assets.Scripts.Game.Events
{
	/// <summary>
	/// Broadcast when the battle interface's current character changes. Two instances are equal
	/// when they hold equal characters, not only when they are the same object.
	/// </summary>
	public sealed class UiBattleCurrentCharacterChangedEvent : IEvent, IEquatable<UiBattleCurrentCharacterChangedEvent>
	{
		public UiBattleCurrentCharacterChangedEvent()
		{
		}

		/// <summary>
		/// Stores the reference as given. A null character is allowed: the hash code, equality and
		/// ToString all handle it.
		/// </summary>
		public UiBattleCurrentCharacterChangedEvent(global::Game.Tactical.View.ICharacter character)
		{
			this.character = character;
		}

		/// <summary>
		/// Gets the character.
		/// </summary>
		public global::Game.Tactical.View.ICharacter character { get; set; }

		/// <summary>Returns a hash code for this instance.</summary>
		public override int GetHashCode()
		{
			// A null character hashes to 0, so every event without a character lands in the same
			// hash bucket.
			return (this.character != null ? this.character.GetHashCode() : 0);
		}

		/// <summary>Determines whether the specified <see cref="System.Object" />, is equal to this instance.</summary>
		public override bool Equals(object value)
		{
			// The type is sealed, so the `as` cast yields null for any other type (and for null),
			// and the typed overload then returns false.
			return this.Equals(value as UiBattleCurrentCharacterChangedEvent);
		}
		/// <summary>Determines whether the specified <see cref="UiBattleCurrentCharacterChangedEvent"/>, is equal to this instance.</summary>
		public bool Equals(UiBattleCurrentCharacterChangedEvent other)
		{
			if (other == null)
			{
				return false;
			}

			// This is only a shortcut. The field comparison below would reach the same result for
			// the same instance.
			if (ReferenceEquals(this, other))
			{
				return true;
			}

			// Calls the character's own Equals when both are non-null, and treats two nulls as
			// equal.
			return object.Equals(this.character, other.character);
		}

		/// <summary>
		/// Returns a <see cref="System.String" /> that represents this instance.
		/// </summary>
		/// <returns>
		/// A <see cref="System.String" /> that represents this instance.
		/// </returns>
		public override string ToString()
		{
			// String concatenation turns a null character into empty text, giving
			// "UiBattleCurrentCharacterChangedEvent, character: ".
			return ("UiBattleCurrentCharacterChangedEvent, character: " + this.character);
		}
	}

	/// <summary>
	/// Carries only a free-form string. Equality and hashing still depend on that string, so two
	/// end-of-turn events with different text are not equal.
	/// </summary>
	public sealed class UiBattleOnTurnIsEndEvent : IEvent, IEquatable<UiBattleOnTurnIsEndEvent>
	{
		public UiBattleOnTurnIsEndEvent()
		{
		}

		public UiBattleOnTurnIsEndEvent(string noimportantstring)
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
			return this.Equals(value as UiBattleOnTurnIsEndEvent);
		}
		/// <summary>Determines whether the specified <see cref="UiBattleOnTurnIsEndEvent"/>, is equal to this instance.</summary>
		public bool Equals(UiBattleOnTurnIsEndEvent other)
		{
			if (other == null)
			{
				return false;
			}

			if (ReferenceEquals(this, other))
			{
				return true;
			}

			return object.Equals(this.noImportantString, other.noImportantString);
		}

		/// <summary>
		/// Returns a <see cref="System.String" /> that represents this instance.
		/// </summary>
		/// <returns>
		/// A <see cref="System.String" /> that represents this instance.
		/// </returns>
		public override string ToString()
		{
			return ("UiBattleOnTurnIsEndEvent, noImportantString: " + this.noImportantString);
		}
	}

	/// <summary>
	/// Carries the target object and two flags for updating the shooting marks. All three take part
	/// in equality.
	/// </summary>
	public sealed class UiBattleUpdateShootMarksEvent : IEvent, IEquatable<UiBattleUpdateShootMarksEvent>
	{
		public UiBattleUpdateShootMarksEvent()
		{
		}

		public UiBattleUpdateShootMarksEvent(global::Game.Tactical.View.IDynamicObject dynamicobject, bool enoughpointstoshoot, bool isunderdefense)
		{
			this.dynamicObject = dynamicobject;
			this.enoughPointsToShoot = enoughpointstoshoot;
			this.isUnderDefense = isunderdefense;
		}

		/// <summary>
		/// Gets the dynamicObject.
		/// </summary>
		public global::Game.Tactical.View.IDynamicObject dynamicObject { get; set; }

		/// <summary>
		/// Gets the enoughPointsToShoot.
		/// </summary>
		public bool enoughPointsToShoot { get; set; }

		/// <summary>
		/// Gets the isUnderDefense.
		/// </summary>
		public bool isUnderDefense { get; set; }

		/// <summary>Returns a hash code for this instance.</summary>
		public override int GetHashCode()
		{
			// The three parts are added together, so the flags contribute 0 or 1 each. For
			// example, (obj, true, false) and (obj, false, true) both hash to obj's hash plus 1.
			// Equality still tells them apart, but they share a bucket.
			return (this.dynamicObject != null ? this.dynamicObject.GetHashCode() : 0) + this.enoughPointsToShoot.GetHashCode() + this.isUnderDefense.GetHashCode();
		}

		/// <summary>Determines whether the specified <see cref="System.Object" />, is equal to this instance.</summary>
		public override bool Equals(object value)
		{
			return this.Equals(value as UiBattleUpdateShootMarksEvent);
		}
		/// <summary>Determines whether the specified <see cref="UiBattleUpdateShootMarksEvent"/>, is equal to this instance.</summary>
		public bool Equals(UiBattleUpdateShootMarksEvent other)
		{
			if (other == null)
			{
				return false;
			}

			if (ReferenceEquals(this, other))
			{
				return true;
			}

			// object.Equals boxes the two bools, which still compare by value, so true equals
			// true.
			return object.Equals(this.dynamicObject, other.dynamicObject) && object.Equals(this.enoughPointsToShoot, other.enoughPointsToShoot) && object.Equals(this.isUnderDefense, other.isUnderDefense);
		}

		/// <summary>
		/// Returns a <see cref="System.String" /> that represents this instance.
		/// </summary>
		/// <returns>
		/// A <see cref="System.String" /> that represents this instance.
		/// </returns>
		public override string ToString()
		{
			return ("UiBattleUpdateShootMarksEvent, dynamicObject: " + this.dynamicObject + ", enoughPointsToShoot: " + this.enoughPointsToShoot + ", isUnderDefense: " + this.isUnderDefense);
		}
	}

}
