/*
 * Collects filter rules and checks them against one shared activation context, yielding version
 * info for each rule that matches. CreateRule starts a pending query, FilterBy sets its second
 * predicate, and CommitQuery, Project or EnumerateResults move the pending query into the list.
 * Committing clears the pending query, so a later FilterBy call needs a new CreateRule first.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

internal sealed class RuleBuilder : IBuilderStep, ITypedComponent, IEntryList, IFilterableSource, FilteredResult, IProjectionSource, IRuleEvaluator
{
    private readonly List<IEntryQuery> _queries;

    private IEntryQuery _currentQuery;

    private readonly ActivationContext _context;

    public RuleBuilder(ActivationContext context)
    {
        this._context = context;
        _queries = new List<IEntryQuery>();
    }

    public IEntryQuery CreateRule()
    {
        return _currentQuery = new FilterBinding();
    }

    public void CommitQuery()
    {
        if (_currentQuery != null)
        {
            _queries.Add(_currentQuery);
            _currentQuery = null;
        }
    }

    public FilteredResult FilterBy(Predicate<ActivationContext> predicate)
    {
        // CreateRule must come first, or _currentQuery is null and this assignment throws.
        _currentQuery.SecondPredicate = predicate;
        return this;
    }

    public IBuilderStep Project()
    {
        CommitQuery();
        return this;
    }

    public IEnumerable<IVersionInfo> EnumerateResults()
    {
        RuleBuilder builder = this;
        builder.CommitQuery();
        foreach (IEntryQuery query in builder._queries)
        {
            // A query matches when its second predicate is absent or true and its first predicate
            // is false, so a missing filter counts as a pass.
            if ((query.SecondPredicate == null || query.SecondPredicate(builder._context)) && !query.FirstPredicate(builder._context))
            {
                IVersionInfo result = query.Options ?? new ObsVersionInfo { FileVersion = StringResources.GetString(-1988418600) };
                yield return result;
            }
        }
    }

    Type ITypedComponent.GetComponentType()
    {
        return GetType();
    }
}
