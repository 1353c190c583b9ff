using System.CodeDom.Compiler;
using System;
using System.Runtime.Serialization;
using System.Text;
using System.Collections.Generic;
using System.Linq;

namespace Assets.Scripts.Game.Sound
{
    [GeneratedCode("Charon", "1.0.1.46")]

    [DataContract]

    public sealed class WeaponShoot : SoundData.Document, ISoundEvent, IComparable, IEquatable<WeaponShoot>, IComparable<WeaponShoot>
    {
        int IComparable.CompareTo(object obj)
        {
            return CompareTo(obj as WeaponShoot);
        }

        public List<IAudioSource> AudioSourcesList
        {
            get { return this.AudioSources.Cast<IAudioSource>().ToList(); }
        }

        private void OnInitialize()
        {
            foreach (var source in AudioSourcesList)
            {
                source.SoundEventId = this.Id;
            }
        }

        [DataMember(Name = "Id")]
        public string Id
		{
            get { return _Id; }
			set { ThrowIfReadOnly(); _Id = value; }
		}

        [DataMember(Name = "Comment")]
        public string Comment
		{
            get { return _Comment; }
			set { ThrowIfReadOnly(); _Comment = value; }
		}

        [DataMember(Name = "AudioSources")]
        public ReadOnlyList<AudioSourceWeaponShot> AudioSources
		{
            get { return _AudioSources; }
			set { ThrowIfReadOnly(); _AudioSources = value; }
		}

        // Convert to string
		public override string ToString()
		{
			var sb = new StringBuilder();
			sb.Append("Id: ").Append(Id).Append(", ");
			sb.Append("Comment: ").Append(Comment).Append(", ");
			sb.Append("AudioSources: ").Append(AudioSources).Append(", ");
			if (sb.Length > 2) sb.Length = sb.Length - 2;
			return sb.ToString();
		}

        public static bool operator ==(WeaponShoot value1, WeaponShoot value2)
        {
            return Object.Equals(value1, value2);
		}

        public static bool operator !=(WeaponShoot value1, WeaponShoot value2)
        {
            return !Object.Equals(value1, value2);
		}

        #region Private Fields (4) 

        private int hashCode;
        private string _Id;
        private string _Comment;
        private ReadOnlyList<AudioSourceWeaponShot> _AudioSources;

        #endregion Private Fields 

        internal void Initialize(Func<string, Object, SoundData.Document> refResolver)
		{
			if (refResolver == null) throw new ArgumentNullException("refResolver");

			ThrowIfReadOnly();
			if(_AudioSources == null) _AudioSources = _AudioSources.EmptyIfNull();
            OnInitialize();
		}

		internal void SetLanguage(string language)
		{
		}

		protected internal override void SetReadOnly()
		{
			base.SetReadOnly();
			hashCode = ComputeHashCode();
		}

		public bool Equals(WeaponShoot other)
		{
			return Equals((Object)other);
		}

		public override bool Equals(Object value)
		{
			if (!(value is WeaponShoot)) return false;
			var x = (WeaponShoot)value;
			return
				this.GetHashCode() == x.GetHashCode() &&
				AreEquals(_Id, x._Id) &&
				AreEquals(_Comment, x._Comment) &&
				AreEquals(_AudioSources, x._AudioSources);
		}

		public override int GetHashCode()
		{
			if (isReadOnly) return hashCode;
			return ComputeHashCode();
		}

		public int CompareTo(WeaponShoot other)
		{
			if (other == (WeaponShoot)null) return 1;
			return string.Compare(Id, other.Id, StringComparison.Ordinal);
		}

		private int ComputeHashCode()
		{
			unchecked
			{
				return
					GetType().Name.GetHashCode() +
					GetHashCodeFor(_Id) +
					GetHashCodeFor(_Comment) +
					GetHashCodeFor(_AudioSources);
			}
		}
    }
}
