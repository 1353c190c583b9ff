/*
 * Empty marker attribute that can only be placed on classes.
 */
using System;

namespace RelationsInspector.Backend.AutoBackend {
	[AttributeUsage(AttributeTargets.Class)]
	public class AutoBackendAttribute : Attribute {
	}
}
