/*
 * Converts a folder of daily price files into one Access database per instrument. Perform reads
 * Descriptions.csv from the command-line folder, where each line names a symbol, a market and a
 * data file. For each line it rebuilds an .MDB through CreateDatabase, then opens it with OleDb
 * and fills the Description, Actual Data and Predicted Data tables from the same data lines. The
 * tables must exist before PopulateDatabase runs, so creation comes before the connection is
 * opened. The first exception ends the whole run and is only logged: earlier instruments keep
 * their new databases and later ones are not converted.
 */
using ADOX;
using System;
using System.Data.OleDb;
using System.Globalization;
using System.IO;
using System.Linq;
using Utility.Helpers;
using Utility.Logging;

namespace FxExport
{
    public class CustomForexExport
    {
        /// <summary>
        /// The outer catch logs any exception thrown by the checks or conversions below, ending
        /// processing at the first failure.
        /// </summary>
        public void Perform()
        {
            try
            {
                string inputFolder = Utility.CommandLine.Current;

                if (!Directory.Exists(inputFolder))
                {
                    throw new Exception("Input folder [" + inputFolder + "] does not exist");
                }

                string descriptionsFilePath = Path.Combine(inputFolder, @"Descriptions.csv");
                if(!File.Exists(descriptionsFilePath))
                {
                    throw new Exception("File " + descriptionsFilePath + " does not exist");
                }

                var descriptionLines = File.ReadAllLines(descriptionsFilePath);
                foreach (string descriptionLine in descriptionLines)
                {
                    // Splitting is on plain commas with no quote handling, so a name containing a
                    // comma gives more than four fields and stops the run. A blank line also fails
                    // because it splits into one field. Field 0 is not used.
                    string[] descriptionLineValues = descriptionLine.Split(',');
                    if (descriptionLineValues.Length != 4)
                    {
                        throw new Exception("Invalid data format. " + descriptionLine);
                    }

                    string symbol = descriptionLineValues[1];
                    string market = descriptionLineValues[2];
                    string fileName = descriptionLineValues[3];

                    Log.Info("Converting " + symbol + " " + market);
                    string sourceFilePath = Path.Combine(inputFolder, fileName);
                    if (!File.Exists(sourceFilePath))
                    {
                        throw new Exception("File " + sourceFilePath + " does not exist");
                    }

                    // The data file is read before CreateDatabase deletes the previous .MDB, so an
                    // unreadable source stops the run while the old database for this instrument
                    // is still in place.
                    string[] symbolDataLines = File.ReadAllLines(sourceFilePath);

                    string mdbFilePath = GetMdbFilePath(fileName); 
                    CreateDatabase(mdbFilePath);

                    // The finally closes this connection even when an insert throws, before the
                    // exception reaches the outer catch.
                    using (OleDbConnection oleConn = new OleDbConnection(GetConnectionString(mdbFilePath)))
                    {
                        oleConn.Open();
                        try
                        {
                            PopulateDatabase(symbol, market, oleConn, symbolDataLines);
                        }
                        finally
                        {
                            oleConn.Close();
                        }
                    }
                 }
            }
            catch(Exception ex)
            {
                Log.Error(ex);
            }
        }

        /// <summary>
        /// Each data table gets one row per data line, with IDs restarting at 1 in each table.
        /// </summary>
        private static void PopulateDatabase(string symbol, string market, OleDbConnection oleConn, string[] symbolDataLines)
        {
            PopulateDescriptionTable(symbol, market, oleConn, symbolDataLines);
            PopulateActualDataTable(oleConn, symbolDataLines);
            PopulatePredictedDataTable(oleConn, symbolDataLines);
        }

        /// <summary>
        /// Writes the single Description row: ID 1, the name "market - symbol", and the last data
        /// line's date as yyyyMMdd text. For example, a last line starting 2020-03-15 stores
        /// "20200315". An empty data file falls back to today.
        /// </summary>
        private static void PopulateDescriptionTable(string symbol, string market, OleDbConnection oleConn, string[] symbolDataLines)
        {
            OleDbCommand cmd = new OleDbCommand("INSERT into Description (ID, [Contract Name], [Date Updated]) " +
                                                "Values(@ID, @Name, @DateUpdated)");

            cmd.Connection = oleConn;
            string[] values = symbolDataLines.LastOrDefault()?.Split(',');
            // A last line whose first field is not a date throws here. Dates are read in the
            // invariant culture, like the prices, whatever the machine's regional setting.
            var forexDailyDate = values ==null ? (DateTime?)null: DateTime.Parse(values[0], CultureInfo.InvariantCulture);


            // Jet's OleDb provider binds parameters by position, not by name, so the Add calls
            // must stay in the same order as the placeholders in the INSERT.
            cmd.Parameters.Add("@ID", OleDbType.Integer).Value = 1;
            cmd.Parameters.Add("@Name", OleDbType.VarChar).Value = market + " - " + symbol;
            var date = forexDailyDate ?? DateTime.Today;
            cmd.Parameters.Add("@DateUpdated", OleDbType.VarChar).Value = string.Format("{0:yyyyMMdd}", date);

            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Each line needs at least five fields (date, open, high, low, close), or indexing throws.
        /// </summary>
        private static void PopulateActualDataTable(OleDbConnection oleConn, string[] symbolDataLines)
        {
            int id = 0;

            foreach (string symbolDataLine in symbolDataLines)
            {
                OleDbCommand cmd = new OleDbCommand("INSERT into [Actual Data] (ID, [Date (Hex)], [Date (Decimal)], [Day of Week], [Open], [High], [Low], [Close]) " +
                                                    "Values(@ID, @DateH, @DateD, @DayOfWeek, @Open, @High, @Low, @Close)");

                string[] itemParts = symbolDataLine.Split(',');

                DateTime date = DateTime.Parse(itemParts[0], CultureInfo.InvariantCulture);
                int decimalDate = StringHelper.ToInt(string.Format("{0:yyyyMMdd}", date), 0, NumberStyles.Integer);
                // Packs the date as year*65536 + month*256 + day: 2020-03-15 gives 132382720 + 768
                // + 15 = 132383503, while the decimal form above gives 20200315.
                int hexDate = date.Year * 256 * 256 + date.Month * 256 + date.Day;
                // DayOfWeek runs from Sunday = 0 to Saturday = 6.
                int dayOfWeek = (int)date.DayOfWeek;
                float open = float.Parse(itemParts[1], CultureInfo.InvariantCulture);
                float high = float.Parse(itemParts[2], CultureInfo.InvariantCulture);
                float low = float.Parse(itemParts[3], CultureInfo.InvariantCulture);
                float close = float.Parse(itemParts[4], CultureInfo.InvariantCulture);

                cmd.Connection = oleConn;
                cmd.Parameters.Add("@ID", OleDbType.Integer).Value = ++id;
                cmd.Parameters.Add("@DateH", OleDbType.Integer).Value = hexDate;
                cmd.Parameters.Add("@DateD", OleDbType.Integer).Value = decimalDate;
                cmd.Parameters.Add("@DayOfWeek", OleDbType.SmallInt).Value = dayOfWeek;
                // The prices are parsed as float and widened to Double on storage, so they keep
                // only float precision; 1.1 is stored as about 1.10000002384.
                cmd.Parameters.Add("@Open", OleDbType.Double).Value = open;
                cmd.Parameters.Add("@High", OleDbType.Double).Value = high;
                cmd.Parameters.Add("@Low", OleDbType.Double).Value = low;
                cmd.Parameters.Add("@Close", OleDbType.Double).Value = close;

                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Each line needs at least 14 fields: the date, then open, high, low and close in fields 1
        /// to 4, strength in 5, and the predictions and trends in 6 to 13.
        /// </summary>
        private static void PopulatePredictedDataTable(OleDbConnection oleConn, string[] symbolDataLines)
        {
            int id = 0;

            foreach (string symbolDataLine in symbolDataLines)
            {
                OleDbCommand cmd = new OleDbCommand("INSERT into [Predicted Data] (ID, [Date], [P-High], [P-Low], [P-Close], [PTS], [PTM], [Index], [Strength], [TrndS], [TrndM]) " +
                                                    "Values(@ID, @Date, @PH, @PL, @PC, @PTS, @PTM, @Index, @Strength, @TrndS, @TrndM)");

                string[] itemParts = symbolDataLine.Split(',');

                DateTime? date = DateTime.Parse(itemParts[0], CultureInfo.InvariantCulture);
                int dayOfWeek = (int)date?.DayOfWeek;
                int decimalDate = StringHelper.ToInt(string.Format("{0:yyyyMMdd}", date), 0, NumberStyles.Integer);
                // Each ValueHelper.IfNaN call gets a second argument taken from the line itself: 0
                // for strength, high for P-High, low for P-Low, close for P-Close, and the typical
                // price for PTS and PTM. Invariant-culture float.Parse accepts the text NaN.
                float? strength = ValueHelper.IfNaN(float.Parse(itemParts[5], CultureInfo.InvariantCulture), 0);
                var open = float.Parse(itemParts[1], CultureInfo.InvariantCulture);
                float high = float.Parse(itemParts[2], CultureInfo.InvariantCulture);
                float low = float.Parse(itemParts[3], CultureInfo.InvariantCulture);
                float close = float.Parse(itemParts[4], CultureInfo.InvariantCulture);
                // Typical price is the mean of high, low and close: 1.2, 1.0 and 1.1 give 3.3 / 3
                // = 1.1.
                float typical = (high + low + close) / 3;
                float? predictedHigh = ValueHelper.IfNaN(float.Parse(itemParts[6], CultureInfo.InvariantCulture), high);
                float? predictedLow = ValueHelper.IfNaN(float.Parse(itemParts[7], CultureInfo.InvariantCulture), low);
                float? pts = ValueHelper.IfNaN(float.Parse(itemParts[8], CultureInfo.InvariantCulture), typical);
                float? ptm = ValueHelper.IfNaN(float.Parse(itemParts[9], CultureInfo.InvariantCulture), typical);
                float? predictedTypical = ValueHelper.IfNaN(float.Parse(itemParts[10], CultureInfo.InvariantCulture), typical);
                float? predictedClose = ValueHelper.IfNaN(float.Parse(itemParts[11], CultureInfo.InvariantCulture), close);
                float trndS = float.Parse(itemParts[12], CultureInfo.InvariantCulture);
                float trndM = float.Parse(itemParts[13], CultureInfo.InvariantCulture);

                // Index is 1 when strength is above 0 and 0 otherwise, including when strength is
                // null.
                int index = strength > 0 ? 1 : 0;

                cmd.Connection = oleConn;
                cmd.Parameters.Add("@ID", OleDbType.Integer).Value = ++id;
                cmd.Parameters.Add("@Date", OleDbType.Integer).Value = decimalDate;
                cmd.Parameters.Add("@PH", OleDbType.Double).Value = predictedHigh;
                cmd.Parameters.Add("@PL", OleDbType.Double).Value = predictedLow;
                cmd.Parameters.Add("@PC", OleDbType.Double).Value = predictedClose;
                cmd.Parameters.Add("@PTS", OleDbType.Double).Value = pts;
                cmd.Parameters.Add("@PTM", OleDbType.Double).Value = ptm;
                cmd.Parameters.Add("@Index", OleDbType.Double).Value = index;
                cmd.Parameters.Add("@Strength", OleDbType.Double).Value = strength;
                cmd.Parameters.Add("@TrndS", OleDbType.Double).Value = trndS;
                cmd.Parameters.Add("@TrndM", OleDbType.Double).Value = trndM;
                cmd.ExecuteNonQuery();

            }
        }

        private string GetOutputPath()
        {
            return @"C:\Program Files\Market Technologies\ZalveFen Intermarket Analysis Software\Database\";
        }

        /// <summary>
        /// Rebuilds the file from nothing. An existing file is deleted and the folder is created if
        /// needed. Catalog.Create then makes an empty Jet 4.0 database, and the three tables are
        /// appended with the names and types the INSERTs use, so a column change here needs the
        /// matching INSERT changed too.
        /// </summary>
        void CreateDatabase(string mdbFilePath)
        {
            if(File.Exists(mdbFilePath))
            {
                File.Delete(mdbFilePath);
            }

            Directory.CreateDirectory(Path.GetDirectoryName(mdbFilePath));

            Catalog dbCat = new Catalog();
            string connectionString = GetConnectionString(mdbFilePath);

            dbCat.Create(connectionString);
            ADODB.Connection cn = dbCat.ActiveConnection as ADODB.Connection;

            ADOX.Table tableDescription = new ADOX.Table() { Name = "Description" };
            tableDescription.Columns.Append("ID", ADOX.DataTypeEnum.adInteger, 4);
            tableDescription.Columns.Append("Contract Name", ADOX.DataTypeEnum.adVarWChar, 100);
            tableDescription.Columns.Append("Date Updated", ADOX.DataTypeEnum.adVarWChar, 50);
            dbCat.Tables.Append(tableDescription);

            ADOX.Table tableActualData = new ADOX.Table() { Name = "Actual Data" };
            tableActualData.Columns.Append("ID", ADOX.DataTypeEnum.adInteger, 4);
            tableActualData.Columns.Append("Date (Hex)", ADOX.DataTypeEnum.adInteger);
            tableActualData.Columns.Append("Date (Decimal)", ADOX.DataTypeEnum.adInteger);
            tableActualData.Columns.Append("Day of Week", ADOX.DataTypeEnum.adSmallInt);
            tableActualData.Columns.Append("Open", ADOX.DataTypeEnum.adDouble);
            tableActualData.Columns.Append("High", ADOX.DataTypeEnum.adDouble);
            tableActualData.Columns.Append("Low", ADOX.DataTypeEnum.adDouble);
            tableActualData.Columns.Append("Close", ADOX.DataTypeEnum.adDouble);
            dbCat.Tables.Append(tableActualData);

            ADOX.Table tablePredictedData = new ADOX.Table() { Name = "Predicted Data" };
            tablePredictedData.Columns.Append("ID", ADOX.DataTypeEnum.adInteger, 4);
            tablePredictedData.Columns.Append("Date", ADOX.DataTypeEnum.adInteger);
            tablePredictedData.Columns.Append("P-High", ADOX.DataTypeEnum.adDouble);
            tablePredictedData.Columns.Append("P-Low", ADOX.DataTypeEnum.adDouble);
            tablePredictedData.Columns.Append("P-Close", ADOX.DataTypeEnum.adDouble);
            tablePredictedData.Columns.Append("PTS", ADOX.DataTypeEnum.adDouble);
            tablePredictedData.Columns.Append("PTM", ADOX.DataTypeEnum.adDouble);
            tablePredictedData.Columns.Append("Index", ADOX.DataTypeEnum.adDouble);
            tablePredictedData.Columns.Append("Strength", ADOX.DataTypeEnum.adDouble);
            tablePredictedData.Columns.Append("TrndS", ADOX.DataTypeEnum.adDouble);
            tablePredictedData.Columns.Append("TrndM", ADOX.DataTypeEnum.adDouble);
            dbCat.Tables.Append(tablePredictedData);

            // Closes the connection Catalog.Create opened before Perform opens the same file
            // through OleDb.
            cn.Close();
        }

        /// <summary>
        /// Closes the given ADO connection and reopens it on one fixed file in the output folder.
        /// It then reads the type and defined size of the Actual Data Open column into locals;
        /// nothing is returned or written.
        /// </summary>
        void TestDatabase(ADODB.Connection connection)
        {
            string databasePath = @"C:\Program Files\Market Technologies\ZalveFen Intermarket Analysis Software\Database\USD-CAD  Cash.MDB";
            string connectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + databasePath
            + "; Jet OLEDB:Engine Type=5";

            Catalog dbCat = new Catalog();
            connection.Close();
            ((ADODB._Connection)connection).Open(connectionString);
            dbCat.ActiveConnection = connection;

            ADOX.Column column = dbCat.Tables["Actual Data"].Columns["Open"];
            ADOX.DataTypeEnum type = column.Type;
            int? definedSize = column.DefinedSize;
        }

        /// <summary>
        /// ADOX uses this to create the file and OleDb uses it to fill it, so both work with the
        /// same provider and Jet 4.0 format.
        /// </summary>
        string GetConnectionString(string mdbFilePath)
        {
            return "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + mdbFilePath + "; Jet OLEDB:Engine Type=5";
        }

        /// <summary>
        /// Turns "EURUSD.csv" into "EURUSD  Cash.MDB", with two spaces, in the fixed output folder.
        /// Two description lines naming the same file target one database, and the later line
        /// deletes and rebuilds it.
        /// </summary>
        string GetMdbFilePath(string sourceFileName)
        {
            string mdbFileName = Path.GetFileNameWithoutExtension(sourceFileName) + "  Cash.MDB";
            return Path.Combine(GetOutputPath(), mdbFileName);
        }
    }
}
