/*
 * Refreshes the shared currency exchange cache on a background task, using an XML file on disk as
 * a persistent copy. The file is loaded into CurrencyExchangeCache.Instance first. A fresh
 * download replaces it only when the authority changed or the loaded data is at least an hour old,
 * and the downloaded data is then written back to the same file.
 */
namespace BusinessServer
{
    using MDBroker;
    using DataModel;
    using Shared;
    using System;
    using System.IO;
    using System.Xml.Serialization;
    using System.Threading.Tasks;
    using Utility.Logging;

    public class CurrencyExchangeManager
    {
        /// <summary>
        /// Returns at once; the load, refresh and save run on the started task.
        /// </summary>
        public static void UpdateCurrencyExchangeCache(bool authorityChanged)
        {
            Utility.Helpers.TaskHelper.StartNew(Task.Factory, "UpdateCurrencyExchange", () =>
            {
                string filePath = PathManager.Instance.CurrencyExchangeFilePath;
                try
                {
                    try
                    {
                        // If the file is missing or fails to parse, Instance keeps whatever it
                        // held before.
                        if (File.Exists(filePath))
                        {
                            var xml = File.ReadAllText(filePath);
                            var xs = new XmlSerializer(typeof(CurrencyExchangeCache));
                            var sr = new StringReader(xml);
                            CurrencyExchangeCache.Instance = (CurrencyExchangeCache)xs.Deserialize(sr);
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex, "Read from XML file {0} failed", filePath);
                    }

                    // The two-hour default forces a download when there is no cached instance at
                    // all.
                    var hourDiff = TimeSpan.FromHours(2);

                    if (CurrencyExchangeCache.Instance != null)
                    {
                        hourDiff = DateTime.Now - CurrencyExchangeCache.Instance.LastUpdate;
                    }

                    if (authorityChanged || hourDiff.TotalHours >= 1)
                    {
                        // If the download throws, the outer catch swallows it silently and the
                        // file is not rewritten.
                        CurrencyExchangeCache.Instance = DownloadTODS.GetCurrencyExchangesFromTODS();

                        try
                        {
                            var xs = new XmlSerializer(typeof(CurrencyExchangeCache));
                            var xml = new StringWriter();
                            xs.Serialize(xml, CurrencyExchangeCache.Instance);
                            File.WriteAllText(filePath, xml.ToString());
                        }
                        catch (Exception ex)
                        {
                            Log.Error(ex, "Write to XML file {0} failed", filePath);
                        }
                    }
                }
                catch
                {
                }
            }
            );
        }
    }
}
