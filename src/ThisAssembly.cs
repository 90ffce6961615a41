#pragma warning disable

using System;

[System.CodeDom.Compiler.GeneratedCode("Nerdbank.GitVersioning.Tasks", "3.3.37.35081")]
[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
internal static class ThisAssembly {
    /// <summary>The assembly version.</summary>
    internal const string AssemblyVersion = "3.8.0.0";
    /// <summary>The assembly's file version.</summary>
    internal const string AssemblyFileVersion = "3.8.12.6493";
    /// <summary>The assembly's informational version.</summary>
    internal const string AssemblyInformationalVersion = "3.8.12+5d19c54d1a";
    internal const string AssemblyName = "SpecRun.Runtime.SpecFlowPlugin";
    /// <summary>The assembly's title as set on <see cref="T:System.Reflection.AssemblyTitleAttribute" />.</summary>
    internal const string AssemblyTitle = "SpecRun.Runtime.SpecFlowPlugin";
    /// <summary>The assembly's configuration as set on <see cref="T:System.Reflection.AssemblyConfigurationAttribute" />.</summary>
    internal const string AssemblyConfiguration = "Release";
    /// <summary>The Git source control commit ID.</summary>
    internal const string GitCommitId = "5d19c54d1a5c4a38cbbdbe140e082959d31f89ca";
    /// <summary>The committer date of the HEAD git commit.</summary>
    internal static readonly System.DateTime GitCommitDate = new DateTime(637564801150000000, DateTimeKind.Utc);
    internal const bool IsPublicRelease = true;
    internal const bool IsPrerelease = false;
    internal const string RootNamespace = "TechTalk.SpecRun.SpecFlowPlugin.Runtime";
}
