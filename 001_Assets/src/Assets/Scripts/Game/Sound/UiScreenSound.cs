namespace Assets.Scripts.Game.Sound
{
  using System;
  using System.Text;
  using System.CodeDom.Compiler;
  using System.Runtime.Serialization;
  using System.Xml.Serialization;
  using System.Linq;
  using static SoundData;
  using Assets.Scripts.Game.Sound;

  [DataContract]
  [GeneratedCode("Charon", "1.0.1.46")]
  public sealed class UiScreenSound: SoundData.Document, IComparable, IEquatable<UiScreenSound>, IComparable<UiScreenSound>
  {
    private String _Id;
    private String _Comment;
    private Reference<Ambient> _AnbientSoundEvent;
    private Ambient _AnbientSoundEvent_Dereferenced;
    private Boolean _AnbientSoundEvent_Dereferenced_IsSet;

    int IComparable.CompareTo(Object obj)
    {
        return this.CompareTo(obj as UiScreenSound);
    }
    public override string ToString()
    {
      var stringBuilder = new StringBuilder();
      stringBuilder.Append("Id: ").Append(this.Id).Append(", ");
      stringBuilder.Append("Comment: ").Append(this.Comment).Append(", ");
      stringBuilder.Append("AnbientSoundEvent: ").Append(this.AnbientSoundEvent).Append(", ");

      if(stringBuilder.Length>2)
        stringBuilder.Length-= 2;
      return stringBuilder.ToString();
    }

    [DataMember(Name = "Id")]
    public String Id
    {
      get { return this._Id; }
      set { this.ThrowIfReadOnly(); this._Id = value; }
    }

    [DataMember(Name = "Comment")]
    public String Comment
    {
      get { return this._Comment; }
      set { this.ThrowIfReadOnly(); this._Comment = value; }
    }

    [DataMember(Name = "AnbientSoundEvent")]
    public Reference<Ambient> AnbientSoundEvent_Reference
    {
      get { return this._AnbientSoundEvent; }
      set { this.ThrowIfReadOnly(); this._AnbientSoundEvent = value; }
    }
    public Ambient AnbientSoundEvent
    {
      get
      {
        Ambient value = null;
        if (this.isReadOnly && this._AnbientSoundEvent_Dereferenced_IsSet)
          value = this._AnbientSoundEvent_Dereferenced;
        else if (this.isReadOnly)
        {
          value = this._AnbientSoundEvent_Dereferenced = this._AnbientSoundEvent.Dereference();
          this._AnbientSoundEvent_Dereferenced_IsSet = true;
        }
        else
          value = this._AnbientSoundEvent.Dereference();
        return value;
      }
    }

    internal void Initialize(Func<String, Object, Document> refResolver)
    {
      if(refResolver == null)
        throw new ArgumentNullException("refResolver");
      
      this.ThrowIfReadOnly();
      
      if (this._AnbientSoundEvent != null) 
        this._AnbientSoundEvent.Resolve(refResolver);
    }

    internal void SetLanguage(String language)
    {
      
    }

    protected internal override void SetReadOnly()
    {
      base.SetReadOnly();
      this.hashCode = this.ComputeHashCode();
    }


    public Boolean Equals(UiScreenSound other)
    {
      return this.Equals((Object)other);
    }

    public override Boolean Equals(Object value)
    {
      if(!(value is UiScreenSound)) return false;
      var other = (UiScreenSound)value;

      return this.GetHashCode() == other.GetHashCode() &&
             Document.AreEquals(this._Id, other._Id) && Document.AreEquals(this._Comment, other._Comment) && Document.AreEquals(this._AnbientSoundEvent, other._AnbientSoundEvent);
    }

    private int hashCode;
    public override int GetHashCode()
    {
      if (this.isReadOnly)
        return this.hashCode;
      return this.ComputeHashCode();
    }

    public int CompareTo(UiScreenSound other)
    {
      if(other == null)
        return 1;
      return String.Compare(this.Id, other.Id, StringComparison.Ordinal);
    }

    private int ComputeHashCode()
    {
      return this.GetType().Name.GetHashCode() + Document.GetHashCodeFor(this._Id) + Document.GetHashCodeFor(this._Comment) + Document.GetHashCodeFor(this._AnbientSoundEvent);
    }


    public static Boolean operator ==(UiScreenSound value1, UiScreenSound value2) { return Object.Equals(value1, value2);}
    public static Boolean operator !=(UiScreenSound value1, UiScreenSound value2) { return !Object.Equals(value1, value2);}
  }
}
