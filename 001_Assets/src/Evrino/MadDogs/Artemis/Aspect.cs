using System;
using System.Linq;

namespace Evrino.MadDogs.Artemis
{
	public sealed class Aspect
	{
		private readonly Type[] all;
		private readonly Type[] one;
		private readonly Type[] exclude;

		private Aspect(Type[] all, Type[] one, Type[] exclude)
		{
			this.all = all;
			this.one = one;
			this.exclude = exclude;
		}

		public static Aspect All(params Type[] types)
		{
			return new Aspect(types, new Type[0], new Type[0]);
		}

		public static Aspect One(params Type[] types)
		{
			return new Aspect(new Type[0], types, new Type[0]);
		}

		public Aspect GetAll(params Type[] types)
		{
			return new Aspect(this.all.Concat(types).ToArray(), this.one, this.exclude);
		}

		public Aspect GetExclude(params Type[] types)
		{
			return new Aspect(this.all, this.one, this.exclude.Concat(types).ToArray());
		}

		public bool Interests(Entity entity)
		{
			if (entity == null) throw new ArgumentNullException("entity");

			return this.all.All(entity.HasComponent)
				&& (this.one.Length == 0 || this.one.Any(entity.HasComponent))
				&& !this.exclude.Any(entity.HasComponent);
		}
	}
}
