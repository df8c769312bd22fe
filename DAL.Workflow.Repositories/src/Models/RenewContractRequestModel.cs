/*
 * Row shape for a contract renewal: the master request, employee and contract, with the contract's
 * from and to dates given both as nullable DateTime and as Hijri text.
 */
using System;

namespace DAL.Workflow.Models
{
    public class RenewContractRequestModel
    {
        public long MasterRequestCode { get; set; }
        public int EmployeeCode { get; set; }
        public int ContractCode { get; set; }
        public DateTime? ContractFromDate { get; set; }
        public DateTime? ContractToDate { get; set; }
        public string ContractFromDateHijri { get; set; }
        public string ContractToDateHijri { get; set; }
        public DateTime MDT { get; set; }
    }
}
