// Stand-ins for the members of the maker's SST.* framework that the libraries call; the framework
// itself is served nowhere.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;

namespace SST.ExtensionMethods
{
    public static class DisposableExtensions
    {
        public static IDisposable CreateDisposable<T>(this T value) => new Disposable(value as IDisposable);

        private class Disposable : IDisposable
        {
            private readonly IDisposable _value;

            public Disposable(IDisposable value) => _value = value;

            public void Dispose() => _value?.Dispose();
        }
    }
}

namespace SST.ExtensionMethods.Paging
{
    public class PagingParam
    {
        public int Skip { get; set; }
        public int Take { get; set; } = 20;
    }

    public class PagingResult<T>
    {
        public PagingResult(IEnumerable<T> data, int totalCount)
        {
            Data = data.ToList();
            TotalCount = totalCount;
        }

        public List<T> Data { get; }

        // Of every row that matched, not of this page.
        public int TotalCount { get; }
    }

    public static class PagingExtensions
    {
        public static (IQueryable<T> Query, PagingParam Param) PageBy<T>(this IQueryable<T> query, PagingParam param) => (query, param);

        public static async Task<PagingResult<T>> ToPagedListAsync<T>(this (IQueryable<T> Query, PagingParam Param) page)
        {
            var total = await page.Query.CountAsync();
            var data = await page.Query.Skip(page.Param.Skip).Take(page.Param.Take).ToListAsync();
            return new PagingResult<T>(data, total);
        }
    }
}

namespace SST.Global
{
    public enum ApplicationNameEnum
    {
        Default,
        Calvadex_food_company
    }

    public static class GlobalSettings
    {
        public static ApplicationNameEnum ApplicationName { get; set; }
    }
}

namespace SST.ArchitectureBase
{
    // Disposing it closes the connection and leaves the context to its owner.
    public class Repository<T> : IDisposable
    {
        private readonly IDbConnection _connection;

        public Repository(DbContext context, IDbConnection connection)
        {
            Context = context;
            _connection = connection;
        }

        public DbContext Context { get; }

        public void Dispose() => _connection.Dispose();
    }

    public static class AuthenticationExtensions
    {
        // Sign-in is the host's: only a signed-in current principal passes.
        public static void CheckAuthentication(this DbContext context)
        {
            if (Thread.CurrentPrincipal?.Identity?.IsAuthenticated != true)
                throw new UnauthorizedAccessException("No user is signed in.");
        }
    }
}
