/*
 * Holds part of the partial SyncWithPayRollRepo class: its WorkflowContext field and a private
 * nested type that pairs an integer serial with a decimal amount.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.IRepositories;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;
using SharedKernel.Global;
using SST.ExtensionMethods;
using System;
using System.Transactions;

namespace DAL.Workflow.Repositories
{
    public partial class SyncWithPayRollRepo : ISyncWithPayRollRepo, IDisposable
    {
        #region Members
        private WorkflowContext _context;
        #endregion
        #region Classes
        /// <summary>
        /// Private nested type, so it can be used only inside SyncWithPayRollRepo.
        /// </summary>
        private class WebTransactionInfo
        {
            public int Serial { get; set; }
            public decimal Amount { get; set; }
        }

        #endregion
    }
}
