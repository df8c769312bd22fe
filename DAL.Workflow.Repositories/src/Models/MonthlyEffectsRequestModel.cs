/*
 * Row shape for a request's monthly payroll effect: the master request and employee, a band with
 * its amount and fixed flag, currency, optional cost center, and the payroll period and year it
 * falls in.
 */
using System;

namespace DAL.Workflow.Models
{
    public class MonthlyEffectsRequestModel
    {
        public long MasterRequestCode { get; set; }
        public int EmployeeCode { get; set; }
        public DateTime RequestDate { get; set; }
        public string RequestDateHijri { get; set; }
        public int BandCode { get; set; }
        public int CalculatedByCode { get; set; }
        public decimal Amount { get; set; }
        public bool IsFixedType { get; set; }
        public int ClosingNumber { get; set; }
        public short CurrencyCode { get; set; }
        public int? CostCenter { get; set; }
        public byte Period { get; set; }
        public short PYear { get; set; }
        public DateTime MDT { get; set; }
    }
}
