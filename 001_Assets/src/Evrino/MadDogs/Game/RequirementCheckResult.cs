/*
 * Record of one requirement check: the method invoked, its argument and its outcome, where a null
 * outcome means unknown.
 */
using System.Reflection;

namespace Evrino.MadDogs.Game
{
	public struct RequirementCheckResult
	{
		public RequirementCheckResult(MethodInfo checkMethod, object argument, bool? result) : this()
		{
			this.CheckMethod = checkMethod;
			this.Argument = argument;
			this.Result = result;
		}

		public MethodInfo CheckMethod { get; private set; }
		public object Argument { get; private set; }
		public bool? Result { get; private set; }

		public override string ToString()
		{
			// For example, a method named HasLevel with argument 5 and no result prints
			// "HasLevel(5) = unknown".
			return string.Format("{0}({1}) = {2}", this.CheckMethod.Name, this.Argument, this.Result.HasValue ? this.Result.Value.ToString() : "unknown");
		}
	}
}
