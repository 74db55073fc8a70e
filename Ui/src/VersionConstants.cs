using System;
using System.CodeDom.Compiler;

[GeneratedCode("Nerdbank.GitVersioning.Tasks", "3.7.115.8147")]
internal static class VersionConstants
{
    internal static readonly DateTime VersionEpochUtc = new DateTime(638972371490000000L, DateTimeKind.Utc);

    internal static readonly DateTime BuildTimestampUtc = new DateTime(638972371490000000L, DateTimeKind.Utc);
}
