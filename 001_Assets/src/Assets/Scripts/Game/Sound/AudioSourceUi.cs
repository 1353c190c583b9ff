using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using static SoundData;

namespace Assets.Scripts.Game.Sound
{
    /// <summary>
    /// Data type that represents the document 'AudioSource' for the user interface.
    /// </summary>
	[GeneratedCode("Charon", "1.0.1.46")]
	[DataContract]
	public sealed class AudioSourceUi : Document, IAudioSource, IComparable, IEquatable<AudioSourceUi>, IComparable<AudioSourceUi>
	{
		#region Fields

		private int hashCode;

		#region Field "Id"

		private string _Id;

		#endregion

		#region Field "DisplayName"

		private string _DisplayName;

		#endregion

		#region Field "AudioSourcePrefab"

		private Reference<AudioSourcePrefabUi> _AudioSourcePrefab;
		private AudioSourcePrefabUi _AudioSourcePrefab_Dereferenced;
		private Boolean _AudioSourcePrefab_Dereferenced_IsSet;

		#endregion

		#region Field "AudioClips"

		private ReadOnlyList<Reference<AudioClipUi>> _AudioClips;
		private ReadOnlyList<AudioClipUi> _AudioClips_Dereferenced;
		private Boolean _AudioClips_Dereferenced_IsSet;

		#endregion

		#region Field "MixerGroup"

		private string _MixerGroup;

		#endregion

		#region Field "IsLooped"

		private Boolean _IsLooped;

		#endregion

		#region Field "Volume"

		private Single _Volume;

		#endregion

		#region Field "VolumeRandMin"

		private Single _VolumeRandMin;

		#endregion

		#region Field "VolumeRandMax"

		private Single _VolumeRandMax;

		#endregion

		#region Field "Pitch"

		private Single _Pitch;

		#endregion

		#region Field "PitchRandMin"

		private Single _PitchRandMin;

		#endregion

		#region Field "PitchRandMax"

		private Single _PitchRandMax;

		#endregion

		#region Field "Delay"

		private Nullable<Single> _Delay;

		#endregion

		#region Field "FadeIn"

		private Nullable<Single> _FadeIn;

		#endregion

		#region Field "FadeOut"

		private Nullable<Single> _FadeOut;

		#endregion

		#region Field "SoundEventId"

		public string SoundEventId { get; set; }

		#endregion

		#endregion

		#region Properties
		#region Property "Prefab"

		public IAudioSourcePrefab Prefab => this.AudioSourcePrefab;

		#endregion

		#region Property "Clips"

		public List<IAudioClip> Clips => AudioClips.Cast<IAudioClip>().ToList();

		#endregion

		#region Property "RandomClip"

		public IAudioClip RandomClip => AudioClips[UnityEngine.Random.Range(0, AudioClips.Count)];

		#endregion

		#region Property "Id"

		/// <summary>
		/// <para>The identifier of the document.</para>
		/// <para>Unique among all documents in the store.</para>
		/// </summary>
		[DataMember(Name = "Id")]
		public string Id
		{
			get { return _Id; }
			set
			{
				this.ThrowIfReadOnly();
				_Id = value;
			}
		}

		#endregion

		#region Property "DisplayName"

		/// <summary>
		/// <para>The human-readable name of the document.</para>
		/// <para>Note: The display name has to be unique regarding the parent container.</para>
		/// </summary>
		[DataMember(Name = "DisplayName")]
		public string DisplayName
		{
			get { return _DisplayName; }
			set
			{
				this.ThrowIfReadOnly();
				_DisplayName = value;
			}
		}

		#endregion

		#region Property "AudioSourcePrefab"

		/// <summary>
		/// <para>A reference to the instance configuration for the prefab constructed by this audio source.</para>
		/// </summary>
		[DataMember(Name = "AudioSourcePrefab")]
		public Reference<AudioSourcePrefabUi> AudioSourcePrefab_Reference
		{
			get { return _AudioSourcePrefab; }
			set
			{
				this.ThrowIfReadOnly();
				_AudioSourcePrefab = value;
			}
		}

		/// <summary>
		/// <para>A reference to the instance configuration for the prefab constructed by this audio source.</para>
		/// </summary>
		public AudioSourcePrefabUi AudioSourcePrefab
		{
			get
			{
				AudioSourcePrefabUi result;
				if (isReadOnly && _AudioSourcePrefab_Dereferenced_IsSet)
				{
					result = _AudioSourcePrefab_Dereferenced;
				}
				else if (isReadOnly)
				{
					result = _AudioSourcePrefab_Dereferenced = this._AudioSourcePrefab.Dereference<AudioSourcePrefabUi>();
					_AudioSourcePrefab_Dereferenced_IsSet = true;
				}
				else
				{
					result = this._AudioSourcePrefab.Dereference<AudioSourcePrefabUi>();
				}
				return result;
			}
		}

		#endregion

		#region Property "AudioClips"

		/// <summary>
		/// <para>Possible audioclip configurations.</para>
		/// </summary>
		[DataMember(Name = "AudioClips")]
		public ReadOnlyList<Reference<AudioClipUi>> AudioClips_Reference
		{
			get { return _AudioClips; }
			set
			{
				this.ThrowIfReadOnly();
				_AudioClips = value;
			}
		}

		/// <summary>
		/// <para>Possible audioclip configurations.</para>
		/// </summary>
		public ReadOnlyList<AudioClipUi> AudioClips
		{
			get
			{
				ReadOnlyList<AudioClipUi> result;
				if (isReadOnly && _AudioClips_Dereferenced_IsSet)
				{
					result = _AudioClips_Dereferenced;
				}
				else if (isReadOnly)
				{
					result = _AudioClips_Dereferenced = this._AudioClips.Dereference<AudioClipUi>();
					_AudioClips_Dereferenced_IsSet = true;
				}
				else
				{
					result = this._AudioClips.Dereference<AudioClipUi>();
				}
				return result;
			}
		}

		#endregion

		#region Property "MixerGroup"

		/// <summary>
		/// <para>The mixer group to which the sources created from this audio source should be routed to. Leave empty or set to null to use the default mixer group of the audio source prefab or none.</para>
		/// </summary>
		[DataMember(Name = "MixerGroup")]
		public string MixerGroup
		{
			get { return _MixerGroup; }
			set
			{
				this.ThrowIfReadOnly();
				_MixerGroup = value;
			}
		}

		#endregion

		#region Property "IsLooped"

		[DataMember(Name = "IsLooped")]
		public Boolean IsLooped
		{
			get { return _IsLooped; }
			set
			{
				this.ThrowIfReadOnly();
				_IsLooped = value;
			}
		}

		#endregion

		#region Property "Volume"

		/// <summary>
		/// <para>The relative volume of the audio source.</para>
		/// </summary>
		[DataMember(Name = "Volume")]
		public Single Volume
		{
			get { return _Volume; }
			set
			{
				this.ThrowIfReadOnly();
				_Volume = value;
			}
		}

		#endregion

		#region Property "VolumeRandMin"

		/// <summary>
		/// <para>Random percentage lower bound for the volume. The random value is always added to the specified Volume.</para>
		/// </summary>
		/// <remarks>
		/// 	<para>min | max: 0 | 1</para>
		/// </remarks>
		[DataMember(Name = "VolumeRandMin")]
		public Single VolumeRandMin
		{
			get { return _VolumeRandMin; }
			set
			{
				this.ThrowIfReadOnly();
				_VolumeRandMin = value;
			}
		}

		#endregion

		#region Property "VolumeRandMax"

		/// <summary>
		/// <para>Random percentage upper bound for the volume. The random value is always added to the specified Volume.</para>
		/// </summary>
		/// <remarks>
		/// 	<para>min | max: 0 | 1</para>
		/// </remarks>
		[DataMember(Name = "VolumeRandMax")]
		public Single VolumeRandMax
		{
			get { return _VolumeRandMax; }
			set
			{
				this.ThrowIfReadOnly();
				_VolumeRandMax = value;
			}
		}

		#endregion

		#region Property "Pitch"

		/// <summary>
		/// <para>The relative pitch of the audio source.</para>
		/// </summary>
		/// <remarks>
		/// 	<para>min: -3</para>
		/// </remarks>
		[DataMember(Name = "Pitch")]
		public Single Pitch
		{
			get { return _Pitch; }
			set
			{
				this.ThrowIfReadOnly();
				_Pitch = value;
			}
		}

		#endregion

		#region Property "PitchRandMin"

		/// <summary>
		/// <para>Random pitch lower bound. The random value is always added to the specified pitch.</para>
		/// </summary>
		[DataMember(Name = "PitchRandMin")]
		public Single PitchRandMin
		{
			get { return _PitchRandMin; }
			set
			{
				this.ThrowIfReadOnly();
				_PitchRandMin = value;
			}
		}

		#endregion

		#region Property "PitchRandMax"

		/// <summary>
		/// <para>Random pitch upper bound. The random value is always added to the specified pitch.</para>
		/// </summary>
		[DataMember(Name = "PitchRandMax")]
		public Single PitchRandMax
		{
			get { return _PitchRandMax; }
			set
			{
				this.ThrowIfReadOnly();
				_PitchRandMax = value;
			}
		}

		#endregion

		#region Property "Delay"

		/// <summary>
		/// <para>Delay in seconds until the audio is played.</para>
		/// </summary>
		/// <remarks>
		/// 	<para>min: 0</para>
		/// </remarks>
		[DataMember(Name = "Delay")]
		public Nullable<Single> Delay
		{
			get { return _Delay; }
			set
			{
				this.ThrowIfReadOnly();
				_Delay = value;
			}
		}

		#endregion

		#region Property "FadeIn"

		/// <summary>
		/// <para>Fade interval in seconds for the playback start.</para>
		/// </summary>
		[DataMember(Name = "FadeIn")]
		public Nullable<Single> FadeIn
		{
			get { return _FadeIn; }
			set
			{
				this.ThrowIfReadOnly();
				_FadeIn = value;
			}
		}

		#endregion

		#region Property "FadeOut"

		/// <summary>
		/// <para>Fade interval in seconds for the playback end.</para>
		/// </summary>
		[DataMember(Name = "FadeOut")]
		public Nullable<Single> FadeOut
		{
			get { return _FadeOut; }
			set
			{
				this.ThrowIfReadOnly();
				_FadeOut = value;
			}
		}

		#endregion
		#endregion

		#region Methods

		#region Method Initialize

		/// <summary>
		/// Initializes references and configures document.
		/// </summary>
		/// <param name="refResolver">Function <![CDATA[Func<string, object, Document>]]> for resolution of foreign and internal references.</param>
		/// <exception cref="System.ArgumentNullException">
		/// The value of <paramref name="refResolver"/> is <c>null</c>.</exception>
		/// <exception cref="DocumentException">Unable to resolve some reference.</exception>
		internal void Initialize(Func<string, object, Document> refResolver)
		{
			if (refResolver == null) { throw new ArgumentNullException("refResolver"); }
			ThrowIfReadOnly();
			if (_AudioSourcePrefab != null) { _AudioSourcePrefab.Resolve(refResolver); }

			if (_AudioClips == null) { _AudioClips = _AudioClips.EmptyIfNull(); }
			foreach (var _ in _AudioClips)
			{
				_.Resolve(refResolver);
			}
		}

		#endregion

		#region Method SetLanguage

		/// <summary>
		/// Selects language sensitive properties for the specified language.
		/// </summary>
		/// <param name="language"></param>
		internal void SetLanguage(String language) { }

		#endregion

		#region Method SetReadOnly

		/// <summary>
		/// Sets the whole object graph of this document into read-only mode.
		/// Read-only documents would speed up the equals and hash code computation.
		/// It can't be changed back.
		/// </summary>
		protected internal override void SetReadOnly()
		{
			base.SetReadOnly();
			hashCode = ComputeHashCode();
		}

		#endregion

		#region Method Equals

		/// <summary>
		/// Determines whether an instance of this type is equal to another object.
		/// </summary>
		/// <param name="other">The other instance. It may be null.</param>
		/// <returns><c>true</c> if <paramref name="other"/> and this instance are the same instance; otherwise, returns <c>false</c>.</returns>
		public Boolean Equals(AudioSourceUi other)
		{
			return Equals((Object)other);
		}

		/// <summary>
		/// Determines whether an instance of this type is equal to another object.
		/// </summary>
		/// <param name="value">The other instance. It may be null.</param>
		/// <returns>
		/// 	<c>true</c> if <paramref name="value"/> and this instance are the same instance or if both are equal to each other, false otherwise.
		/// </returns>
		public override Boolean Equals(Object value)
		{
			if (!(value is AudioSourceUi)) { return false; }
			var other = (AudioSourceUi)value;
			return
				GetHashCode() == other.GetHashCode()
                && AreEquals(_Id, other._Id)
                && AreEquals(_DisplayName, other._DisplayName)
                && AreEquals(_AudioSourcePrefab, other._AudioSourcePrefab)
                && AreEquals(_AudioClips, other._AudioClips)
                && AreEquals(_MixerGroup, other._MixerGroup)
                && AreEquals(_IsLooped, other._IsLooped)
                && AreEquals(_Volume, other._Volume)
                && AreEquals(_VolumeRandMin, other._VolumeRandMin)
                && AreEquals(_VolumeRandMax, other._VolumeRandMax)
                && AreEquals(_Pitch, other._Pitch)
                && AreEquals(_PitchRandMin, other._PitchRandMin)
                && AreEquals(_PitchRandMax, other._PitchRandMax)
                && AreEquals(_Delay, other._Delay)
                && AreEquals(_FadeIn, other._FadeIn)
                && AreEquals(_FadeOut, other._FadeOut)
                ;
		}

		#endregion

		#region Method GetHashCode

		/// <summary>
		/// Gets the hash code for this instance.
		/// </summary>
		public override int GetHashCode()
		{
			// If object is in the read-only mode, it's possible to use the cached hash code.
			return isReadOnly ? hashCode : ComputeHashCode();
		}

		#endregion

		#region Method CompareTo

		/// <summary>
		/// Compares the current object with another object of the same type.
		/// </summary>
		/// <param name="other">An object to compare with this object.</param>
		/// <returns>
		/// 	<para>A value that indicates the relative order of the objects being compared.</para>
		/// 	<para>The return value has the following meanings:</para>
		/// 	<list type="bullet">
		/// 		<item><description>Less than zero: This object is less than the other parameter.</description></item>
		///			<item><description>Zero: This object is equal to other.</description></item>
		///			<item><description>Greater than zero: This object is greater than other.</description></item>
		/// 	</list>
		/// </returns>
		int IComparable.CompareTo(Object obj)
		{
			return CompareTo(obj as AudioSourceUi);
		}

		/// <summary>
		/// Compares the current object with another object of the same type.
		/// </summary>
		/// <param name="other">An object to compare with this object.</param>
		/// <returns>
		/// 	<para>A value that indicates the relative order of the objects being compared.</para>
		/// 	<para>The return value has the following meanings:</para>
		/// 	<list type="bullet">
		/// 		<item><description>Less than zero: This object is less than the other parameter.</description></item>
		///			<item><description>Zero: This object is equal to other.</description></item>
		///			<item><description>Greater than zero: This object is greater than other.</description></item>
		/// 	</list>
		/// </returns>
		public Int32 CompareTo(AudioSourceUi other)
		{
			if (other == null) { return 1; }
			return String.Compare(Id, other.Id, StringComparison.Ordinal);
		}

		#endregion

		#region Method ComputeHashCode

		/// <summary>
		/// Computes the hash code for this object.
		/// </summary>
		/// <returns>The computed hash code.</returns>
		private Int32 ComputeHashCode()
		{
			return GetType().Name.GetHashCode()
			+ GetHashCodeFor(_Id)
			+ GetHashCodeFor(_DisplayName)
			+ GetHashCodeFor(_AudioSourcePrefab)
			+ GetHashCodeFor(_AudioClips)
			+ GetHashCodeFor(_MixerGroup)
			+ GetHashCodeFor(_IsLooped)
			+ GetHashCodeFor(_Volume)
			+ GetHashCodeFor(_VolumeRandMin)
			+ GetHashCodeFor(_VolumeRandMax)
			+ GetHashCodeFor(_Pitch)
			+ GetHashCodeFor(_PitchRandMin)
			+ GetHashCodeFor(_PitchRandMax)
			+ GetHashCodeFor(_Delay)
			+ GetHashCodeFor(_FadeIn)
			+ GetHashCodeFor(_FadeOut);
		}

		#endregion

		#region Method ToString

		/// <summary>
		/// Returns a <see cref="System.String"/> that represents this instance.
		/// </summary>
		/// <returns>
		/// A <see cref="System.String"/> that represents this instance.
		/// </returns>
		public override String ToString()
		{
			var builder = new StringBuilder();
			builder.Append("Id: ").Append(Id).Append(", ");
            builder.Append("DisplayName: ").Append(DisplayName).Append(", ");
            builder.Append("AudioSourcePrefab: ").Append(AudioSourcePrefab).Append(", ");
            builder.Append("AudioClips: ").Append(AudioClips).Append(", ");
            builder.Append("MixerGroup: ").Append(MixerGroup).Append(", ");
            builder.Append("IsLooped: ").Append(IsLooped).Append(", ");
            builder.Append("Volume: ").Append(Volume).Append(", ");
            builder.Append("VolumeRandMin: ").Append(VolumeRandMin).Append(", ");
            builder.Append("VolumeRandMax: ").Append(VolumeRandMax).Append(", ");
            builder.Append("Pitch: ").Append(Pitch).Append(", ");
            builder.Append("PitchRandMin: ").Append(PitchRandMin).Append(", ");
            builder.Append("PitchRandMax: ").Append(PitchRandMax).Append(", ");
            builder.Append("Delay: ").Append(Delay).Append(", ");
            builder.Append("FadeIn: ").Append(FadeIn).Append(", ");
            builder.Append("FadeOut: ").Append(FadeOut).Append(", ");

			var length = builder.Length;
			if (length > 2) { builder.Length = length - 2; }
			return builder.ToString();
		}

		#endregion

		#region Method Operator Equality

		/// <summary>
		/// Returns a value indicating whether two instances of <see cref="AudioSourceUi"/> are equal.
		/// </summary>
		/// <param name="value1">The first value to compare.</param>
		/// <param name="value2">The second value to compare.</param>
		/// <returns>
		/// <c>true</c> if the <paramref name="value1"/> and <paramref name="value2"/> parameters have the same value; otherwise, <c>false</c>.
		/// </returns>
		public static Boolean operator ==(AudioSourceUi value1, AudioSourceUi value2)
		{
			return Object.Equals(value1, value2);
		}

		/// <summary>
		/// Returns a value indicating whether two instances of <see cref="AudioSourceUi"/> are not equal.
		/// </summary>
		/// <param name="value1">The first value to compare.</param>
		/// <param name="value2">The second value to compare.</param>
		/// <returns>
		/// <c>true</c> if the <paramref name="value1"/> and <paramref name="value2"/> parameters do not have the same value; otherwise, <c>false</c>.
		/// </returns>
		public static Boolean operator !=(AudioSourceUi value1, AudioSourceUi value2)
		{
			return !Object.Equals(value1, value2);
		}

		#endregion
		#endregion
	}
}
