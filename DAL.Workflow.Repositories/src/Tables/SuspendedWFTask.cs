/*
 * A suspended task leads to its tech task and then to that task's receiver user; the grid tests
 * read CreatorUser and CreateDate along this chain.
 */
using System;

namespace DAL.Workflow.Tables.WorkFlow
{
    public class SuspendedWFTask
    {
        public int Id { get; set; }
        public TechTask TechTask { get; set; }
    }

    public class TechTask
    {
        public int Id { get; set; }
        public User ReceiverUser { get; set; }
        public DateTime? CompleteDate { get; set; }
    }

    public class User
    {
        public int Id { get; set; }
        public string FullName { get; set; }
    }
}
