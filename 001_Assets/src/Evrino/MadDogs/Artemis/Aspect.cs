/*
 * An entity filter that matches only when the entity holds a component of every listed type; All
 * with no types matches every entity.
 */
using System;
using System.Linq;

namespace Evrino.MadDogs.Artemis
{
	public sealed class Aspect
	{
		private readonly Type[] all;

		private Aspect(Type[] all)
		{
			this.all = all;
		}

		public static Aspect All(params Type[] types)
		{
			return new Aspect(types);
		}

		public bool Interests(Entity entity)
		{
			if (entity == null) throw new ArgumentNullException("entity");

			return this.all.All(entity.HasComponent);
		}
	}
}
