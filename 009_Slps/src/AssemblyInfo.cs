using System.Reflection;


[assembly: AssemblyVersion( "10.0.2404.28" )]
