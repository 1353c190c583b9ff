/*
 * A serializable reference by id to another sound document of type T. Only the id is stored, and
 * Resolve later finds the target through a resolver callback that takes the type name and the id.
 * Reading Target before a successful Resolve throws, and equality and hashing use the id alone,
 * compared ordinally.
 */
using System;
using System.Runtime.Serialization;

public partial class SoundData
{
    [DataContract]
    public sealed class Reference<T> where T : Document
    {
        private T target;

        public Reference(string id)
        {
            if (id == null) throw new ArgumentNullException("id");
            this.Id = id;
        }

        [DataMember(Name = "Id")]
        public string Id { get; private set; }

        internal T Target
        {
            get
            {
                if (this.target == null) throw new InvalidOperationException("The reference to " + typeof(T).Name + " '" + this.Id + "' is not resolved.");
                return this.target;
            }
        }

        public void Resolve(Func<string, object, Document> refResolver)
        {
            if (refResolver == null) throw new ArgumentNullException("refResolver");

            // The resolver may return a document of another type; the as-cast turns that into
            // null, which fails the same way as a missing id.
            var found = refResolver(typeof(T).Name, this.Id) as T;
            if (found == null) throw new InvalidOperationException("Unable to resolve the reference to " + typeof(T).Name + " '" + this.Id + "'.");
            this.target = found;
        }

        public override bool Equals(object obj)
        {
            var other = obj as Reference<T>;
            return other != null && string.Equals(this.Id, other.Id, StringComparison.Ordinal);
        }

        public override int GetHashCode()
        {
            return this.Id.GetHashCode();
        }

        public override string ToString()
        {
            return this.Id;
        }
    }
}
