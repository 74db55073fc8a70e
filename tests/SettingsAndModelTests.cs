/*
 * Checks several small types: XmlSettingsStore keeping named items as child elements of a given
 * root, LanguageItem's display name for a culture code, UserProfile's JSON property names and
 * lower-cased Name, and AboutViewModel's version text.
 */
using System.Globalization;
using System.Reflection;
using System.Xml.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public sealed class SettingsAndModelTests
{
    [Fact]
    public void XmlSettingsStoreKeepsNamedItemsAndNullNeverClears()
    {
        var root = new XElement("settings");
        var store = new XmlSettingsStore(root, "item");
        store.SetAll(new Dictionary<string, string?> { ["a"] = "1", ["b"] = null });
        // Setting null leaves "a" at "1", while SetAll with null for "b" stores "b" with an empty
        // value.
        store.Set("a", null);

        Assert.Equal("1", store.Get("a"));
        Assert.Equal("", store.Get("b"));
        // An unknown key gives null, unlike a stored empty value.
        Assert.Null(store.Get("c"));
        Assert.Equal(2, root.Elements("item").Count());
        Assert.Equal(new Dictionary<string, string?> { ["a"] = "1", ["b"] = "" }, store.GetAll());
        // True when every stored key is in the list; the extra name "c" does not matter, but a
        // missing "b" does.
        Assert.True(store.AllKeysIn(["a", "b", "c"]));
        Assert.False(store.AllKeysIn(["a"]));

        store.Remove("a");
        Assert.False(store.Contains("a"));
        Assert.True(store.Contains("b"));
    }

    [Fact]
    public void LanguageItemsNameTheirLanguage()
    {
        Assert.Equal("English", new LanguageItem("en").DisplayName);
        // Other codes give the culture's native name; an unparsable code gives an empty string.
        Assert.Equal(new CultureInfo("ja").NativeName, new LanguageItem("ja").DisplayName);
        Assert.Equal("", new LanguageItem("!!").DisplayName);
    }

    [Fact]
    public void UserProfileUsesItsJsonNamesAndALowerCaseName()
    {
        var profile = new UserProfile { Key = "K1", JiQiMa = "M1", Name = "MiXed", DqTime = new DateTime(2030, 1, 2) };
        Assert.Equal("mixed", profile.Name);

        var json = JObject.Parse(JsonConvert.SerializeObject(profile));
        Assert.Equal("K1", (string?)json["keycode"]);
        Assert.Equal("M1", (string?)json["jiqima"]);
        Assert.Equal("mixed", (string?)json["uname_"]);
        Assert.Equal(new DateTime(2030, 1, 2), (DateTime?)json["dqtime"]);
    }

    [Fact]
    public void AboutShowsTheVersionWithoutBuildMetadata()
    {
        var about = new AboutViewModel();
        about.LoadVersionInfo();

        var version = typeof(AboutViewModel).Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()!.InformationalVersion;
        // An informational version such as "1.2.3+abc" is shown as "v1.2.3".
        Assert.Equal("v" + version.Split('+')[0], about.VersionInfo);
        Assert.DoesNotContain("+", about.VersionInfo);
    }
}
