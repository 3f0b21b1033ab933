/*
 * Names a list of ConfigurationColumn entries as its own sealed type.
 */
using System.Collections.Generic;

namespace Common.Configuration
{
    public sealed class ColumnCollection : List<ConfigurationColumn>
    {
    }
}
