/*
 * Declares a source of assemblies and of product string pairs.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

internal interface IAssemblyCatalog
{
    IEnumerable<Assembly> GetAssemblies();
    IEnumerable<Tuple<string, string>> GetProductPairs();
}
