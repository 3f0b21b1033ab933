/*
 * Keeps per-id overrides of a percent value and a note in a dictionary that mirrors a JSON array
 * file. The dictionary is loaded from the file lazily on the first get or set and is never
 * reloaded afterwards. GetEntry falls back to a default from the application context (contract
 * count for futures, share count otherwise) when an id has no override. SetEntry rewrites the
 * whole file after each stored change.
 */
using System;
using System.IO;
using System.Linq;
using SD = System.Diagnostics;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using Utility;
using Utility.Helpers;
using Utility.Logging;


namespace MarketView
{
    internal sealed class ProfitCache
    {
        /// <summary>
        /// Fixed once, when the type is initialized, from the parent of the current directory at
        /// that moment; later changes to the current directory do not move the file.
        /// </summary>
        private static readonly String FileName = Path.Combine(Path.GetDirectoryName(Directory.GetCurrentDirectory()), "Configuration_");

        /// <summary>
        /// Null means "not loaded yet"; LoadDeviationParams replaces it on first use.
        /// </summary>
        private static System.Collections.Generic.Dictionary<long, (decimal Percent, String Note)> DeviationParams = null;

        /// <summary>
        /// Deletes the file and installs an empty dictionary, so later loads never read old
        /// entries.
        /// </summary>
        internal static void InitializeCache()
        {
            if (File.Exists(FileName)) { System.IO.File.Delete(FileName); }

            DeviationParams = new System.Collections.Generic.Dictionary<long, (decimal, String)>();
        }

        internal static (decimal Percent, String Note) GetEntry(          long futureId, Shared.MarketType market)
        {
            // A failed load is logged here and the default is returned; DeviationParams stays
            // null, so the next call reads the file again.
            try
            {
                LoadDeviationParams();
                if (DeviationParams.ContainsKey(futureId)) { return DeviationParams[futureId]; }
            }
            catch (Exception ex) { ex.Log("Error load Deviations from file"); }

            // Example: for a Future market this is NumberOfProfitCalcContracts as a decimal, with
            // an empty note.
            return ((decimal)GetProfitCalcAmount(market), "");
        }

        internal static void SetEntry(          long futureId, Shared.MarketType market, decimal percent, String note)
        {
            LoadDeviationParams();

            // Existing ids are always overwritten, even with the default value, so entries are
            // never removed.
            if (DeviationParams.ContainsKey(futureId))
            {
                DeviationParams[futureId] = (percent, note);
            }
            else if ((decimal)GetProfitCalcAmount(market) != percent || note != null)
            {
                DeviationParams.Add(futureId, (percent, note));
            }
            else
            {
                return;
            }

            WriteDeviationParamsFile();
        }

        public static int GetProfitCalcAmount(Shared.MarketType market)
        {
            return
                market.In(Shared.MarketType.Future, Shared.MarketType.FuturesOnly)
                    ? ModelView.Models.ApplicationContext.Instance.NumberOfProfitCalcContracts
                    : ModelView.Models.ApplicationContext.Instance.NumberOfProfitCalcShares
            ;
        }


        private static void WriteDeviationParamsFile()
        {
            var jArray = new JArray(
                DeviationParams.Select(entry =>
                {
                    return
                        new JObject
                        {
                            new JProperty("Id", entry.Key),
                            new JProperty("V", entry.Value.Percent),
                            new JProperty("N", entry.Value.Note ?? String.Empty),
                        }
                    ;
                })
            );

            // Up to three attempts; if all fail, the change is kept only in memory and the caller
            // is not told.
            for (int tryNo = 0; tryNo < 3; tryNo++)
            {
                try
                {
                    File.WriteAllText(FileName, jArray.To<string>());
                    return;
                }
                catch (Exception ex) { ex.Log(string.Format("Error serialize Profit Calc Deveiation Params to {0} json, tryNo#{1}", tryNo, FileName)); }
            }
        }

        private static void LoadDeviationParams()
        {
            if (DeviationParams == null)
            {
                String fileName = FileName;
                if (File.Exists(fileName))
                {
                    using (var sr = new StreamReader(fileName))
                    using (var jsonTextReader = new JsonTextReader(sr))
                    {
                        // ToDictionary throws on a duplicate Id; null notes become empty strings.
                        DeviationParams =
                            ((JArray)JToken.ReadFrom(jsonTextReader))
                                .Select(jt =>
                                {
                                    return
                                        (
                                            Id: jt["Id"].To<long>(),
                                            Pc: jt["V"].To<decimal>(),
                                            Note: jt["N"].To<String>()
                                        )
                                    ;
                                })
                            .ToDictionary(a => a.Id, a => (Percent: a.Pc, Note: a.Note ?? String.Empty))
                        ;
                        return;
                    }
                }

                // With no file, loading starts from an empty dictionary.
                DeviationParams = new System.Collections.Generic.Dictionary<long, (decimal, String)>();
            }
        }


    }
}
