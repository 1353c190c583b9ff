// Stand-in for Unity IAP: UnityEngine.Purchasing.Security.InvalidReceiptDataException.
namespace UnityEngine.Purchasing.Security
{
    public class InvalidReceiptDataException : System.Exception
    {
        public InvalidReceiptDataException()
        {
        }
    }
}
