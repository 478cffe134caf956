using System.Reflection;

[assembly: System.Reflection.AssemblyDescription("TordaLor.Native")]
[assembly: System.Reflection.AssemblyFileVersion("1.9.9982.0")]
[assembly: System.Reflection.AssemblyInformationalVersion("1.9.9982.0")]
[assembly: System.Reflection.AssemblyTitle("TordaLor.Native")]
