namespace Assets.Scripts.Game.Sound
{
   #region Class AudioClipHits

   using System;
   using System.Runtime.Serialization;
   using System.Security.Cryptography;
   using System.Text;
   using ComponentModel = System.ComponentModel;
   using GeneratedCodeAttribute = System.CodeDom.Compiler.GeneratedCodeAttribute;

   /// <summary>
   /// Represents the document "AudioClipHits".
   /// </summary>
   [GeneratedCodeAttribute( "Charon", "1.0.1.46" )]
   [DataContract]
   public sealed class AudioClipHits: SoundData.Document, IAudioClip, IComparable, IEquatable<AudioClipHits>, IComparable<AudioClipHits>
      {
      private Int32 hashCode;

      #region Constructors

      /// <summary>
      /// Initializes a new instance of the <see cref="AudioClipHits"/> class.
      /// </summary>
      public AudioClipHits()
      {
      }

      #endregion

      #region Explicit IComparable

      int IComparable.CompareTo(object obj)
      {
         return this.CompareTo(obj as AudioClipHits);
      }

      #endregion

      #region Resources

      /// <summary>
      /// Loads the audio clip stored under this document's id.
      /// </summary>
      /// <returns>The loaded audio clip.</returns>
      public UnityEngine.AudioClip Load()
      {
         return Assets.Scripts.Game.UI.Helpers.SoundResourcesHelper.Load<UnityEngine.AudioClip>(this.Id);
      }

      #endregion

      #region Properties

      /// <summary>
      /// Gets or sets a value of the property "Id".
      /// </summary>
      [DataMember(Name = "Id")]
      public String Id
      {
         get { return this._Id; }
         set
         {
            this.ThrowIfReadOnly();
            this._Id = value;
         }
      }
      private String _Id;

      /// <summary>
      /// Gets or sets a value of the property "Name".
      /// </summary>
      [DataMember(Name = "Name")]
      public String Name
      {
         get { return this._Name; }
         set
         {
            this.ThrowIfReadOnly();
            this._Name = value;
         }
      }
      private String _Name;
      #endregion

      #region Methods

      /// <summary>
      /// Initializes the document after serialization using specified document reference resolver.
      /// </summary>
      /// <param name="refResolver">Document reference resolver function. Cannot be null. It takes two arguments: namespace and id. Returns a document with specified URI.</param>
      internal void Initialize( Func<string, object, SoundData.Document> refResolver )
      {
         if (refResolver == null) throw new ArgumentNullException("refResolver");

         this.ThrowIfReadOnly();
      }

      /// <summary>
      /// Sets default language for the document and all the nested documents.
      /// </summary>
      /// <param name="language">Language value to set. </param>
      /// <remarks>
      /// NOTE: This method currently has no effect.
      /// </remarks>
      internal void SetLanguage( String language )
      {
      }

      /// <summary>
      /// Makes the document (and it's nested objects) read-only, so no subsequent modifications are allowed.
      /// </summary>
      protected internal override void SetReadOnly()
      {
         base.SetReadOnly();
         this.hashCode = this.ComputeHashCode();
      }
      #endregion

      #region Equals and GetHashCode

      /// <summary>
      /// Determines whether the specified AudioClipHits instance is equal to the current AudioClipHits.
      /// </summary>
      /// <returns>
      /// true if the specified AudioClipHits instance is equal to the current AudioClipHits; otherwise, false.
      /// </returns>
      /// <param name="other">The AudioClipHits instance to compare with the current AudioClipHits instance.</param>
      /// <remarks>
      /// The method returns false if the AudioClipHits hash codes are different.
      /// </remarks>
      public Boolean Equals( AudioClipHits other )
      {
         return this.Equals((Object)other);
      }

      /// <summary>
      /// Determines whether the specified AudioClipHits instance is equal to the current AudioClipHits.
      /// </summary>
      /// <returns>
      /// true if the specified AudioClipHits instance is equal to the current AudioClipHits; otherwise, false.
      /// </returns>
      /// <param name="value">The AudioClipHits instance to compare with the current AudioClipHits instance.</param>
      /// <remarks>
      /// The method returns false if the AudioClipHits hash codes are different.
      /// </remarks>
      public override Boolean Equals( Object value )
      {
         if (!(value is AudioClipHits)) return false;

         var other = (AudioClipHits)value;
         if (this.GetHashCode() != other.GetHashCode()) return false;
         if (!AreEquals(this._Id, other._Id)) return false;
         if (!AreEquals(this._Name, other._Name)) return false;

         return true;
      }

      /// <summary>
      ///  Gets the hash code for this instance.
      /// </summary>
      /// <returns>
      /// A 32-bit signed integer that is the hash code for this instance.
      /// </returns>
      public override Int32 GetHashCode()
      {
         if (this.isReadOnly) return this.hashCode;

         return this.ComputeHashCode();
      }

      /// <summary>
      /// Compares the current instance with another object of the same type and returns an integer that indicates whether the current instance precedes, follows, or occurs in the same position in the sort order as the other object.
      /// </summary>
      /// <returns>
      /// A 32-bit signed integer that indicates the relative order of the objects being compared. The return value has these meanings: Value Meaning Less than zero This instance is less than <paramref name="other"/>. Zero This instance is equal to <paramref name="other"/>. Greater than zero This instance is greater than <paramref name="other"/>.
      /// </returns>
      /// <param name="other">An object to compare with this instance. </param>
      public Int32 CompareTo(AudioClipHits other)
      {
         if (other == null) return 1;

         int result;
         result = String.Compare(Id,other.Id, StringComparison.Ordinal);if (result != 0) return result;
         return result;
      }

      /// <summary>
      /// Computes the hash code for this instance.
      /// </summary>
      /// <returns>The computed hash code.</returns>
      private int ComputeHashCode()
      {
         return (  this.GetType().Name.GetHashCode()
                + GetHashCodeFor(this._Id)
                + GetHashCodeFor(this._Name)
                );
      }
      #endregion

      #region ToString

      /// <summary>
      /// Builds a String representation of this instance.
      /// </summary>
      /// <returns>String representation of this instance.</returns>
      /// <remarks>
      /// NOTE: This method should only be used for simple debugging purposes and should not rely on the resulting string.
      /// </remarks>
      public override String ToString()
      {
         var result = new StringBuilder();
         // append property "Id".
         result.Append( "Id: " ).Append( Id ).Append(", ");
         // append property "Name".
         result.Append( "Name: " ).Append( Name ).Append(", ");

         if (result.Length > 2) result.Length -= 2; // remove trailing ", ".
         return result.ToString();
      }
      #endregion

      #region Operators

      /// <summary>
      /// Determines equality between specified AudioClipHits instances.
      /// </summary>
      /// <returns>
      /// true if AudioClipHits instances are equal; otherwise, false.
      /// </returns>
      /// <param name="value1">AudioClipHits instance to compare.</param>
      /// <param name="value2">AudioClipHits instance to compare.</param>
      public static bool operator ==(AudioClipHits value1, AudioClipHits value2)
      {
         return Equals(value1, value2);
      }

      /// <summary>
      /// Determines inequality between specified AudioClipHits instances.
      /// </summary>
      /// <returns>
      /// true if AudioClipHits instances are not equal; otherwise, false.
      /// </returns>
      /// <param name="value1">AudioClipHits instance to compare.</param>
      /// <param name="value2">AudioClipHits instance to compare.</param>
      public static bool operator !=(AudioClipHits value1, AudioClipHits value2)
      {
         return !Equals(value1, value2);
      }
      #endregion

      }

   #endregion
}
