/*
 * Runs one query of OverTimeRequestAppService from the command line and prints the result. It
 * reads the database, user and application settings from the environment and sets the thread
 * principal and GlobalSettings.ApplicationName. It then opens a WorkflowContext on PostgreSQL and
 * makes the model's tables. Last, it calls either the SQL-based Get or the EF-based Index and
 * writes each row as JSON, followed by the total.
 */
using System;
using System.Security.Claims;
using System.Text.Json;
using System.Threading;
using BLL.Workflow.AppServices.AdministrativeRequests;
using DAL.Workflow.ApplicationContext;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Storage;
using Models.Workflow;
using Models.Workflow.AdministrativeRequests.Dto;
using Npgsql;
using SST.Global;

// Usage: get <requestTypeEnum> [sort] [dir] [skip] [take] | index [fromDate] [toDate] [skip] [take]
// Settings: WF_DB, WF_USER (the signed-in user; empty: nobody), WF_APPLICATION (an ApplicationNameEnum name).
var workflowDb = Environment.GetEnvironmentVariable("WF_DB")
    ?? "Host=localhost;Username=workflow;Password=workflow;Database=workflow;Search Path=dbo";
var user = Environment.GetEnvironmentVariable("WF_USER") ?? "admin";
// An empty WF_USER skips this line, so the program sets no principal.
if (user != "")
    Thread.CurrentPrincipal = new ClaimsPrincipal(new ClaimsIdentity(new[] { new Claim(ClaimTypes.Name, user) }, "example"));
// Enum.Parse throws on a name that is not an ApplicationNameEnum member, which stops the run
// before any database work. Get reads this value to decide whether to add the creator's user-name
// column.
GlobalSettings.ApplicationName = Enum.Parse<ApplicationNameEnum>(Environment.GetEnvironmentVariable("WF_APPLICATION") ?? "Default");

using var context = new WorkflowContext(new DbContextOptionsBuilder<WorkflowContext>().UseNpgsql(workflowDb).Options);
try
{
    // The EF tables come from the model and are made once, beside the schema files' tables.
    context.GetService<IRelationalDatabaseCreator>().CreateTables();
}
catch (PostgresException e) when (e.SqlState == PostgresErrorCodes.DuplicateTable)
{
}

var service = new OverTimeRequestAppService(context);
// Arg returns the fallback when there is no argument at index i. For example, "get 3" gives sort
// id, dir ASC, skip 0 and take 20.
string Arg(int i, string fallback) => args.Length > i ? args[i] : fallback;
// Any first argument other than "get" runs Index. For Index, the optional second and third
// arguments are parsed as the date bounds.
var page = args[0] == "get"
    ? await service.Get(new RequestSearchDto { RequestTypeEnum = int.Parse(args[1]) }, Arg(2, "id"), Arg(3, "ASC"), int.Parse(Arg(4, "0")), int.Parse(Arg(5, "20")))
    : await service.Index(new OverTimeRequestGridFilterDto
    {
        FromDate = args.Length > 1 ? DateTime.Parse(args[1]) : null,
        ToDate = args.Length > 2 ? DateTime.Parse(args[2]) : null,
        pagingParam = { Skip = int.Parse(Arg(3, "0")), Take = int.Parse(Arg(4, "20")) }
    });

foreach (var row in page.Data)
    Console.WriteLine(JsonSerializer.Serialize(row));
// For Get, the total comes from the first row's TOTALROWS, so an empty page prints 0.
Console.WriteLine($"Total: {page.TotalCount}");
