// Stand-in for the COM libraries ADOX (Microsoft ADO Ext. for DDL and Security) and ADODB (ADO), which
// FxExport uses to create its Access databases. COM and the Jet engine do not exist here and no registry
// serves them, so this plain stand-in only holds the members FxExport calls: a catalog created from a
// connection string keeps its tables and columns in memory; no database file is written.
using System.Collections.Generic;
using System.Linq;

namespace ADOX
{
    public enum DataTypeEnum { adSmallInt, adInteger, adDouble, adVarWChar }

    public class Column
    {
        public string Name { get; set; }
        public DataTypeEnum Type { get; set; }
        public int DefinedSize { get; set; }
    }

    public class Columns : List<Column>
    {
        public Column this[string name] => this.First(c => c.Name == name);

        public void Append(string name, DataTypeEnum type = DataTypeEnum.adVarWChar, int definedSize = 0)
        {
            Add(new Column { Name = name, Type = type, DefinedSize = definedSize });
        }
    }

    public class Table
    {
        public string Name { get; set; }
        public Columns Columns { get; } = new Columns();
    }

    public class Tables : List<Table>
    {
        public Table this[string name] => this.First(t => t.Name == name);

        public void Append(Table table) { Add(table); }
    }

    public class Catalog
    {
        public object ActiveConnection { get; set; }
        public Tables Tables { get; } = new Tables();

        /// <summary>Opens a connection with the given connection string and makes it the active one.</summary>
        public object Create(string connectionString)
        {
            var connection = new ADODB.Connection();
            connection.Open(connectionString);
            ActiveConnection = connection;
            return connection;
        }
    }
}

namespace ADODB
{
    public interface _Connection
    {
        void Open(string connectionString);
        void Close();
    }

    public class Connection : _Connection
    {
        public void Open(string connectionString) { }

        public void Close() { }
    }
}
