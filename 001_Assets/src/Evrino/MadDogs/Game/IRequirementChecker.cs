/*
 * Checks requirements against services; Check yields one result per check, optionally only the
 * failed ones.
 */
using System;
using System.Collections.Generic;

namespace Evrino.MadDogs.Game
{
	public interface IRequirementChecker
	{
		bool CheckFast(IServiceProvider services);
		IEnumerable<RequirementCheckResult> Check(IServiceProvider services, bool onlyFailed = false);
	}
}
