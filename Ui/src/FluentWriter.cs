/*
 * Collects values into a single ActivationContext, created in the constructor, through chained
 * calls. Each Write method stores its argument in that context and returns the same writer, so a
 * chain can set values in any order. WriteKeyValue ends the chain: it completes the context with a
 * key and value and returns the context instead of the writer. The nested variants pass the
 * context's config or store objects to a caller's delegate.
 */
using System;
using System.Collections.Generic;

internal sealed class FluentWriter : IFluentWriter, ITypeProvider
{
    private readonly ActivationContext context;

    public FluentWriter()
    {
        context = new ActivationContext();
    }

    public IFluentWriter WriteGuid(Guid id)
    {
        context.SetId(id);
        return this;
    }

    public IFluentWriter WriteValue(RequestValue value)
    {
        context.SetValue(value);
        return this;
    }

    public IFluentWriter WriteDateTime(DateTime timestamp)
    {
        // Values are stored as UTC. A Local or Unspecified DateTime is converted as if it were
        // local time; a Utc value is unchanged.
        context.SetTimestamp(timestamp.ToUniversalTime());
        return this;
    }

    public IFluentWriter WriteInt(int number)
    {
        context.SetNumber(number);
        return this;
    }

    public IFluentWriter WritePair(string primary, string tertiary)
    {
        context.GetConfig().WritePrimary(primary);
        context.GetConfig().WriteTertiary(tertiary);
        return this;
    }

    public IFluentWriter WritePairNested(
        string primary,
        string tertiary,
        Action<ConfigSettings> configure)
    {
        context.GetConfig().WritePrimary(primary);
        context.GetConfig().WriteTertiary(tertiary);
        // The delegate runs after the pair is written, so it can read or overwrite both values.
        configure(context.GetConfig());
        return this;
    }

    public IFluentWriter WriteNested(Action<ConfigSettings> configure)
    {
        configure(context.GetConfig());
        return this;
    }

    public IFluentWriter WriteDictionary(IDictionary<string, string> dictionary)
    {
        context.GetDictionaryStore().SetAll(dictionary);
        return this;
    }

    public IFluentWriter WriteDictionaryNested(Action<XmlSettingsStore> configureDictionary)
    {
        configureDictionary(context.GetDictionaryStore());
        return this;
    }

    public IFluentWriter WriteMap(IDictionary<string, string> map)
    {
        context.GetMapStore().SetAll(map);
        return this;
    }

    public IFluentWriter WriteMapNested(Action<XmlSettingsStore> configureMap)
    {
        configureMap(context.GetMapStore());
        return this;
    }

    public ActivationContext WriteKeyValue(string key, string value)
    {
        context.Complete(key, value);
        return context;
    }

    /// <summary>
    /// Only reachable through an ITypeProvider reference; it returns the runtime type,
    /// FluentWriter.
    /// </summary>
    Type ITypeProvider.GetObjectType()
    {
        return GetType();
    }
}
