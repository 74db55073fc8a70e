using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

/// <summary>
/// A settings writer implementation that uses XML.
/// </summary>
public class XmlSettingsStore
{
    /// <summary>
    /// The <see cref="XElement"/> that represents the settings.
    /// </summary>
    protected readonly XElement Root;

    /// <summary>
    /// The settings element name.
    /// </summary>
    protected readonly XName ItemName;

    internal XmlSettingsStore(XElement? root, XName itemName)
    {
        // A null root gets a fresh detached element, so changes then live only in this store and
        // reach no caller's document.
        this.Root = root ??= new XElement("zSet");
        this.ItemName = itemName;
    }

    /// <summary>
    /// Writes a setting of the specified <paramref name="name"/> with the specified <paramref name="value"/> value.
    /// </summary>
    /// <param name="name">The setting name.</param>
    /// <param name="value">The setting value.</param>
    public virtual void Set(string name, string? value)
    {
        SetEntry(name, value);
    }

    /// <summary>
    /// Writes a collection of settings from the specified <paramref name="settings"/> dictionary.
    /// </summary>
    /// <param name="settings">The dictionary with name-value pairs.</param>
    public virtual void SetAll(IDictionary<string, string?> settings)
    {
        // Later pairs overwrite earlier ones through Set, so any override of Set also applies
        // here.
        foreach (var pair in settings)
            Set(pair.Key, pair.Value);
    }

    /// <summary>
    /// Removes a setting with the specified name.
    /// </summary>
    /// <param name="name">The setting name.</param>
    public virtual void Remove(string name)
    {
        // Only the first match is removed; a duplicate name leaves later items in place, and Get
        // then returns the next one.
        var element = Root.Elements(ItemName).FirstOrDefault(e => e.Attribute("name") != null && e.Attribute("name")!.Value == name);

        if (element != null)
            element.Remove();
    }

    /// <summary>
    /// Removes all the settings.
    /// </summary>
    public virtual void Clear()
    {
        // Also drops attributes and any non-item children of Root, not only the elements named
        // ItemName.
        Root.RemoveAll();
    }

    /// <summary>
    /// Gets the value of the setting with the specified <paramref name="name"/>.
    /// </summary>
    /// <param name="name">The setting name.</param>
    /// <returns>The setting value.</returns>
    public virtual string? Get(string name)
    {
        return GetEntry(name);
    }

    /// <summary>
    /// Gets the dictionary containing all the stored name-value pairs.
    /// </summary>
    /// <returns>The dictionary containing all the stored name-value pairs.</returns>
    public virtual IDictionary<string, string?> GetAll()
    {
        // Throws if an item lacks a "name" attribute, and ToDictionary throws on two items sharing
        // a name; Get and Contains only see the first of those.
        return Root.Elements(ItemName).ToDictionary(
            e => e.Attribute("name")!.Value,
            e => (string?)e.Value);
    }

    /// <summary>
    /// Gets whether the specified <paramref name="name"/> setting already exists.
    /// </summary>
    /// <param name="name">The setting name.</param>
    /// <returns><c>true</c> if the specifed name already exists and <c>false</c> otherwise.</returns>
    public virtual bool Contains(string name)
    {
        return Root.Elements(ItemName).Any(e => e.Attribute("name") != null && e.Attribute("name")!.Value == name);
    }

    /// <summary>
    /// Gets whether every stored setting has a name contained in the specified <paramref name="keys"/> collection.
    /// </summary>
    /// <param name="keys">A collection setting names.</param>
    /// <returns><c>true</c> if all stored names are in the specifed collection and <c>false</c> otherwise.</returns>
    public virtual bool AllKeysIn(string[] keys)
    {
        // An item without a "name" attribute makes this false; with no stored items it is true for
        // any keys, even an empty array.
        return Root.Elements(ItemName).All(e => e.Attribute("name") != null && Array.Exists(keys, k => k == e.Attribute("name")!.Value));
    }

    /// <summary>
    /// Saves a value for the specified <paramref name="key"/>.
    /// </summary>
    /// <param name="key">The element name.</param>
    /// <param name="value">The element value.</param>
    protected virtual void SetElement(string key, string? value)
    {
        // Looks up by element name under Root rather than by the "name" attribute, so these values
        // live apart from the named items.
        var element = Root.Element(key);
        if (element == null)
        {
            element = new XElement(key);
            Root.Add(element);
        }

        // As in SetEntry, null creates the element but keeps any existing text, so it cannot be
        // used to blank a value.
        if (value != null)
            element.Value = value;
    }

    /// <summary>
    /// Saves a value for the setting with the specified <paramref name="key"/>.
    /// </summary>
    /// <param name="key">The setting name.</param>
    /// <param name="value">The setting value.</param>
    protected virtual void SetEntry(string key, string? value)
    {
        var entry = Root.Elements(ItemName).FirstOrDefault(e => e.Attribute("name") != null && e.Attribute("name")!.Value == key);
        if (entry == null)
        {
            entry = new XElement(ItemName);
            entry.Add(new XAttribute("name", key));
            Root.Add(entry);
        }

        // A null value leaves a new entry empty and an existing entry unchanged, so Set(name,
        // null) creates the name but never clears it.
        if (value != null)
            entry.Value = value;
    }

    /// <summary>
    /// Get the value of the setting with the specified name.
    /// </summary>
    /// <param name="key">The element name.</param>
    /// <returns>The corresponding element value.</returns>
    protected virtual string? GetElement(string key)
    {
        var element = Root.Element(key);
        if (element == null)
            return null;

        return element.Value;
    }

    /// <summary>
    /// Get the value of the setting with the specified name.
    /// </summary>
    /// <param name="key">The setting name.</param>
    /// <returns>The corresponding setting value.</returns>
    protected virtual string? GetEntry(string key)
    {
        // Returns null both for a missing name and never for a present one, since an empty item
        // reads as an empty string.
        var element = Root.Elements(ItemName).FirstOrDefault(e => e.Attribute("name") != null && e.Attribute("name")!.Value == key);
        if (element == null)
            return null;

        return element.Value;
    }
}
