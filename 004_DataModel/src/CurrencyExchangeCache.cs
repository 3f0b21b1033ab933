/*
 * Holds currency exchange entries and their last update time, with one shared static instance.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace DataModel;

public class CurrencyExchangeCache {

    public DateTime LastUpdate;

    /// <summary>
    /// Starts empty rather than null.
    /// </summary>
    public List<CurrencyExchange> items = new();

    [XmlIgnore]
    public static CurrencyExchangeCache Instance = new();

    public CurrencyExchangeCache() {
    }

}
