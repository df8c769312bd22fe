/*
 * Row shape for a payroll transaction: employee, payroll year and period, amounts, currency, band,
 * pay way, calculation fields and two link serials.
 */
using System;

namespace DAL.Workflow.Models
{
    public class TransactionsModel
    {
        public int Serial { get; set; }
        public int EmployeeCode { get; set; }
        public short PYear { get; set; }
        public byte Period { get; set; }
        /// <summary>
        /// Amounts are double here, unlike the decimal Amount of MonthlyEffectsRequestModel, so
        /// copying between them needs an explicit conversion.
        /// </summary>
        public double? Amount { get; set; }
        public double? CurrencyAmount { get; set; }
        public int CurrencyCode { get; set; }
        public int BandCode { get; set; }
        public byte PayWay { get; set; }
        public int LinkSerial { get; set; }
        public DateTime TransactionDate { get; set; }
        public string Comment { get; set; }
        public string AddBy { get; set; }
        public int CalculateType { get; set; }
        public DateTime MDT { get; set; }
        public long WebLinkSerial { get; set; }
        public int? SpecialCostCenter { get; set; }
        public int CalculateNumber { get; set; }
    }
}
