/*
 * Runs one payroll sync from the command line. It builds a repository on a PostgreSQL
 * WorkflowContext and passes the request type, main type and optional request id from the
 * arguments to SyncRequestWithPayRoll.
 */
using System;
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Repositories;
using Microsoft.EntityFrameworkCore;

// Usage: dotnet run -- <requestType> <mainType> [requestId]
// WF_DB and PAYROLL_DB override the connection strings of the stand-in databases.
var workflowDb = Environment.GetEnvironmentVariable("WF_DB")
    ?? "Host=localhost;Username=workflow;Password=workflow;Database=workflow;Search Path=dbo";
var payrollDb = Environment.GetEnvironmentVariable("PAYROLL_DB")
    ?? "Host=localhost;Username=workflow;Password=workflow;Database=payroll;Search Path=dbo";

var options = new DbContextOptionsBuilder<WorkflowContext>().UseNpgsql(workflowDb).Options;
using var repo = new SyncWithPayRollRepo(new WorkflowContext(options));
// With no third argument, 0 is passed; every method except Budget treats 0 as all pending requests
// of the type.
repo.SyncRequestWithPayRoll(int.Parse(args[0]), workflowDb, payrollDb, byte.Parse(args[1]), args.Length > 2 ? long.Parse(args[2]) : 0);
Console.WriteLine("Synced; failures, if any, are in dbo.WF_SyncLogException.");
