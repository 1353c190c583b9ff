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
  public sealed class UiSpeechObject: SoundData.Document, IComparable, IEquatable<UiSpeechObject>, IComparable<UiSpeechObject>
  {
    private String _Id;
    private String _DisplayName;
    private Reference<Speech> _Speech;
    private Speech _Speech_Dereferenced;
    private Boolean _Speech_Dereferenced_IsSet;
    private UiSpeechObjectOwner _Owner;
    private Single _ChanceToCast;

    int IComparable.CompareTo(Object obj)
    {
        return this.CompareTo(obj as UiSpeechObject);
    }
    public override string ToString()
    {
      var stringBuilder = new StringBuilder();
      stringBuilder.Append("Id: ").Append(this.Id).Append(", ");
      stringBuilder.Append("DisplayName: ").Append(this.DisplayName).Append(", ");
      stringBuilder.Append("Speech: ").Append(this.Speech).Append(", ");
      stringBuilder.Append("Owner: ").Append(this.Owner).Append(", ");
      stringBuilder.Append("ChanceToCast: ").Append(this.ChanceToCast).Append(", ");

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

    [DataMember(Name = "DisplayName")]
    public String DisplayName
    {
      get { return this._DisplayName; }
      set { this.ThrowIfReadOnly(); this._DisplayName = value; }
    }

    [DataMember(Name = "Speech")]
    public Reference<Speech> Speech_Reference
    {
      get { return this._Speech; }
      set { this.ThrowIfReadOnly(); this._Speech = value; }
    }
    public Speech Speech
    {
      get
      {
        Speech value = null;
        if (this.isReadOnly && this._Speech_Dereferenced_IsSet)
          value = this._Speech_Dereferenced;
        else if (this.isReadOnly)
        {
          value = this._Speech_Dereferenced = this._Speech.Dereference();
          this._Speech_Dereferenced_IsSet = true;
        }
        else
          value = this._Speech.Dereference();
        return value;
      }
    }

    [DataMember(Name = "Owner")]
    public UiSpeechObjectOwner Owner
    {
      get { return this._Owner; }
      set { this.ThrowIfReadOnly(); this._Owner = value; }
    }

    [DataMember(Name = "ChanceToCast")]
    public Single ChanceToCast
    {
      get { return this._ChanceToCast; }
      set { this.ThrowIfReadOnly(); this._ChanceToCast = value; }
    }

    internal void Initialize(Func<String, Object, Document> refResolver)
    {
      if(refResolver == null)
        throw new ArgumentNullException("refResolver");
      
      this.ThrowIfReadOnly();
      
      if (this._Speech != null) 
        this._Speech.Resolve(refResolver);
    }

    internal void SetLanguage(String language)
    {
      
    }

    protected internal override void SetReadOnly()
    {
      base.SetReadOnly();
      this.hashCode = this.ComputeHashCode();
    }


    public Boolean Equals(UiSpeechObject other)
    {
      return this.Equals((Object)other);
    }

    public override Boolean Equals(Object value)
    {
      if(!(value is UiSpeechObject)) return false;
      var other = (UiSpeechObject)value;

      return this.GetHashCode() == other.GetHashCode() &&
             Document.AreEquals(this._Id, other._Id) && Document.AreEquals(this._DisplayName, other._DisplayName) && Document.AreEquals(this._Speech, other._Speech) && Document.AreEquals(this._Owner, other._Owner) && Document.AreEquals(this._ChanceToCast, other._ChanceToCast);
    }

    private int hashCode;
    public override int GetHashCode()
    {
      if (this.isReadOnly)
        return this.hashCode;
      return this.ComputeHashCode();
    }

    public int CompareTo(UiSpeechObject other)
    {
      if(other == null)
        return 1;
      return String.Compare(this.Id, other.Id, StringComparison.Ordinal);
    }

    private int ComputeHashCode()
    {
      return this.GetType().Name.GetHashCode() + Document.GetHashCodeFor(this._Id) + Document.GetHashCodeFor(this._DisplayName) + Document.GetHashCodeFor(this._Speech) + Document.GetHashCodeFor(this._Owner) + Document.GetHashCodeFor(this._ChanceToCast);
    }


    public static Boolean operator ==(UiSpeechObject value1, UiSpeechObject value2) { return Object.Equals(value1, value2);}
    public static Boolean operator !=(UiSpeechObject value1, UiSpeechObject value2) { return !Object.Equals(value1, value2);}
  }
}
