using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System;
using static SoundData;


namespace Assets.Scripts.Game.Sound
{
	[GeneratedCode("Charon", "1.0.1.46")]
	[DataContract]
	public sealed class AudioSourceAnimations: global::SoundData.Document, IAudioSource, IComparable, IEquatable<AudioSourceAnimations>, IComparable<AudioSourceAnimations>
	{
		private int hashCode;

		private string _Id;
		private string _DisplayName;
		private global::SoundData.Reference<global::Assets.Scripts.Game.Sound.AudioSourcePrefabAnimations> _AudioSourcePrefab;
		private Assets.Scripts.Game.Sound.AudioSourcePrefabAnimations _AudioSourcePrefab_Dereferenced;
		private bool _AudioSourcePrefab_Dereferenced_IsSet;
		private global::ReadOnlyList<global::SoundData.Reference<global::Assets.Scripts.Game.Sound.AudioClipAnimations>> _AudioClips;
		private global::ReadOnlyList<Assets.Scripts.Game.Sound.AudioClipAnimations> _AudioClips_Dereferenced;
		private bool _AudioClips_Dereferenced_IsSet;
		private string _MixerGroup;
		private bool _IsLooped;
		private float _Volume;
		private float _VolumeRandMin;
		private float _VolumeRandMax;
		private float _Pitch;
		private float _PitchRandMin;
		private float _PitchRandMax;
		private float? _Delay;
		private float? _FadeIn;
		private float? _FadeOut;

		public AudioSourceAnimations()
		{
		}

		int IComparable.CompareTo(object obj)
		{
			return this.CompareTo(obj as AudioSourceAnimations);
		}



		public string SoundEventId { get; set; }

		public IAudioSourcePrefab Prefab
		{
			get
			{
				return this.AudioSourcePrefab;
			}
		}

		public List<IAudioClip> Clips
		{
			get
			{
				return this.AudioClips.Cast<IAudioClip>().ToList();
			}
		}

		public IAudioClip RandomClip
		{
			get
			{
				int index = UnityEngine.Random.Range(0, this.AudioClips.Count);
				return this.AudioClips[index];
			}
		}

		[DataMember(Name = "Id") ]
		public string Id
		{
			get
			{
				return _Id;
			}
			set
			{
				ThrowIfReadOnly();
				_Id = value;
			}
		}

		[DataMember(Name = "DisplayName") ]
		public string DisplayName
		{
			get
			{
				return _DisplayName;
			}
			set
			{
				ThrowIfReadOnly();
				_DisplayName = value;
			}
		}

		[DataMember(Name = "AudioSourcePrefab") ]
		public global::SoundData.Reference<global::Assets.Scripts.Game.Sound.AudioSourcePrefabAnimations> AudioSourcePrefab_Reference
		{
			get
			{
				return _AudioSourcePrefab;
			}
			set
			{
				ThrowIfReadOnly();
				_AudioSourcePrefab = value;
			}
		}

		public global::Assets.Scripts.Game.Sound.AudioSourcePrefabAnimations AudioSourcePrefab
		{
			get
			{
				global::Assets.Scripts.Game.Sound.AudioSourcePrefabAnimations result = null;
				if (isReadOnly && _AudioSourcePrefab_Dereferenced_IsSet)
				{
					result = _AudioSourcePrefab_Dereferenced;
				}
				else if (isReadOnly)
				{
					result = _AudioSourcePrefab_Dereferenced = _AudioSourcePrefab.Dereference();
					_AudioSourcePrefab_Dereferenced_IsSet = true;
				}
				else
				{
					result = _AudioSourcePrefab.Dereference();
				}
				return result;
			}
		}

		[DataMember(Name = "AudioClips") ]
		public global::ReadOnlyList<global::SoundData.Reference<global::Assets.Scripts.Game.Sound.AudioClipAnimations>> AudioClips_Reference
		{
			get
			{
				return _AudioClips;
			}
			set
			{
				ThrowIfReadOnly();
				_AudioClips = value;
			}
		}

		public global::ReadOnlyList<Assets.Scripts.Game.Sound.AudioClipAnimations> AudioClips
		{
			get
			{
				global::ReadOnlyList<Assets.Scripts.Game.Sound.AudioClipAnimations> result = null;
				if (isReadOnly && _AudioClips_Dereferenced_IsSet)
				{
					result = _AudioClips_Dereferenced;
				}
				else if (isReadOnly)
				{
					result = _AudioClips_Dereferenced = _AudioClips.Dereference();
					_AudioClips_Dereferenced_IsSet = true;
				}
				else
				{
					result = _AudioClips.Dereference();
				}
				return result;
			}
		}

		[DataMember(Name = "MixerGroup") ]
		public string MixerGroup
		{
			get
			{
				return _MixerGroup;
			}
			set
			{
				ThrowIfReadOnly();
				_MixerGroup = value;
			}
		}

		[DataMember(Name = "IsLooped") ]
		public bool IsLooped
		{
			get
			{
				return _IsLooped;
			}
			set
			{
				ThrowIfReadOnly();
				_IsLooped = value;
			}
		}

		[DataMember(Name = "Volume") ]
		public float Volume
		{
			get
			{
				return _Volume;
			}
			set
			{
				ThrowIfReadOnly();
				_Volume = value;
			}
		}

		[DataMember(Name = "VolumeRandMin") ]
		public float VolumeRandMin
		{
			get
			{
				return _VolumeRandMin;
			}
			set
			{
				ThrowIfReadOnly();
				_VolumeRandMin = value;
			}
		}

		[DataMember(Name = "VolumeRandMax") ]
		public float VolumeRandMax
		{
			get
			{
				return _VolumeRandMax;
			}
			set
			{
				ThrowIfReadOnly();
				_VolumeRandMax = value;
			}
		}

		[DataMember(Name = "Pitch") ]
		public float Pitch
		{
			get
			{
				return _Pitch;
			}
			set
			{
				ThrowIfReadOnly();
				_Pitch = value;
			}
		}

		[DataMember(Name = "PitchRandMin") ]
		public float PitchRandMin
		{
			get
			{
				return _PitchRandMin;
			}
			set
			{
				ThrowIfReadOnly();
				_PitchRandMin = value;
			}
		}

		[DataMember(Name = "PitchRandMax") ]
		public float PitchRandMax
		{
			get
			{
				return _PitchRandMax;
			}
			set
			{
				ThrowIfReadOnly();
				_PitchRandMax = value;
			}
		}

		[DataMember(Name = "Delay") ]
		public float? Delay
		{
			get
			{
				return _Delay;
			}
			set
			{
				ThrowIfReadOnly();
				_Delay = value;
			}
		}

		[DataMember(Name = "FadeIn") ]
		public float? FadeIn
		{
			get
			{
				return _FadeIn;
			}
			set
			{
				ThrowIfReadOnly();
				_FadeIn = value;
			}
		}

		[DataMember(Name = "FadeOut") ]
		public float? FadeOut
		{
			get
			{
				return _FadeOut;
			}
			set
			{
				ThrowIfReadOnly();
				_FadeOut = value;
			}
		}

		internal void Initialize(Func<string, object, global::SoundData.Document> refResolver)
		{
			if (refResolver == null) throw new ArgumentNullException("refResolver");
			ThrowIfReadOnly();
			if (_AudioSourcePrefab != null)
			{
				_AudioSourcePrefab.Resolve(refResolver);
			}
			if (_AudioClips == null) _AudioClips = _AudioClips.EmptyIfNull();
			foreach (var reference in _AudioClips)
			{
				reference.Resolve(refResolver);
			}
		}

		internal void SetLanguage(string language)
		{
		}

		protected internal override void SetReadOnly()
		{
			base.SetReadOnly();
			hashCode = ComputeHashCode();
		}

		public bool Equals(AudioSourceAnimations other)
		{
			return this.Equals((object) other);
		}

		public override bool Equals(object value)
		{
			if (!(value is AudioSourceAnimations))
				return false;
			var other_ = (AudioSourceAnimations)value;
			return this.GetHashCode() == other_.GetHashCode() && AreEquals(this._Id, other_._Id) && AreEquals(this._DisplayName, other_._DisplayName) && AreEquals(this._AudioSourcePrefab, other_._AudioSourcePrefab) && AreEquals(this._AudioClips, other_._AudioClips) && AreEquals(this._MixerGroup, other_._MixerGroup) && AreEquals(this._IsLooped, other_._IsLooped) && AreEquals(this._Volume, other_._Volume) && AreEquals(this._VolumeRandMin, other_._VolumeRandMin) && AreEquals(this._VolumeRandMax, other_._VolumeRandMax) && AreEquals(this._Pitch, other_._Pitch) && AreEquals(this._PitchRandMin, other_._PitchRandMin) && AreEquals(this._PitchRandMax, other_._PitchRandMax) && AreEquals(this._Delay, other_._Delay) && AreEquals(this._FadeIn, other_._FadeIn) && AreEquals(this._FadeOut, other_._FadeOut);
		}

		public override int GetHashCode()
		{
			if (isReadOnly)
			{
				return hashCode;
			}
			return ComputeHashCode();
		}

		public int CompareTo(AudioSourceAnimations other)
		{
			if (other == (object)null)
				return 1;
			return String.Compare(this.Id, other.Id, StringComparison.Ordinal);
		}

		private int ComputeHashCode()
		{
			unchecked
			{
				return this.GetType().Name.GetHashCode() + GetHashCodeFor(this._Id) + GetHashCodeFor(this._DisplayName) + GetHashCodeFor(this._AudioSourcePrefab) + GetHashCodeFor(this._AudioClips) + GetHashCodeFor(this._MixerGroup) + GetHashCodeFor(this._IsLooped) + GetHashCodeFor(this._Volume) + GetHashCodeFor(this._VolumeRandMin) + GetHashCodeFor(this._VolumeRandMax) + GetHashCodeFor(this._Pitch) + GetHashCodeFor(this._PitchRandMin) + GetHashCodeFor(this._PitchRandMax) + GetHashCodeFor(this._Delay) + GetHashCodeFor(this._FadeIn) + GetHashCodeFor(this._FadeOut);
			}
		}

		public override string ToString()
		{
			var sb_ = new StringBuilder();
			sb_.Append("Id: ").Append(this.Id).Append(", ");
			sb_.Append("DisplayName: ").Append(this.DisplayName).Append(", ");
			sb_.Append("AudioSourcePrefab: ").Append(this.AudioSourcePrefab).Append(", ");
			sb_.Append("AudioClips: ").Append(this.AudioClips).Append(", ");
			sb_.Append("MixerGroup: ").Append(this.MixerGroup).Append(", ");
			sb_.Append("IsLooped: ").Append(this.IsLooped).Append(", ");
			sb_.Append("Volume: ").Append(this.Volume).Append(", ");
			sb_.Append("VolumeRandMin: ").Append(this.VolumeRandMin).Append(", ");
			sb_.Append("VolumeRandMax: ").Append(this.VolumeRandMax).Append(", ");
			sb_.Append("Pitch: ").Append(this.Pitch).Append(", ");
			sb_.Append("PitchRandMin: ").Append(this.PitchRandMin).Append(", ");
			sb_.Append("PitchRandMax: ").Append(this.PitchRandMax).Append(", ");
			sb_.Append("Delay: ").Append(this.Delay).Append(", ");
			sb_.Append("FadeIn: ").Append(this.FadeIn).Append(", ");
			sb_.Append("FadeOut: ").Append(this.FadeOut).Append(", ");
			if (sb_.Length > 2)
				sb_.Length = sb_.Length - 2;
			return sb_.ToString();
		}

		public static bool operator == (AudioSourceAnimations value1, AudioSourceAnimations value2)
		{
			return Equals(value1, value2);
		}

		public static bool operator !=(AudioSourceAnimations value1, AudioSourceAnimations value2)
		{
			return !(Equals(value1, value2));
		}

	}
}
