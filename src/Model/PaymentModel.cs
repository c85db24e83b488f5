/*
 * Payment record with a string ID, DateTime paydate, double amount, user name and comments.
 */
using System;

namespace ralvoria.Model
{
    class PaymentModel
    {
        public string ID { get; set; }
        public DateTime paydate { get; set; }
        public double amount { get; set; }
        public string user_name { get; set; }
        public string pay_comments { get; set; }
    }
}
