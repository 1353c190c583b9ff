/*
 * Item counts keyed by item template id, compared ordinally, so keys are case-sensitive.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Evrino.MadDogs.Game
{
	public class ItemsWithQuantity : Dictionary<string, int>
	{
		public ItemsWithQuantity()
			: base(StringComparer.Ordinal)
		{
		}

		public ItemsWithQuantity(IDictionary<string, int> items)
			: base(items, StringComparer.Ordinal)
		{
		}

		public int Increment(string itemTemplateId, int quantity)
		{
			if (itemTemplateId == null) throw new ArgumentNullException("itemTemplateId");

			int current;
			// A missing key leaves current at zero, so the first increment stores the quantity
			// itself; a negative quantity lowers the total, and the key stays even at zero or
			// below.
			this.TryGetValue(itemTemplateId, out current);
			current += quantity;
			this[itemTemplateId] = current;
			return current;
		}

		public void Add(ItemsWithQuantity items)
		{
			if (items == null) throw new ArgumentNullException("items");

			foreach (var item in items)
				this.Increment(item.Key, item.Value);
		}

		public int GetQuantity(string itemTemplateId)
		{
			int quantity;
			// A null or absent id reads as zero instead of throwing.
			return itemTemplateId != null && this.TryGetValue(itemTemplateId, out quantity) ? quantity : 0;
		}

		public static ItemsWithQuantity operator +(ItemsWithQuantity left, ItemsWithQuantity right)
		{
			if (left == null) throw new ArgumentNullException("left");
			if (right == null) throw new ArgumentNullException("right");

			// Working on a copy leaves both operands unchanged: {a:2} + {a:3, b:1} gives {a:5,
			// b:1}.
			var sum = new ItemsWithQuantity(left);
			sum.Add(right);
			return sum;
		}

		public override string ToString()
		{
			// Formats as "a x5, b x1", in dictionary enumeration order.
			return string.Join(", ", this.Select(i => i.Key + " x" + i.Value).ToArray());
		}
	}
}
