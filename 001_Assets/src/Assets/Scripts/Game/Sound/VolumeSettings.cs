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
  public sealed class VolumeSettings: SoundData.Document, IComparable, IEquatable<VolumeSettings>, IComparable<VolumeSettings>
  {
    private String _Id;
    private Single _GlobalVolume;
    private Single _AmbientVolume;
    private Single _AnimationsVolume;
    private Single _HitsVolume;
    private Single _MusicVolume;
    private Single _UiVolume;
    private Single _WeaponShootVolume;

    int IComparable.CompareTo(Object obj)
    {
        return this.CompareTo(obj as VolumeSettings);
    }
    public override string ToString()
    {
      var stringBuilder = new StringBuilder();
      stringBuilder.Append("Id: ").Append(this.Id).Append(", ");
      stringBuilder.Append("GlobalVolume: ").Append(this.GlobalVolume).Append(", ");
      stringBuilder.Append("AmbientVolume: ").Append(this.AmbientVolume).Append(", ");
      stringBuilder.Append("AnimationsVolume: ").Append(this.AnimationsVolume).Append(", ");
      stringBuilder.Append("HitsVolume: ").Append(this.HitsVolume).Append(", ");
      stringBuilder.Append("MusicVolume: ").Append(this.MusicVolume).Append(", ");
      stringBuilder.Append("UiVolume: ").Append(this.UiVolume).Append(", ");
      stringBuilder.Append("WeaponShootVolume: ").Append(this.WeaponShootVolume).Append(", ");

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

    [DataMember(Name = "GlobalVolume")]
    public Single GlobalVolume
    {
      get { return this._GlobalVolume; }
      set { this.ThrowIfReadOnly(); this._GlobalVolume = value; }
    }

    [DataMember(Name = "AmbientVolume")]
    public Single AmbientVolume
    {
      get { return this._AmbientVolume; }
      set { this.ThrowIfReadOnly(); this._AmbientVolume = value; }
    }

    [DataMember(Name = "AnimationsVolume")]
    public Single AnimationsVolume
    {
      get { return this._AnimationsVolume; }
      set { this.ThrowIfReadOnly(); this._AnimationsVolume = value; }
    }

    [DataMember(Name = "HitsVolume")]
    public Single HitsVolume
    {
      get { return this._HitsVolume; }
      set { this.ThrowIfReadOnly(); this._HitsVolume = value; }
    }

    [DataMember(Name = "MusicVolume")]
    public Single MusicVolume
    {
      get { return this._MusicVolume; }
      set { this.ThrowIfReadOnly(); this._MusicVolume = value; }
    }

    [DataMember(Name = "UiVolume")]
    public Single UiVolume
    {
      get { return this._UiVolume; }
      set { this.ThrowIfReadOnly(); this._UiVolume = value; }
    }

    [DataMember(Name = "WeaponShootVolume")]
    public Single WeaponShootVolume
    {
      get { return this._WeaponShootVolume; }
      set { this.ThrowIfReadOnly(); this._WeaponShootVolume = value; }
    }

    internal void Initialize(Func<String, Object, Document> refResolver)
    {
      if(refResolver == null)
        throw new ArgumentNullException("refResolver");
      
      this.ThrowIfReadOnly();
      
    }

    internal void SetLanguage(String language)
    {
      
    }

    protected internal override void SetReadOnly()
    {
      base.SetReadOnly();
      this.hashCode = this.ComputeHashCode();
    }


    public Boolean Equals(VolumeSettings other)
    {
      return this.Equals((Object)other);
    }

    public override Boolean Equals(Object value)
    {
      if(!(value is VolumeSettings)) return false;
      var other = (VolumeSettings)value;

      return this.GetHashCode() == other.GetHashCode() &&
             Document.AreEquals(this._Id, other._Id) && Document.AreEquals(this._GlobalVolume, other._GlobalVolume) && Document.AreEquals(this._AmbientVolume, other._AmbientVolume) && Document.AreEquals(this._AnimationsVolume, other._AnimationsVolume) && Document.AreEquals(this._HitsVolume, other._HitsVolume) && Document.AreEquals(this._MusicVolume, other._MusicVolume) && Document.AreEquals(this._UiVolume, other._UiVolume) && Document.AreEquals(this._WeaponShootVolume, other._WeaponShootVolume);
    }

    private int hashCode;
    public override int GetHashCode()
    {
      if (this.isReadOnly)
        return this.hashCode;
      return this.ComputeHashCode();
    }

    public int CompareTo(VolumeSettings other)
    {
      if(other == null)
        return 1;
      return String.Compare(this.Id, other.Id, StringComparison.Ordinal);
    }

    private int ComputeHashCode()
    {
      return this.GetType().Name.GetHashCode() + Document.GetHashCodeFor(this._Id) + Document.GetHashCodeFor(this._GlobalVolume) + Document.GetHashCodeFor(this._AmbientVolume) + Document.GetHashCodeFor(this._AnimationsVolume) + Document.GetHashCodeFor(this._HitsVolume) + Document.GetHashCodeFor(this._MusicVolume) + Document.GetHashCodeFor(this._UiVolume) + Document.GetHashCodeFor(this._WeaponShootVolume);
    }


    public static Boolean operator ==(VolumeSettings value1, VolumeSettings value2) { return Object.Equals(value1, value2);}
    public static Boolean operator !=(VolumeSettings value1, VolumeSettings value2) { return !Object.Equals(value1, value2);}
  }
}
