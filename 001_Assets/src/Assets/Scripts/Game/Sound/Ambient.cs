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

    public sealed class Ambient : SoundData.Document, ISoundEvent, IComparable, IEquatable<Ambient>, IComparable<Ambient>
    {
        int IComparable.CompareTo(object obj)
        {
            return CompareTo(obj as Ambient);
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

        [DataMember(Name = "TimeToPlayMin")]
        public int TimeToPlayMin
		{
            get { return _TimeToPlayMin; }
			set { ThrowIfReadOnly(); _TimeToPlayMin = value; }
		}

        [DataMember(Name = "TimeToPlayMax")]
        public int TimeToPlayMax
		{
            get { return _TimeToPlayMax; }
			set { ThrowIfReadOnly(); _TimeToPlayMax = value; }
		}

        [DataMember(Name = "MaxSoundsCount")]
        public int MaxSoundsCount
		{
            get { return _MaxSoundsCount; }
			set { ThrowIfReadOnly(); _MaxSoundsCount = value; }
		}

        [DataMember(Name = "AudioSources")]
        public ReadOnlyList<AudioSourceAmbient> AudioSources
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
			sb.Append("TimeToPlayMin: ").Append(TimeToPlayMin).Append(", ");
			sb.Append("TimeToPlayMax: ").Append(TimeToPlayMax).Append(", ");
			sb.Append("MaxSoundsCount: ").Append(MaxSoundsCount).Append(", ");
			sb.Append("AudioSources: ").Append(AudioSources).Append(", ");
			if (sb.Length > 2) sb.Length = sb.Length - 2;
			return sb.ToString();
		}

        public static bool operator ==(Ambient value1, Ambient value2)
        {
            return Object.Equals(value1, value2);
		}

        public static bool operator !=(Ambient value1, Ambient value2)
        {
            return !Object.Equals(value1, value2);
		}

        #region Private Fields (7) 

        private int hashCode;
        private string _Id;
        private string _Comment;
        private int _TimeToPlayMin;
        private int _TimeToPlayMax;
        private int _MaxSoundsCount;
        private ReadOnlyList<AudioSourceAmbient> _AudioSources;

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

		public bool Equals(Ambient other)
		{
			return Equals((Object)other);
		}

		public override bool Equals(Object value)
		{
			if (!(value is Ambient)) return false;
			var x = (Ambient)value;
			return
				this.GetHashCode() == x.GetHashCode() &&
				AreEquals(_Id, x._Id) &&
				AreEquals(_Comment, x._Comment) &&
				AreEquals(_TimeToPlayMin, x._TimeToPlayMin) &&
				AreEquals(_TimeToPlayMax, x._TimeToPlayMax) &&
				AreEquals(_MaxSoundsCount, x._MaxSoundsCount) &&
				AreEquals(_AudioSources, x._AudioSources);
		}

		public override int GetHashCode()
		{
			if (isReadOnly) return hashCode;
			return ComputeHashCode();
		}

		public int CompareTo(Ambient other)
		{
			if (other == (Ambient)null) return 1;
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
					GetHashCodeFor(_TimeToPlayMin) +
					GetHashCodeFor(_TimeToPlayMax) +
					GetHashCodeFor(_MaxSoundsCount) +
					GetHashCodeFor(_AudioSources);
			}
		}
    }
}
