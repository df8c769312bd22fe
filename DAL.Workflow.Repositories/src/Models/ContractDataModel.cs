/*
 * Row shape for a contract change: the employee's old contract code and dates beside the new code
 * and dates, with a DocumentationDone flag and an MDT date.
 */
using System;

namespace DAL.Workflow.Models
{
    public class ContractDataModel
    {
        public int Serial { get; set; }
        public int EmployeeCode { get; set; }
        public int? ContractCode { get; set; }
        public DateTime? ContractFromDateOld { get; set; }
        public DateTime? ContractToDateOld { get; set; }
        public int ContractCodeNew { get; set; }
        public DateTime? ContractDateNew { get; set; }
        public DateTime? ContractExpireDateNew { get; set; }
        public DateTime MDT { get; set; }
        public bool DocumentationDone { get; set; }
    }
}
