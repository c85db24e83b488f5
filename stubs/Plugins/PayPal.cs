// Stand-in for PayPal.Forms, which no registry serves. Billing is not rebuilt here: every purchase
// answers unpaid, as a buyer who cancels.
using System.Threading.Tasks;
using PayPal.Forms.Abstractions;

namespace PayPal.Forms.Abstractions
{
    public enum PayPalStatus { Cancelled, Successful, Error }

    public class PayPalItem
    {
        public PayPalItem(string name, decimal price, string currency)
        {
            Name = name;
            Price = price;
            Currency = currency;
        }

        public string Name { get; }
        public decimal Price { get; }
        public string Currency { get; }
    }

    public class PaymentResponse
    {
        public string Id { get; set; }
    }

    public class PaymentServerResponse
    {
        public PaymentResponse Response { get; set; }
    }

    public class PaymentResult
    {
        public PaymentResult(PayPalStatus status) => Status = status;

        public PayPalStatus Status { get; }
        public string ErrorMessage { get; set; }
        public PaymentServerResponse ServerResponse { get; set; }
    }

    public interface IPayPalManager
    {
        Task<PaymentResult> Buy(PayPalItem item, decimal tax);
    }
}

namespace PayPal.Forms
{
    public static class CrossPayPalManager
    {
        public static IPayPalManager Current { get; } = new Unpaid();

        class Unpaid : IPayPalManager
        {
            /// <summary>
            /// No checkout is shown, item and tax are ignored, and ServerResponse stays null.
            /// </summary>
            public Task<PaymentResult> Buy(PayPalItem item, decimal tax) =>
                Task.FromResult(new PaymentResult(PayPalStatus.Cancelled));
        }
    }
}
