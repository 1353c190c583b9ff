/*
 * Empty marker attribute allowed on properties and fields only.
 */
using System;

namespace RelationsInspector.Backend.AutoBackend {
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
	public class RelatedAttribute : Attribute {
	}
}
