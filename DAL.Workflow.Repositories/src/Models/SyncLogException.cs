/*
 * Row shape for a logged sync failure: request type code, request id, exception text and creation
 * date.
 */
using System;

namespace DAL.Workflow.Models
{
    public class SyncLogException
    {
        public int RequestTypeCode { get; set; }
        public long RequestId { get; set; }
        public string Exception { get; set; }
        public DateTime CreationDate { get; set; }
    }
}
