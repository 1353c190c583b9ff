/*
 * Empty marker attribute for properties and fields; it carries no data.
 */
using System;

namespace RelationsInspector.Backend.AutoBackend {
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
	public class RelatingAttribute : Attribute {
	}
}
