/*
 * Describes shipment orders ready for shipping and the picked lines under each one. ShipmentOrders
 * is a header identified by OrderNo and Set, with weight and picked totals held as strings rather
 * than numbers. ShipmentOrderDetails repeats OrderNo and Set on every line, which lets each line
 * be matched to its header.
 */
using System;

namespace eWarehouse.Model.Shipping
{
    public class ShipmentOrders
    {
        public string OrderNo { get; set; }
        public int Set { get; set; }
        public string Origin { get; set; }
        public string Customer { get; set; }
        /// <summary>
        /// OrderDate is not nullable and reads DateTime.MinValue when unset.
        /// </summary>
        public DateTime OrderDate { get; set; }
        public string TotalPartsPicked { get; set; }
        public string Weight { get; set; }
        public string WeightUnit { get; set; }
    }

    public class ShipmentOrderDetails
    {
        public string OrderNo { get; set; }
        public int Set { get; set; }
        public string Item { get; set; }
        public string BinLocation { get; set; }
        public string Lot { get; set; }
        /// <summary>
        /// PickedQty is a double with RoundingFactor stored beside it, and no rounding is applied
        /// here.
        /// </summary>
        public double PickedQty { get; set; }
        public int Position { get; set; }
        public string ItemDescription { get; set; }
        public string Unit { get; set; }
        public string UnitDesc { get; set; }
        public string Notes { get; set; }
        /// <summary>
        /// ShipmentFlag defaults to false.
        /// </summary>
        public bool ShipmentFlag { get; set; }
        public int SequenceNo { get; set; }
        public string Part { get; set; }
        public string Suffix { get; set; }
        public int OrderType { get; set; }
        public double RoundingFactor { get; set; }
    }
}
