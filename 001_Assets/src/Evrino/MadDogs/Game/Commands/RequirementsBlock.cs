/*
 * Holds an ordered list of requirements, each a check function over a service provider plus the
 * method and argument kept for reporting. The Add overloads together with IEnumerable allow
 * collection-initializer syntax. CheckFast stops at the first requirement that does not return
 * true, while Check reports failures lazily, counting null as a failure. The shared Empty instance
 * refuses any change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Evrino.MadDogs.Game.Commands
{
	public sealed class RequirementsBlock : IRequirementChecker, IEnumerable<RequirementsBlock.Requirement>
	{
		public static readonly RequirementsBlock Empty = new RequirementsBlock();

		private readonly List<Requirement> requirements = new List<Requirement>();

		public int Count
		{
			get { return this.requirements.Count; }
		}

		public void Add(Func<IServiceProvider, bool?> check)
		{
			if (check == null) throw new ArgumentNullException("check");

			this.AddRequirement(new Requirement(check.Method, null, check));
		}

		public void Add<T>(Func<IServiceProvider, T, bool?> check, T argument)
		{
			if (check == null) throw new ArgumentNullException("check");

			// The argument is captured in a closure so that evaluation needs only services; it is
			// also stored for failure reports.
			this.AddRequirement(new Requirement(check.Method, argument, services => check(services, argument)));
		}

		public void Add<T1, T2>(Func<IServiceProvider, T1, T2, bool?> check, T1 argument1, T2 argument2)
		{
			if (check == null) throw new ArgumentNullException("check");

			// Both arguments are stored together as a two-element array for reporting.
			this.AddRequirement(new Requirement(check.Method, new object[] { argument1, argument2 }, services => check(services, argument1, argument2)));
		}

		public void Add(RequirementsBlock block)
		{
			if (block == null) throw new ArgumentNullException("block");

			// Copies the other block's requirement objects; requirements added later to either
			// block are not shared.
			foreach (var requirement in block.requirements)
				this.AddRequirement(requirement);
		}

		public bool CheckFast(IServiceProvider services)
		{
			if (services == null) throw new ArgumentNullException("services");

			for (var i = 0; i < this.requirements.Count; i++)
			{
				// null and false both fail, so a check that returns null blocks execution.
				if (this.requirements[i].Evaluate(services) != true) return false;
			}
			return true;
		}

		public IEnumerable<RequirementCheckResult> Check(IServiceProvider services, bool onlyFirstFailure = false)
		{
			if (services == null) throw new ArgumentNullException("services");

			// The services argument is validated immediately, but the checks themselves run only
			// as the result is enumerated.
			return this.CheckIterator(services, onlyFirstFailure);
		}

		private IEnumerable<RequirementCheckResult> CheckIterator(IServiceProvider services, bool onlyFirstFailure)
		{
			foreach (var requirement in this.requirements)
			{
				var result = requirement.Evaluate(services);
				if (result == true) continue;

				yield return new RequirementCheckResult(requirement.Method, requirement.Argument, result);
				if (onlyFirstFailure) yield break;
			}
		}

		private void AddRequirement(Requirement requirement)
		{
			// Guards the shared Empty instance, since a change to it would reach every user of it.
			if (this == Empty) throw new InvalidOperationException("The empty requirements block can't be changed.");

			this.requirements.Add(requirement);
		}

		public IEnumerator<Requirement> GetEnumerator()
		{
			return this.requirements.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		public override string ToString()
		{
			return string.Join(", ", this.requirements.Select(r => r.ToString()).ToArray());
		}

		public sealed class Requirement
		{
			private readonly Func<IServiceProvider, bool?> evaluate;

			internal Requirement(MethodInfo method, object argument, Func<IServiceProvider, bool?> evaluate)
			{
				this.Method = method;
				this.Argument = argument;
				this.evaluate = evaluate;
			}

			public MethodInfo Method { get; private set; }
			public object Argument { get; private set; }

			public bool? Evaluate(IServiceProvider services)
			{
				return this.evaluate(services);
			}

			public override string ToString()
			{
				return this.Method.Name + "(" + this.Argument + ")";
			}
		}
	}
}
