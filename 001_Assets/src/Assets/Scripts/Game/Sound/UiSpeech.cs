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
  public sealed class UiSpeech: SoundData.Document, IComparable, IEquatable<UiSpeech>, IComparable<UiSpeech>
  {
    private String _Id;
    private String _ButtonText;
    private String _DisplayName;
    private ReadOnlyList<UiSpeechObject> _SpeechList;

    int IComparable.CompareTo(Object obj)
    {
        return this.CompareTo(obj as UiSpeech);
    }
    public override string ToString()
    {
      var stringBuilder = new StringBuilder();
      stringBuilder.Append("Id: ").Append(this.Id).Append(", ");
      stringBuilder.Append("ButtonText: ").Append(this.ButtonText).Append(", ");
      stringBuilder.Append("DisplayName: ").Append(this.DisplayName).Append(", ");
      stringBuilder.Append("SpeechList: ").Append(this.SpeechList).Append(", ");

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

    [DataMember(Name = "ButtonText")]
    public String ButtonText
    {
      get { return this._ButtonText; }
      set { this.ThrowIfReadOnly(); this._ButtonText = value; }
    }

    [DataMember(Name = "DisplayName")]
    public String DisplayName
    {
      get { return this._DisplayName; }
      set { this.ThrowIfReadOnly(); this._DisplayName = value; }
    }

    [DataMember(Name = "SpeechList")]
    public ReadOnlyList<UiSpeechObject> SpeechList
    {
      get { return this._SpeechList; }
      set { this.ThrowIfReadOnly(); this._SpeechList = value; }
    }

    internal void Initialize(Func<String, Object, Document> refResolver)
    {
      if(refResolver == null)
        throw new ArgumentNullException("refResolver");
      
      this.ThrowIfReadOnly();
      
      if(this._SpeechList == null) this._SpeechList = this._SpeechList.EmptyIfNull();
    }

    internal void SetLanguage(String language)
    {
      
    }

    protected internal override void SetReadOnly()
    {
      base.SetReadOnly();
      this.hashCode = this.ComputeHashCode();
    }


    public Boolean Equals(UiSpeech other)
    {
      return this.Equals((Object)other);
    }

    public override Boolean Equals(Object value)
    {
      if(!(value is UiSpeech)) return false;
      var other = (UiSpeech)value;

      return this.GetHashCode() == other.GetHashCode() &&
             Document.AreEquals(this._Id, other._Id) && Document.AreEquals(this._ButtonText, other._ButtonText) && Document.AreEquals(this._DisplayName, other._DisplayName) && Document.AreEquals(this._SpeechList, other._SpeechList);
    }

    private int hashCode;
    public override int GetHashCode()
    {
      if (this.isReadOnly)
        return this.hashCode;
      return this.ComputeHashCode();
    }

    public int CompareTo(UiSpeech other)
    {
      if(other == null)
        return 1;
      return String.Compare(this.Id, other.Id, StringComparison.Ordinal);
    }

    private int ComputeHashCode()
    {
      return this.GetType().Name.GetHashCode() + Document.GetHashCodeFor(this._Id) + Document.GetHashCodeFor(this._ButtonText) + Document.GetHashCodeFor(this._DisplayName) + Document.GetHashCodeFor(this._SpeechList);
    }


    public static Boolean operator ==(UiSpeech value1, UiSpeech value2) { return Object.Equals(value1, value2);}
    public static Boolean operator !=(UiSpeech value1, UiSpeech value2) { return !Object.Equals(value1, value2);}
  }
}
