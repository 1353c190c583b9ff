using System;
using System.CodeDom.Compiler;
using System.Runtime.Serialization;
using System.Text;
using Assets.Scripts.Game.UI.Helpers;
using UnityEngine;

namespace Assets.Scripts.Game.Sound
{
    [DataContract]
    [GeneratedCode("Charon", "1.0.1.46")]
    public sealed class AudioClipUi : SoundData.Document, IAudioClip, IComparable, IEquatable<AudioClipUi>, IComparable<AudioClipUi>
    {
        private int hashCode;
        private string _Id;
        private string _Name;

        public AudioClipUi()
        {
        }

        int IComparable.CompareTo(object obj)
        {
            return CompareTo(obj as AudioClipUi);
        }

        public UnityEngine.AudioClip Load()
        {
            return SoundResourcesHelper.Load<UnityEngine.AudioClip>(Id);
        }

        [DataMember(Name = "Id")]
        public string Id
        {
            get { return _Id; }
            set
            {
                ThrowIfReadOnly();
                _Id = value;
            }
        }

        [DataMember(Name = "Name")]
        public string Name
        {
            get { return _Name; }
            set
            {
                ThrowIfReadOnly();
                _Name = value;
            }
        }

        internal void Initialize(Func<string, object, SoundData.Document> refResolver)
        {
            if (refResolver == null) throw new ArgumentNullException("refResolver");

            ThrowIfReadOnly();
        }

        internal void SetLanguage(string language)
        {
        }

        protected internal override void SetReadOnly()
        {
            base.SetReadOnly();
            hashCode = ComputeHashCode();
        }

        public bool Equals(AudioClipUi other)
        {
            return Equals((object)other);
        }

        public override bool Equals(object value)
        {
            if (!(value is AudioClipUi))
                return false;

            var other = (AudioClipUi)value;
            return GetHashCode() == other.GetHashCode() && AreEquals(_Id, other._Id) && AreEquals(_Name, other._Name);
        }

        public override int GetHashCode()
        {
            if (isReadOnly)
                return hashCode;

            return ComputeHashCode();
        }

        public int CompareTo(AudioClipUi other)
        {
            if (other == null)
                return 1;

            return string.Compare(Id, other.Id, StringComparison.Ordinal);
        }

        private int ComputeHashCode()
        {
            return GetType().Name.GetHashCode() + GetHashCodeFor(_Id) + GetHashCodeFor(_Name);
        }

        public override string ToString()
        {
            var builder = new StringBuilder();
            builder.Append("Id: ").Append(Id).Append(", ");
            builder.Append("Name: ").Append(Name).Append(", ");
            if (builder.Length > 2)
                builder.Length = builder.Length - 2;

            return builder.ToString();
        }

        public static bool operator ==(AudioClipUi value1, AudioClipUi value2)
        {
            return Equals(value1, value2);
        }

        public static bool operator !=(AudioClipUi value1, AudioClipUi value2)
        {
            return !Equals(value1, value2);
        }
    }
}
