using System.Runtime.Serialization;
using Assets.Scripts.Game.UI.Helpers;
using static SoundData;
using UnityEngine;

namespace Assets.Scripts.Game.Sound
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Charon", "1.0.1.46")]
	[DataContract()]
	public sealed class AudioSourcePrefabAmbient : Document, IAudioSourcePrefab, System.IComparable, System.IEquatable<AudioSourcePrefabAmbient>, System.IComparable<AudioSourcePrefabAmbient>
	{
		int System.IComparable.CompareTo(object obj) {return this.CompareTo(obj as AudioSourcePrefabAmbient); }
		public GameObject Instantiate()
		{
			var prefab = SoundResourcesHelper.Load<GameObject>(Id);
			return prefab == null ? null : Object.Instantiate(prefab);
		}
		[DataMember(Name = "Id")] 
		public string Id {
			get { return _Id; }
			set { ThrowIfReadOnly(); _Id= value; }
		} 
		private string _Id;
		[DataMember(Name = "Name")] 
		public string Name {
			get { return _Name; }
			set { ThrowIfReadOnly(); _Name= value; }
		} 
		private string _Name;
		internal void Initialize(System.Func<string, object, Document> refResolver) {
			if (refResolver == null) throw new System.ArgumentNullException("refResolver");
			ThrowIfReadOnly();
		}
		internal void SetLanguage(string language) {
		}
		protected internal override void SetReadOnly() {
			base.SetReadOnly();
			this.hashCode = this.ComputeHashCode();
		}
		public bool Equals(AudioSourcePrefabAmbient other) { return this.Equals((object)other); }
		public override bool Equals(object value) {
			if (!(value is AudioSourcePrefabAmbient))
				return false;
			var other = (AudioSourcePrefabAmbient)value;
			return
				this.GetHashCode() == other.GetHashCode() &&
				AreEquals<string>(this._Id, other._Id) &&
				AreEquals<string>(this._Name, other._Name) &&
				true;
		}
		public override int GetHashCode() {
			if (isReadOnly)
				return this.hashCode;
			return this.ComputeHashCode();
		}
		public int CompareTo(AudioSourcePrefabAmbient other) {
			if (other == null) return 1;
			return string.Compare(this.Id, other.Id, System.StringComparison.Ordinal);
		}
		
		private int ComputeHashCode() {
			unchecked {
				return 
					this.GetType().Name.GetHashCode() +
					GetHashCodeFor<string>(this._Id) +
					GetHashCodeFor<string>(this._Name) +
					0;
			}
		}
		public override string ToString() {
			var sb = new System.Text.StringBuilder();
			sb.Append("Id: ").Append(Id).Append(", ");
			sb.Append("Name: ").Append(Name).Append(", ");
			if (sb.Length > 2) sb.Length -= 2;
			return sb.ToString();
		}
		public static bool operator == (AudioSourcePrefabAmbient value1, AudioSourcePrefabAmbient value2) { return object.Equals(value1, value2); }
		public static bool operator != (AudioSourcePrefabAmbient value1, AudioSourcePrefabAmbient value2) { return !object.Equals(value1, value2); }
		private int hashCode;
	};
}
