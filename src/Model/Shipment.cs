/*
 * Plain data holder for one shipment: customer, bill-to and ship-to details, date, invoice number
 * and a selection flag.
 */
using System;

namespace Model
{
    public class Shipment
    {
        public string ShipmentNo { get; set; }
        public string CustomerNo { get; set; }
        public string BillToName { get; set; }
        public string BillToAddress1 { get; set; }
        public string ShipToName { get; set; }
        public string ShipToAddress1 { get; set; }
        public DateTime ShipmentDate { get; set; }
        public string InvoiceNo { get; set; }
        /// <summary>
        /// Defaults to true, so each new shipment starts out selected until something clears it.
        /// </summary>
        public bool Selected { get; set; } = true;
    }
}
