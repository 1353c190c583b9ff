/*
 * Holds items and non-negative weights in two parallel lists that Add and Pull keep aligned by
 * index. ChooseFromAll makes an independent draw for each item and removes nothing. Pull picks one
 * item in proportion to its weight and removes it.
 */
using System;
using System.Collections.Generic;

namespace Evrino.MadDogs.Utils
{
	public sealed class MagicBag<T>
	{
		private readonly List<T> items;
		private readonly List<double> weights;

		public MagicBag(int capacity)
		{
			this.items = new List<T>(capacity);
			this.weights = new List<double>(capacity);
		}

		public int Count
		{
			get { return this.items.Count; }
		}

		public void Add(T item)
		{
			this.Add(item, 1);
		}

		public void Add(T item, double weight)
		{
			// Zero weight is accepted; negative weight throws.
			if (weight < 0) throw new ArgumentOutOfRangeException("weight");

			this.items.Add(item);
			this.weights.Add(weight);
		}

		public IEnumerable<T> ChooseFromAll(Random random)
		{
			if (random == null) throw new ArgumentNullException("random");

			var chosen = new List<T>();
			for (var i = 0; i < this.items.Count; i++)
			{
				// NextDouble falls in [0, 1), so the weight acts as a probability: 0 never picks,
				// 0.25 picks about one time in four, and 1 or more always picks.
				if (random.NextDouble() < this.weights[i]) chosen.Add(this.items[i]);
			}
			return chosen;
		}

		public T Pull(Random random)
		{
			if (random == null) throw new ArgumentNullException("random");
			if (this.items.Count == 0) throw new InvalidOperationException("The bag is empty.");

			var total = 0.0;
			foreach (var weight in this.weights) total += weight;

			// Starts at the last index, which stays chosen if rounding keeps roll from dropping
			// below zero.
			var index = this.items.Count - 1;
			if (total > 0)
			{
				// With weights 1 and 3 the total is 4; a roll of 2.5 drops to 1.5 and then to
				// -1.5, so index 1 is chosen, and zero-weight items never make roll negative.
				var roll = random.NextDouble() * total;
				for (var i = 0; i < this.items.Count; i++)
				{
					roll -= this.weights[i];
					if (roll < 0)
					{
						index = i;
						break;
					}
				}
			}
			else
			{
				// When every weight is zero, each item is equally likely.
				index = random.Next(this.items.Count);
			}

			var item = this.items[index];
			// Both lists drop the same index so that items and weights stay paired.
			this.items.RemoveAt(index);
			this.weights.RemoveAt(index);
			return item;
		}
	}
}
