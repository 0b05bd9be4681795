// Stands in for the Simple.OData.Client package: the query-building interfaces of its old API.
using System.Collections.Generic;

namespace Simple.OData.Client
{
    /// <summary>
    /// An untyped query on an entity set. Every call changes this query and returns it.
    /// </summary>
    public interface IClientWithCommand
    {
        IClientWithCommand Filter(string filter);

        IClientWithCommand OrderByDescending(params string[] columns);

        IClientWithCommand Skip(int count);

        IClientWithCommand Top(int count);

        IClientWithCommand Select(params string[] columns);

        IClientWithCommand Expand(params string[] associations);

        IClientWithCommand Parameters(IDictionary<string, object> parameters);

        /// <summary>
        /// The query as the relative URL text: EntitySet?$filter=...&amp;$orderby=...
        /// </summary>
        string CommandText { get; }

        IEnumerable<IDictionary<string, object>> FindEntries();
    }

    /// <summary>
    /// A query on the entity set of T. Every call changes this query and returns it.
    /// </summary>
    public interface IClientWithCommand<T> : IClientWithCommand
    {
        new IClientWithCommand<T> Filter(string filter);

        new IClientWithCommand<T> OrderByDescending(params string[] columns);

        new IClientWithCommand<T> Skip(int count);

        new IClientWithCommand<T> Top(int count);

        new IClientWithCommand<T> Select(params string[] columns);

        new IClientWithCommand<T> Expand(params string[] associations);

        new IClientWithCommand<T> Parameters(IDictionary<string, object> parameters);

        new IEnumerable<T> FindEntries();
    }
}
