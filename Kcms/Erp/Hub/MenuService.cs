/*
 * Plain data classes for the messages exchanged with the menu service. They cover a table lookup
 * by company and check code, an incoming order with nested items, product compositions linked by
 * barcode, and the state of an order check with its items. They only hold values, and none of
 * their lists is initialised, so every list starts as null.
 */
using System;
using System.Collections.Generic;

namespace Kcms.Erp.Hub.Model
{
    /// <summary>
    /// Notificação trocada com o Menu Service do Pede+.
    /// </summary>
    public class Notification
    {
        public string Name { get; set; }
        public string Description { get; set; }
    }

    /// <summary>
    /// Objetos recebidos e enviados ao Menu Service do Pede+.
    /// </summary>
    public static class MenuService
    {
        public enum OrderCheckStatusType
        {
            /// <summary>
            /// A default OrderCheck has Status 0, which is NotBilleIssued; 1 means the bill was
            /// issued.
            /// </summary>
            NotBilleIssued = 0,
            BillIssued = 1
        }

        public class Table
        {
            public int CompanyId { get; set; }
            public int OrderCheckCode { get; set; }
        }

        public class Order
        {
            public int OrderCheckCode { get; set; }
            public bool IsGroupCheck { get; set; }
            public string OrderControlId { get; set; }
            public string CustomerName { get; set; }
            public List<OrderItem> Items { get; set; }

            public class OrderItem
            {
                public string ProductBarcode { get; set; }
                public string ProductName { get; set; }
                public string ProductTypeName { get; set; }
                /// <summary>
                /// Quantities and values are double here, while the database entities use decimal,
                /// so converting between them can introduce binary rounding, since 0.1 is not exact
                /// in double.
                /// </summary>
                public double Quantity { get; set; }
                public double SellValue { get; set; }
                public double TotalValue { get; set; }
                public bool IsFractioned { get; set; }
                public string Observation { get; set; }
                /// <summary>
                /// SubItems nests OrderItem inside itself, so items can hold further items to any
                /// depth. Code walking an order must recurse and must handle a null list.
                /// </summary>
                public List<OrderItem> SubItems { get; set; }
            }
        }

        public class ProductComposition
        {
            public string ProductBarcode { get; set; }
            /// <summary>
            /// Members are referenced by barcode strings, so they must be matched against product
            /// barcodes to be resolved.
            /// </summary>
            public List<string> CompositionMemberBarcodes { get; set; }
        }

        public class OrderCheck
        {
            public int CompanyId { get; set; }
            public int OrderCheckCode { get; set; }
            public double LimitValue { get; set; }
            public double CouvertValue { get; set; }
            public double ConsumptionValue { get; set; }
            public double TotalValue { get; set; }
            public string TimeOfStay { get; set; }
            public DateTime OrderCheckOpeningDate { get; set; }
            public DateTime LastItemTime { get; set; }
            public bool LimitReleased { get; set; }
            public bool IsBlocked { get; set; }
            public OrderCheckStatusType Status { get; set; }
            public List<OrderCheckItem> Items { get; set; }

            public class OrderCheckItem
            {
                public string ProductBarcode { get; set; }
                public string ProductName { get; set; }
                public double Quantity { get; set; }
                public double SellValue { get; set; }
                public double TotalValue { get; set; }
                public bool IsCancelled { get; set; }
                public bool ProductIsCompositionMember { get; set; }
                public List<ProductCompositionMember> ProductCompositionMembers { get; set; }
            }

            public class ProductCompositionMember
            {
                public string ProductBarcode { get; set; }
                /// <summary>
                /// MaxQuantity is nullable, so a member can carry no limit at all, which is
                /// distinct from a limit of 0.
                /// </summary>
                public double? MaxQuantity { get; set; }
            }
        }

        public class OrderCheckStatus
        {
        }
    }
}
