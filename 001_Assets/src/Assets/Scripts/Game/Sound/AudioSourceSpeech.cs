using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using static SoundData;

namespace Assets.Scripts.Game.Sound
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Charon", "1.0.1.46")]
	[DataContract()]
	public sealed class AudioSourceSpeech : Document, IAudioSource, System.IComparable, System.IEquatable<AudioSourceSpeech>, System.IComparable<AudioSourceSpeech>
	{
		int System.IComparable.CompareTo(object obj) {return this.CompareTo(obj as AudioSourceSpeech); }
		public string SoundEventId { get; set; }
		public IAudioSourcePrefab Prefab { get { return AudioSourcePrefab; } }
		public List<IAudioClip> Clips { get { return AudioClips.Cast<IAudioClip>().ToList();} }
		public IAudioClip RandomClip { get {return AudioClips[UnityEngine.Random.Range(0, AudioClips.Count)];} }
		[DataMember(Name = "Id")] 
		public string Id {
			get { return _Id; }
			set { ThrowIfReadOnly(); _Id= value; }
		} 
		private string _Id;
		[DataMember(Name = "DisplayName")] 
		public string DisplayName {
			get { return _DisplayName; }
			set { ThrowIfReadOnly(); _DisplayName= value; }
		} 
		private string _DisplayName;
		public AudioSourcePrefabSpeech AudioSourcePrefab {
			get {
				if (isReadOnly && _AudioSourcePrefab_Dereferenced_IsSet)
					return _AudioSourcePrefab_Dereferenced;
				if (isReadOnly) {
					_AudioSourcePrefab_Dereferenced = this._AudioSourcePrefab.Dereference<AudioSourcePrefabSpeech>();
					_AudioSourcePrefab_Dereferenced_IsSet = true;
					return _AudioSourcePrefab_Dereferenced;
				}
				return this._AudioSourcePrefab.Dereference<AudioSourcePrefabSpeech>();
			}
		} 
		private Reference<AudioSourcePrefabSpeech> _AudioSourcePrefab;
		private AudioSourcePrefabSpeech _AudioSourcePrefab_Dereferenced;
		private bool _AudioSourcePrefab_Dereferenced_IsSet;
		[DataMember(Name = "AudioSourcePrefab")] 
		public Reference<AudioSourcePrefabSpeech> AudioSourcePrefab_Reference {
			get { return _AudioSourcePrefab; }
			set { ThrowIfReadOnly(); _AudioSourcePrefab= value; }
		} 
		public ReadOnlyList<AudioClipSpeech> AudioClips {
			get {
				if (isReadOnly && _AudioClips_Dereferenced_IsSet)
					return _AudioClips_Dereferenced;
				if (isReadOnly) {
					_AudioClips_Dereferenced = this._AudioClips.Dereference<AudioClipSpeech>();
					_AudioClips_Dereferenced_IsSet = true;
					return _AudioClips_Dereferenced;
				}
				return this._AudioClips.Dereference<AudioClipSpeech>();
			}
		} 
		private ReadOnlyList<Reference<AudioClipSpeech>> _AudioClips;
		private ReadOnlyList<AudioClipSpeech> _AudioClips_Dereferenced;
		private bool _AudioClips_Dereferenced_IsSet;
		[DataMember(Name = "AudioClips")] 
		public ReadOnlyList<Reference<AudioClipSpeech>> AudioClips_Reference {
			get { return _AudioClips; }
			set { ThrowIfReadOnly(); _AudioClips= value; }
		} 
		[DataMember(Name = "MixerGroup")] 
		public string MixerGroup {
			get { return _MixerGroup; }
			set { ThrowIfReadOnly(); _MixerGroup= value; }
		} 
		private string _MixerGroup;
		[DataMember(Name = "IsLooped")] 
		public bool IsLooped {
			get { return _IsLooped; }
			set { ThrowIfReadOnly(); _IsLooped= value; }
		} 
		private bool _IsLooped;
		[DataMember(Name = "Volume")] 
		public float Volume {
			get { return _Volume; }
			set { ThrowIfReadOnly(); _Volume= value; }
		} 
		private float _Volume;
		[DataMember(Name = "VolumeRandMin")] 
		public float VolumeRandMin {
			get { return _VolumeRandMin; }
			set { ThrowIfReadOnly(); _VolumeRandMin= value; }
		} 
		private float _VolumeRandMin;
		[DataMember(Name = "VolumeRandMax")] 
		public float VolumeRandMax {
			get { return _VolumeRandMax; }
			set { ThrowIfReadOnly(); _VolumeRandMax= value; }
		} 
		private float _VolumeRandMax;
		[DataMember(Name = "Pitch")] 
		public float Pitch {
			get { return _Pitch; }
			set { ThrowIfReadOnly(); _Pitch= value; }
		} 
		private float _Pitch;
		[DataMember(Name = "PitchRandMin")] 
		public float PitchRandMin {
			get { return _PitchRandMin; }
			set { ThrowIfReadOnly(); _PitchRandMin= value; }
		} 
		private float _PitchRandMin;
		[DataMember(Name = "PitchRandMax")] 
		public float PitchRandMax {
			get { return _PitchRandMax; }
			set { ThrowIfReadOnly(); _PitchRandMax= value; }
		} 
		private float _PitchRandMax;
		[DataMember(Name = "Delay")] 
		public float? Delay {
			get { return _Delay; }
			set { ThrowIfReadOnly(); _Delay= value; }
		} 
		private float? _Delay;
		[DataMember(Name = "FadeIn")] 
		public float? FadeIn {
			get { return _FadeIn; }
			set { ThrowIfReadOnly(); _FadeIn= value; }
		} 
		private float? _FadeIn;
		[DataMember(Name = "FadeOut")] 
		public float? FadeOut {
			get { return _FadeOut; }
			set { ThrowIfReadOnly(); _FadeOut= value; }
		} 
		private float? _FadeOut;
		internal void Initialize(System.Func<string, object, Document> refResolver) {
			if (refResolver == null) throw new System.ArgumentNullException("refResolver");
			ThrowIfReadOnly();
			if (this._AudioSourcePrefab != null)
				this._AudioSourcePrefab.Resolve(refResolver);
			if (this._AudioClips == null)
				this._AudioClips = this._AudioClips.EmptyIfNull();
			foreach(var obj in this._AudioClips)
				obj.Resolve(refResolver);
		}
		internal void SetLanguage(string language) {
		}
		protected internal override void SetReadOnly() {
			base.SetReadOnly();
			this.hashCode = this.ComputeHashCode();
		}
		public bool Equals(AudioSourceSpeech other) { return this.Equals((object)other); }
		public override bool Equals(object value) {
			if (!(value is AudioSourceSpeech))
				return false;
			var other = (AudioSourceSpeech)value;
			return
				this.GetHashCode() == other.GetHashCode() &&
				AreEquals<string>(this._Id, other._Id) &&
				AreEquals<string>(this._DisplayName, other._DisplayName) &&
				AreEquals<Reference<AudioSourcePrefabSpeech>>(this._AudioSourcePrefab, other._AudioSourcePrefab) &&
				AreEquals<Reference<AudioClipSpeech>>(this._AudioClips, other._AudioClips) &&
				AreEquals<string>(this._MixerGroup, other._MixerGroup) &&
				AreEquals<bool>(this._IsLooped, other._IsLooped) &&
				AreEquals<float>(this._Volume, other._Volume) &&
				AreEquals<float>(this._VolumeRandMin, other._VolumeRandMin) &&
				AreEquals<float>(this._VolumeRandMax, other._VolumeRandMax) &&
				AreEquals<float>(this._Pitch, other._Pitch) &&
				AreEquals<float>(this._PitchRandMin, other._PitchRandMin) &&
				AreEquals<float>(this._PitchRandMax, other._PitchRandMax) &&
				AreEquals<float?>(this._Delay, other._Delay) &&
				AreEquals<float?>(this._FadeIn, other._FadeIn) &&
				AreEquals<float?>(this._FadeOut, other._FadeOut) &&
				true;
		}
		public override int GetHashCode() {
			if (isReadOnly)
				return this.hashCode;
			return this.ComputeHashCode();
		}
		public int CompareTo(AudioSourceSpeech other) {
			if (other == null) return 1;
			return string.Compare(this.Id, other.Id, System.StringComparison.Ordinal);
		}
		
		private int ComputeHashCode() {
			unchecked {
				return 
					this.GetType().Name.GetHashCode() +
					GetHashCodeFor<string>(this._Id) +
					GetHashCodeFor<string>(this._DisplayName) +
					GetHashCodeFor<Reference<AudioSourcePrefabSpeech>>(this._AudioSourcePrefab) +
					GetHashCodeFor<Reference<AudioClipSpeech>>(this._AudioClips) +
					GetHashCodeFor<string>(this._MixerGroup) +
					GetHashCodeFor<bool>(this._IsLooped) +
					GetHashCodeFor<float>(this._Volume) +
					GetHashCodeFor<float>(this._VolumeRandMin) +
					GetHashCodeFor<float>(this._VolumeRandMax) +
					GetHashCodeFor<float>(this._Pitch) +
					GetHashCodeFor<float>(this._PitchRandMin) +
					GetHashCodeFor<float>(this._PitchRandMax) +
					GetHashCodeFor<float?>(this._Delay) +
					GetHashCodeFor<float?>(this._FadeIn) +
					GetHashCodeFor<float?>(this._FadeOut) +
					0;
			}
		}
		public override string ToString() {
			var sb = new System.Text.StringBuilder();
			sb.Append("Id: ").Append(Id).Append(", ");
			sb.Append("DisplayName: ").Append(DisplayName).Append(", ");
			sb.Append("AudioSourcePrefab: ").Append(AudioSourcePrefab).Append(", ");
			sb.Append("AudioClips: ").Append(AudioClips).Append(", ");
			sb.Append("MixerGroup: ").Append(MixerGroup).Append(", ");
			sb.Append("IsLooped: ").Append(IsLooped).Append(", ");
			sb.Append("Volume: ").Append(Volume).Append(", ");
			sb.Append("VolumeRandMin: ").Append(VolumeRandMin).Append(", ");
			sb.Append("VolumeRandMax: ").Append(VolumeRandMax).Append(", ");
			sb.Append("Pitch: ").Append(Pitch).Append(", ");
			sb.Append("PitchRandMin: ").Append(PitchRandMin).Append(", ");
			sb.Append("PitchRandMax: ").Append(PitchRandMax).Append(", ");
			sb.Append("Delay: ").Append(Delay).Append(", ");
			sb.Append("FadeIn: ").Append(FadeIn).Append(", ");
			sb.Append("FadeOut: ").Append(FadeOut).Append(", ");
			if (sb.Length > 2) sb.Length -= 2;
			return sb.ToString();
		}
		public static bool operator == (AudioSourceSpeech value1, AudioSourceSpeech value2) { return object.Equals(value1, value2); }
		public static bool operator != (AudioSourceSpeech value1, AudioSourceSpeech value2) { return !object.Equals(value1, value2); }
		private int hashCode;
	};
}
