using System;
using System.CodeDom.Compiler;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using Assets.Scripts.Game.Sound;

namespace Assets.Scripts.Game.Sound {
    [GeneratedCode("Charon", "1.0.1.46")]
    [DataContract]
    [Serializable]
    public sealed class GlobalSettings : SoundData.Document, IComparable, IEquatable<GlobalSettings>, IComparable<GlobalSettings> {

        #region Private Data Members

        private Int32 hashCode;
        private String _Id;
        private Single _BattleAudioListenerMinDistance;
        private Single _BattleAudioListenerMaxDistance;
        private Single _BattleAudioListenerStartPositionDelta;
        private Single _BattleAudioListenerRectHeight;
        private Single _BattleAudioListenerRectWidth;

        #endregion

        #region Constructor

        public GlobalSettings() {
        }

        #endregion

        #region Object Equality Methods

        int IComparable.CompareTo(Object obj) {
            return CompareTo(obj as GlobalSettings);
        }

        #endregion

        #region Public Properties

        [DataMember(Name = "Id") ]
        public String Id {
            get { return _Id; }
            set {
                ThrowIfReadOnly();
                _Id = value;
            }
        }

        [DataMember(Name = "BattleAudioListenerMinDistance") ]
        public Single BattleAudioListenerMinDistance {
            get { return _BattleAudioListenerMinDistance; }
            set {
                ThrowIfReadOnly();
                _BattleAudioListenerMinDistance = value;
            }
        }

        [DataMember(Name = "BattleAudioListenerMaxDistance") ]
        public Single BattleAudioListenerMaxDistance {
            get { return _BattleAudioListenerMaxDistance; }
            set {
                ThrowIfReadOnly();
                _BattleAudioListenerMaxDistance = value;
            }
        }

        [DataMember(Name = "BattleAudioListenerStartPositionDelta") ]
        public Single BattleAudioListenerStartPositionDelta {
            get { return _BattleAudioListenerStartPositionDelta; }
            set {
                ThrowIfReadOnly();
                _BattleAudioListenerStartPositionDelta = value;
            }
        }

        [DataMember(Name = "BattleAudioListenerRectHeight") ]
        public Single BattleAudioListenerRectHeight {
            get { return _BattleAudioListenerRectHeight; }
            set {
                ThrowIfReadOnly();
                _BattleAudioListenerRectHeight = value;
            }
        }

        [DataMember(Name = "BattleAudioListenerRectWidth") ]
        public Single BattleAudioListenerRectWidth {
            get { return _BattleAudioListenerRectWidth; }
            set {
                ThrowIfReadOnly();
                _BattleAudioListenerRectWidth = value;
            }
        }

        #endregion

        #region Internal Methods

        internal void Initialize(Func<string, object, SoundData.Document> refResolver) {
            if (refResolver == null) {
                throw new System.ArgumentNullException("refResolver");
            }
            this.ThrowIfReadOnly();
        }

        internal void SetLanguage(String language) { }

        protected internal override void SetReadOnly() {
            base.SetReadOnly();
            hashCode = ComputeHashCode();
        }

        #endregion

        #region IEquatable<GlobalSettings> Members

        public Boolean Equals(GlobalSettings other) {
            return Equals((Object)other);
        }

        #endregion

        #region Object Overrides

        public override Boolean Equals(Object value) {
            if (!(value is GlobalSettings)) return false;
            var rhs = (GlobalSettings)value;
            // Compare all fields for equality.
            return
                GetHashCode() == rhs.GetHashCode()
                && AreEquals(_Id, rhs._Id)
                && AreEquals(_BattleAudioListenerMinDistance, rhs._BattleAudioListenerMinDistance)
                && AreEquals(_BattleAudioListenerMaxDistance, rhs._BattleAudioListenerMaxDistance)
                && AreEquals(_BattleAudioListenerStartPositionDelta, rhs._BattleAudioListenerStartPositionDelta)
                && AreEquals(_BattleAudioListenerRectHeight, rhs._BattleAudioListenerRectHeight)
                && AreEquals(_BattleAudioListenerRectWidth, rhs._BattleAudioListenerRectWidth)
            ;
        }

        public override Int32 GetHashCode() { return isReadOnly ? hashCode : ComputeHashCode(); }

        // Less efficient version for mutable objects.
        private Int32 ComputeHashCode() {
            return GetType().Name.GetHashCode()
                + GetHashCodeFor(_Id)
                + GetHashCodeFor(_BattleAudioListenerMinDistance)
                + GetHashCodeFor(_BattleAudioListenerMaxDistance)
                + GetHashCodeFor(_BattleAudioListenerStartPositionDelta)
                + GetHashCodeFor(_BattleAudioListenerRectHeight)
                + GetHashCodeFor(_BattleAudioListenerRectWidth);
        }

        public override String ToString() {
            var result = new StringBuilder();
            result.Append("Id: ").Append(Id).Append(", ");
            result.Append("BattleAudioListenerMinDistance: ").Append(BattleAudioListenerMinDistance).Append(", ");
            result.Append("BattleAudioListenerMaxDistance: ").Append(BattleAudioListenerMaxDistance).Append(", ");
            result.Append("BattleAudioListenerStartPositionDelta: ").Append(BattleAudioListenerStartPositionDelta).Append(", ");
            result.Append("BattleAudioListenerRectHeight: ").Append(BattleAudioListenerRectHeight).Append(", ");
            result.Append("BattleAudioListenerRectWidth: ").Append(BattleAudioListenerRectWidth).Append(", ");
            if (result.Length > 2) result.Length -= 2;

            return result.ToString();
        }

        #endregion

        #region Operators
        public static bool operator ==(GlobalSettings value1, GlobalSettings value2) { return Object.Equals(value1, value2); }

        public static bool operator !=(GlobalSettings value1, GlobalSettings value2) { return !Object.Equals(value1, value2); }
        #endregion

        #region CompareTo Support
        public int CompareTo(GlobalSettings other) {
            if (other == null)return 1;
            return String.Compare(Id, other.Id, StringComparison.Ordinal);
        }
        #endregion
    }
}
