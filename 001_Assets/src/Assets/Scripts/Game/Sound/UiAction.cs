using System;
using System.CodeDom.Compiler;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using Assets.Scripts.Game.Sound;

namespace Assets.Scripts.Game.Sound {
    [DataContract]
    [Serializable]
    [GeneratedCode("Charon", "1.0.1.46")]
    public sealed class UiAction : SoundData.Document, IComparable, IEquatable<UiAction>, IComparable<UiAction> {

        #region Private Data Members

        private Int32 hashCode;
        private String _Id;
        private String _Comment;
        private SoundData.Reference<Assets.Scripts.Game.Sound.Ui> _SoundSource;
        private Assets.Scripts.Game.Sound.Ui _SoundSource_Dereferenced;
        private Boolean _SoundSource_Dereferenced_IsSet;

        #endregion

        #region Constructor

        public UiAction() {
            // Set members to their default values.
        }

        #endregion

        #region Object Equality Methods

        int IComparable.CompareTo(Object obj) {
            return CompareTo(obj as UiAction);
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

        [DataMember(Name = "Comment") ]
        public String Comment {
            get { return _Comment; }
            set {
                ThrowIfReadOnly();
                _Comment = value;
            }
        }

        [DataMember(Name = "SoundSource") ]
        public SoundData.Reference<Assets.Scripts.Game.Sound.Ui> SoundSource_Reference {
            get { return _SoundSource; }
            set {
                ThrowIfReadOnly();
                _SoundSource = value;
            }
        }

        public Assets.Scripts.Game.Sound.Ui SoundSource {
            get {
                Assets.Scripts.Game.Sound.Ui result = null;
                if (isReadOnly && _SoundSource_Dereferenced_IsSet)
                    result = _SoundSource_Dereferenced;
                else {
                    // Lazy initialization.
                    if (isReadOnly) {
                        result = _SoundSource_Dereferenced = SoundDataExtensions.Dereference<Assets.Scripts.Game.Sound.Ui>(_SoundSource);
                        _SoundSource_Dereferenced_IsSet = true;
                    }
                    else
                        result = SoundDataExtensions.Dereference<Assets.Scripts.Game.Sound.Ui>(_SoundSource);
                }
                return result;
            }
        }

        #endregion

        #region Internal Methods

        internal void Initialize(Func<string, object, SoundData.Document> refResolver) {
            if (refResolver == null) {
                throw new System.ArgumentNullException("refResolver");
            }
            this.ThrowIfReadOnly();
            if (this._SoundSource != null) {
                this._SoundSource.Resolve(refResolver);
            }
        }

        internal void SetLanguage(String language) { }

        protected internal override void SetReadOnly() {
            base.SetReadOnly();
            hashCode = ComputeHashCode();
        }

        #endregion

        #region IEquatable<UiAction> Members

        public Boolean Equals(UiAction other) {
            return Equals((Object)other);
        }

        #endregion

        #region Object Overrides

        public override Boolean Equals(Object value) {
            if (!(value is UiAction)) return false;
            var rhs = (UiAction)value;
            // Compare all fields for equality.
            return
                GetHashCode() == rhs.GetHashCode()
                && AreEquals(_Id, rhs._Id)
                && AreEquals(_Comment, rhs._Comment)
                && AreEquals(_SoundSource, rhs._SoundSource)
            ;
        }

        public override Int32 GetHashCode() { return isReadOnly ? hashCode : ComputeHashCode(); }

        // Less efficient version for mutable objects.
        private Int32 ComputeHashCode() {
            return GetType().Name.GetHashCode()
                + GetHashCodeFor(_Id)
                + GetHashCodeFor(_Comment)
                + GetHashCodeFor(_SoundSource);
        }

        public override String ToString() {
            var result = new StringBuilder();
            result.Append("Id: ").Append(Id).Append(", ");
            result.Append("Comment: ").Append(Comment).Append(", ");
            result.Append("SoundSource: ").Append(SoundSource).Append(", ");
            if (result.Length > 2) result.Length -= 2;

            return result.ToString();
        }

        #endregion

        #region Operators

        public static bool operator ==(UiAction value1, UiAction value2) { return Object.Equals(value1, value2); }

        public static bool operator !=(UiAction value1, UiAction value2) { return !Object.Equals(value1, value2); }

        #endregion

        #region CompareTo Support

        public int CompareTo(UiAction other) {
            if (other == null)return 1;
            return String.Compare(Id, other.Id, StringComparison.Ordinal);
        }

        #endregion
    }
}
