[System.CodeDom.Compiler.GeneratedCodeAttribute("Nerdbank.GitVersioning.Tasks", "3.7.115.8147")]
[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverageAttribute]
internal static class ThisAssembly {
    /// <summary>
    /// The full git commit ID.
    /// </summary>
    internal const string GitCommitId = "16f8980b0b83a562f8a96674693367a397a5ba3e";
    /// <summary>
    /// Indicates whether a build is a prerelease -- that is, the HEAD commit is not tagged.
    /// </summary>
    internal const bool IsPrerelease = false;
    /// <summary>
    /// Indicates whether a build is a public release build.
    /// </summary>
    internal const bool IsPublicRelease = true;
    /// <summary>
    /// The date and time of the underlying git commit, which determines the version.
    /// </summary>
    internal static readonly System.DateTime GitCommitDate = new System.DateTime(638756256900000000, System.DateTimeKind.Utc);
    /// <summary>
    /// The date and time of the latest git commit.
    /// </summary>
    internal static readonly System.DateTime GitCommitAuthorDate = new System.DateTime(638756256900000000, System.DateTimeKind.Utc);

    /// <summary>
    /// The <c>Release</c> or <c>Debug</c> configuration.
    /// </summary>
    internal const string AssemblyConfiguration = "Debug";
    /// <summary>
    /// The assembly version assigned to this project by Nerdbank.GitVersioning, overriding the 1.0 constant default.
    /// </summary>
    internal const string AssemblyVersion = "1.2.0.0";
    /// <summary>
    /// The assembly file version assigned to this project by Nerdbank.GitVersioning.
    /// </summary>
    internal const string AssemblyFileVersion = "1.2.8.5880";
    /// <summary>
    /// The assembly informational version assigned to this project by Nerdbank.GitVersioning.
    /// </summary>
    internal const string AssemblyInformationalVersion = "1.2.8+16f8980b0b";
    /// <summary>
    /// The root namespace assigned to this project by Nerdbank.GitVersioning.
    /// </summary>
    internal const string RootNamespace = "NtpSecureSync";
    /// <summary>
    /// The assembly title assigned to this project by Nerdbank.GitVersioning.
    /// </summary>
    internal const string AssemblyTitle = "NtpSecureSync";
    /// <summary>
    /// The assembly name assigned to this project by Nerdbank.GitVersioning.
    /// </summary>
    internal const string AssemblyName = "NtpSecureSync";
}
