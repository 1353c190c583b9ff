/*
 * A linked identity chain. Each node has a type, an optional id and template id, and a parent, so
 * a source such as an ability can be traced back through weapon and provider nodes.
 */
using System;

namespace Evrino.MadDogs.Game.Components.Tactical
{
	public sealed class Identity : IEquatable<Identity>
	{
		public Identity()
		{
		}

		public Identity(IdentityType type, string id, string templateId, Identity parent)
		{
			this.Type = type;
			this.Id = id;
			this.TemplateId = templateId;
			this.Parent = parent;
		}

		public static Identity World
		{
			get { return new Identity(IdentityType.World, null, null, null); }
		}

		public IdentityType Type { get; set; }
		public string Id { get; set; }
		public string TemplateId { get; set; }
		public Identity Parent { get; set; }

		/// <summary>
		/// Returns the nearest node of the given type, starting with this node and walking up
		/// through the parents.
		/// </summary>
		public Identity FirstOrDefault(IdentityType type)
		{
			for (var identity = this; identity != null; identity = identity.Parent)
			{
				if (identity.Type == type) return identity;
			}
			return null;
		}

		/// <summary>
		/// Walks the whole chain and keeps the last match, so it returns the outermost ancestor of
		/// that type.
		/// </summary>
		public Identity LastOrDefault(IdentityType type)
		{
			Identity result = null;
			for (var identity = this; identity != null; identity = identity.Parent)
			{
				if (identity.Type == type) result = identity;
			}
			return result;
		}

		public bool Equals(Identity other)
		{
			// Equality compares every node up the parent chain, so two chains are equal only if
			// they match all the way to the root. World creates a new instance on each call, but
			// those instances compare equal.
			return other != null && this.Type == other.Type && this.Id == other.Id && this.TemplateId == other.TemplateId && Equals(this.Parent, other.Parent);
		}

		public override bool Equals(object obj)
		{
			return this.Equals(obj as Identity);
		}

		public override int GetHashCode()
		{
			unchecked
			{
				var hash = (int)this.Type;
				hash = hash * 397 ^ (this.Id != null ? this.Id.GetHashCode() : 0);
				hash = hash * 397 ^ (this.TemplateId != null ? this.TemplateId.GetHashCode() : 0);
				return hash * 397 ^ (this.Parent != null ? this.Parent.GetHashCode() : 0);
			}
		}

		public override string ToString()
		{
			var text = this.Type + (this.Id != null ? "#" + this.Id : string.Empty) + (this.TemplateId != null ? "(" + this.TemplateId + ")" : string.Empty);
			// Parents are appended after " < ", for example AbilityTemplate(shot) <
			// WeaponTemplate(rifle).
			return this.Parent != null ? text + " < " + this.Parent : text;
		}
	}
}
