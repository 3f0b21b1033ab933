using System;
using System.IO;
using System.Linq;
using SD = System.Diagnostics;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using Utility;
using Utility.Helpers;


namespace MarketView
{
    /// <summary>
    /// Per-instrument deviation percent and note, kept in a static dictionary that is filled from
    /// the JSON file on first use and rewritten whole on every change.
    /// </summary>
    internal sealed class ProfitCache
    {
        /// <summary>
        /// The file sits in the parent of the current working directory, so its location follows
        /// whatever directory the process was started from.
        /// </summary>
        private static readonly String FileName = Path.Combine(Path.GetDirectoryName(Directory.GetCurrentDirectory()), "Configuration_");

        private static System.Collections.Generic.Dictionary<long, (decimal Percent, String Note)> DeviationParams = null;

        internal static void InitializeCache()
        {
            // Deleting the file and installing an empty dictionary discards every stored
            // deviation, and the later load skips the file because the dictionary is no longer
            // null.
            if (FileName.FileExists()) { System.IO.File.Delete(FileName); }

            DeviationParams = new System.Collections.Generic.Dictionary<long, (decimal, String)>();
        }

        internal static (decimal Percent, String Note) GetEntry(          long futureId, Shared.MarketType market)
        {
            try
            {
                LoadDeviationParams();
                if (DeviationParams.ContainsKey(futureId)) { return DeviationParams[futureId]; }
            }
            catch (Exception ex) { ex.LogError("Error load Deviations from file"); }

            // A missing id, or any load failure, yields the market default amount as the percent
            // with an empty note.
            return (GetProfitCalcAmount(market).AsDecimal(), "");
        }

        internal static void SetEntry(          long futureId, Shared.MarketType market, decimal percent, String note)
        {
            // Unlike reading, loading here is not caught, so a malformed file throws to the
            // caller.
            LoadDeviationParams();

            if (DeviationParams.ContainsKey(futureId))
            {
                DeviationParams[futureId] = (percent, note);
            }
            else if (GetProfitCalcAmount(market).AsDecimal() != percent || note != null)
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
                market.In(Shared.MarketType.MarginFob, Shared.MarketType.MarginFut)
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
                            "Id".PoN(entry.Key),
                            "V".PoN(entry.Value.Percent),
                            "N".PoN(entry.Value.Note ?? String.Empty),
                        }
                    ;
                })
            );

            // Up to three write attempts; the first success returns, and after three failures the
            // change stays only in memory.
            for (int tryNo = 0; tryNo < 3; tryNo++)
            {
                try
                {
                    File.WriteAllText(FileName, jArray.To<string>());
                    return;
                }
                catch (Exception ex) { ex.LogError("Error serialize Profit Calc Deveiation Params to {0} json, tryNo#{1}".I(tryNo, FileName)); }
            }
        }

        private static void LoadDeviationParams()
        {
            if (DeviationParams == null)
            {
                String fileName = FileName;
                if (fileName.FileExists())
                {
                    using (var sr = new StreamReader(fileName))
                    using (var jsonTextReader = new JsonTextReader(sr))
                    {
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

                DeviationParams = new System.Collections.Generic.Dictionary<long, (decimal, String)>();
            }
        }


    }
}
