/*
 * Tax record with an id and a VAT rate, printed as the id followed by the rate.
 */
namespace Evrino.MadDogs.Fundamental
{
	public sealed class Tax
	{
		public string Id { get; set; }
		public float Vat { get; set; }

		public override string ToString()
		{
			return this.Id + " VAT " + this.Vat;
		}
	}
}
