/*
 * Holds one market's identity, category and group settings, type flags and its list of Symbol
 * objects, with XML save and load, copy and snapshot rollback. Scalar settings sit in the private
 * MyData struct and are set through SetWithNotification; the symbol methods work on the list held
 * in current.Symbols. GroupId and GroupName read an alternate group when one is set, while
 * OriginalGroupId and OriginalGroupName give the stored group. GetContractType maps the market
 * type to a contract kind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Shared;
using Utility.Helpers;

namespace DataModel
{
  /// <summary>
  /// A market definition with its symbols; editable state lives in MyData so copy is one struct
  /// assignment, and backup one besides its own copy of the Symbols list.
  /// </summary>
  [Serializable]
  public class ComplexMarket : Entity
  {
    #region Members

    /// <summary>
    /// Between a backup and its clear or restore, holds the snapshot, whose Symbols is a separate
    /// list from current's.
    /// </summary>
    private Nullable<MyData> backup;
    private MyData current;
    /// <summary>
    /// Filled only by SetSymbols; AddSymbol, RemoveSymbol and ClearAllSymbols leave it unchanged,
    /// and being outside current it is neither copied nor rolled back.
    /// </summary>
    private Dictionary<long, string> symbolDescriptions;
    private bool HasFlag(MarketFlags flag) => Shared.Flags.GetFlag((uint)current.Flags, (uint)flag);

    #endregion

    #region Constructors

    public ComplexMarket()
    {
    }

    #endregion

    #region Entity Overrides

    /// <summary>
    /// Symbol elements are appended to the existing current.Symbols list, which must not be null
    /// (InitializeData creates it), so reading into a market that already has symbols adds to them.
    /// LicenseCode, Signature and AltGroupName are neither read nor written.
    /// </summary>
    protected override void DoReadXml(XElement element)
    {
      base.DoReadXml(element);
      current.MarketId = element.GetLongValue("MarketId", 0);
      current.MarketName = element.GetStringValue("MarketName");
      current.CategoryId = element.GetLongValue("CategoryId", 0);
      current.CategoryName = element.GetStringValue("CategoryName");
      current.MarketCategoryId = element.GetLongValue("MarketCategoryId", 0);
      current.GroupId = element.GetLongValue("GroupId", 0);
      current.GroupName = element.GetStringValue("GroupName");
      current.GroupType = element.GetEnumValue<GroupType>("GroupType");
      current.ExchangeSymbol = element.GetStringValue("ExchangeSymbol");
      current.ExchangeId = element.GetLongValue("ExchangeId", 0);
      current.Flags = element.GetIntValue("Flags", 0);
      current.MarketType = element.GetEnumValue<MarketType>("MarketType");
      current.AltGroupId = element.GetLongValue("AltGroupId", 0);
      element.ForEachItem("Symbols", "Symbol", (symbolElement) =>
      {
        var newSymbol = new Symbol();
        newSymbol.ReadXml(symbolElement, this);
        current.Symbols.Add(newSymbol);
      });
    }

    /// <summary>
    /// Enums are written by name and read back with GetEnumValue; Symbols becomes one wrapper
    /// element with a Symbol element per item, each filled by the symbol's own WriteXml.
    /// </summary>
    protected override void DoWriteXml(XmlWriter writer)
    {
      base.DoWriteXml(writer);
      writer.WriteElementLong("MarketId", current.MarketId);
      writer.WriteElementString("MarketName", current.MarketName);
      writer.WriteElementLong("CategoryId", current.CategoryId);
      writer.WriteElementString("CategoryName", current.CategoryName);
      writer.WriteElementLong("MarketCategoryId", current.MarketCategoryId);
      writer.WriteElementLong("GroupId", current.GroupId);
      writer.WriteElementString("GroupName", current.GroupName);
      writer.WriteElementString("GroupType", current.GroupType.ToString());
      writer.WriteElementString("ExchangeSymbol", current.ExchangeSymbol);
      writer.WriteElementLong("ExchangeId", current.ExchangeId);
      writer.WriteElementInt("Flags", current.Flags);
      writer.WriteElementString("MarketType", current.MarketType.ToString());
      writer.WriteElementLong("AltGroupId", current.AltGroupId);
      writer.WriteStartElement("Symbols");
      foreach (var item in current.Symbols)
      {
        writer.WriteStartElement("Symbol");
        item.WriteXml(writer);
        writer.WriteEndElement();
      }
      writer.WriteEndElement();
    }

    /// <summary>
    /// The struct assignment copies the List reference, so both markets then hold the same Symbols
    /// list object and adding to or clearing one shows in the other. symbolDescriptions and
    /// ExtraCategoryIds are not copied.
    /// </summary>
    protected override void DoCopy(Entity source)
    {
      base.DoCopy(source);
      var c = source as ComplexMarket;
      if (c != null)
      {
        current = c.current;
      }
    }

    #endregion

    #region State Data Interactions

    /// <summary>
    /// GroupType and MarketType start as Cancelled, so a fresh market's GetContractType gives None.
    /// LicenseCode, Signature and AltGroupName are not set here, and the LicenseCode and Signature
    /// getters pass null through.
    /// </summary>
    protected override void InitializeData()
    {
      base.InitializeData();
      current.MarketId = 0;
      current.MarketName = string.Empty;
      current.CategoryId = 0;
      current.CategoryName = string.Empty;
      current.MarketCategoryId = 0;
      current.GroupId = 0;
      current.GroupName = string.Empty;
      current.GroupType = GroupType.Cancelled;
      current.ExchangeSymbol = string.Empty;
      current.ExchangeId = 0;
      current.Flags = 0;
      current.MarketType = MarketType.Cancelled;
      current.Symbols = new List<Symbol>();
      current.AltGroupId = 0;
    }

    protected override void DoBackupInstanceData()
    {
      base.DoBackupInstanceData();
      // The snapshot holds its own copy of the Symbols list, so symbol adds and removes made
      // during the edit are undone by a restore.
      var data = current;
      // Only the list is copied: the Symbol objects are shared, so edits to a symbol's own
      // properties are not undone by a restore.
      data.Symbols = new List<Symbol>(current.Symbols);
      backup = data;
    }

    protected override void DoClearBackupData()
    {
      base.DoClearBackupData();
      backup = null;
    }

    /// <summary>
    /// Must follow DoBackupInstanceData, since backup.Value throws InvalidOperationException with
    /// no snapshot held. The restored list is the snapshot's own, so current no longer shares a
    /// list with a copy source or a SetSymbols caller.
    /// </summary>
    protected override void DoRestoreInstanceData()
    {
      base.DoRestoreInstanceData();
      current = backup.Value;
      backup = null;
    }

    protected override void Validate()
    {
      base.Validate();
    }

    #endregion

    #region Properties

    public long MarketId
    {
      get { return current.MarketId; }
      set { this.SetWithNotification(ref current.MarketId, value, "MarketId"); }
    }

    /// <summary>
    /// String setters store EmptyIfNull(value), so null is saved as empty; the getters apply it too
    /// for fields never set.
    /// </summary>
    public string MarketName
    {
      get { return StringHelper.EmptyIfNull(current.MarketName); }
      set { this.SetWithNotification(ref current.MarketName, StringHelper.EmptyIfNull(value), "MarketName"); }
    }

    public long CategoryId
    {
      get { return current.CategoryId; }
      set { this.SetWithNotification(ref current.CategoryId, value, "CategoryId"); }
    }

    public string CategoryName
    {
      get { return StringHelper.EmptyIfNull(current.CategoryName); }
      set { this.SetWithNotification(ref current.CategoryName, StringHelper.EmptyIfNull(value), "CategoryName"); }
    }

    public long MarketCategoryId
    {
      get { return current.MarketCategoryId; }
      set { this.SetWithNotification(ref current.MarketCategoryId, value, "MarketCategoryId"); }
    }

    /// <summary>
    /// Reads AltGroupId whenever it is above zero, else GroupId, while the setter writes only
    /// GroupId. Example: GroupId 5 with AltGroupId 12 reads 12; setting GroupId to 7 still reads 12
    /// until AltGroupId is 0 or below, and OriginalGroupId gives 7.
    /// </summary>
    public long GroupId
    {
      get { return (current.AltGroupId > 0) ? current.AltGroupId : current.GroupId; }
      set { this.SetWithNotification(ref current.GroupId, value, "GroupId"); }
    }
    public long AltGroupId
    {
      get { return current.AltGroupId; }
      set { this.SetWithNotification(ref current.AltGroupId, value, "AltGroupId"); }
    }

    /// <summary>
    /// A non-blank AltGroupName wins over GroupName. The id and name overrides are independent, so
    /// an AltGroupId with no AltGroupName gives the alternate id with the stored name.
    /// </summary>
    public string GroupName
    {
      get
      {
        if (current.AltGroupName.IsBlank())
        {
          return StringHelper.EmptyIfNull(current.GroupName);
        }
        else
        {
          return current.AltGroupName;
        }
      }
      set { this.SetWithNotification(ref current.GroupName, StringHelper.EmptyIfNull(value), "GroupName"); }
    }

    public string AltGroupName
    {
      get { return StringHelper.EmptyIfNull(current.AltGroupName); }
      set { this.SetWithNotification(ref current.AltGroupName, StringHelper.EmptyIfNull(value), "AltGroupName"); }
    }

    public long OriginalGroupId
    {
      get { return current.GroupId; }
    }

    public string OriginalGroupName
    {
      get { return StringHelper.EmptyIfNull(current.GroupName); }
    }

    public GroupType GroupType
    {
      get { return current.GroupType; }
      set { this.SetWithNotification(ref current.GroupType, value, "GroupType"); }
    }

    public string ExchangeSymbol
    {
      get { return StringHelper.EmptyIfNull(current.ExchangeSymbol); }
      set { this.SetWithNotification(ref current.ExchangeSymbol, StringHelper.EmptyIfNull(value), "ExchangeSymbol"); }
    }

    public long ExchangeId
    {
      get { return current.ExchangeId; }
      set { this.SetWithNotification(ref current.ExchangeId, value, "ExchangeId"); }
    }

    public string LicenseCode
    {
      get { return current.LicenseCode; }
      set { this.SetWithNotification(ref current.LicenseCode, value, "LicenseCode"); }
    }

    public string Signature
    {
      get { return current.Signature; }
      set { this.SetWithNotification(ref current.Signature, value, "Signature"); }
    }

    public int Flags
    {
      get { return current.Flags; }
      set { this.SetWithNotification(ref current.Flags, value, "Flags"); }
    }

    public MarketType MarketType
    {
      get { return current.MarketType; }
      set { this.SetWithNotification(ref current.MarketType, value, "MarketType"); }
    }

    /// <summary>
    /// Replaced only through SetExtraCategoryIds, which stores a new array from the sequence or an
    /// empty one for null; it is not saved, copied or rolled back.
    /// </summary>
    public long[] ExtraCategoryIds { get; private set; } = new long[0];

    /// <summary>
    /// The market's primary category: its own category (its extra categories come after it).
    /// </summary>
    public long PrimaryCategory => CategoryId;

    /// <summary>
    /// The primary categories of a market that has several; the schema gives each market one
    /// (PrimaryCategory), so there is no list.
    /// </summary>
    public long[] PrimaryCategories => null;

    public bool IsCancelled => HasFlag(MarketFlags.Cancelled);
    public bool IsEODOnly => HasFlag(MarketFlags.EODOnly);
    public bool IsIntermarket => HasFlag(MarketFlags.Intermarket);
    public bool IsOptional => HasFlag(MarketFlags.Optional);
    public bool HasPredictions => HasFlag(MarketFlags.WithPredictions);
    public bool EverydayTrading => HasFlag(MarketFlags.EverydayTrading);

    public void SetExtraCategoryIds(IEnumerable<long> extraCategoryIds) => ExtraCategoryIds = extraCategoryIds?.ToArray() ?? new long[0];

    /// <summary>
    /// Returns the live list, not a copy: changes made through it skip AddSymbol's MarketId
    /// handling and raise no notification.
    /// </summary>
    public List<Symbol> GetSymbols()
    {
      return current.Symbols;
    }

    /// <summary>
    /// Until SetSymbols runs, each call returns a new empty dictionary, so entries added to it are
    /// not kept.
    /// </summary>
    public Dictionary<long, string> MarketSymbolDescriptions() => symbolDescriptions ?? new Dictionary<long, string>();

    /// <summary>
    /// Adopts the given list itself and returns false for null or for the list already held.
    /// Symbols whose MarketId is this ID have pending changes accepted; others are kept as they
    /// are. The list is replaced before the description map is built, so two symbols sharing an Id
    /// make ToDictionary throw with the new list in place and the old map kept. No notification is
    /// raised.
    /// </summary>
    public bool SetSymbols(List<Symbol> symbols)
    {
      if (symbols != null && !ReferenceEquals(current.Symbols, symbols))
      {
        foreach (var s in symbols.Where(s => s.MarketId == this.ID))
        {
          if (s.IsChanged)
            s.AcceptChanges();
        }

        current.Symbols = symbols;
        symbolDescriptions = symbols.ToDictionary(x => x.Id, x => x.Description);
        return true;
      }
      else
      {
        return false;
      }
    }

    /// <summary>
    /// Returns false for null or a symbol List.Contains already finds. A symbol from another market
    /// gets this ID as its MarketId and then has its changes accepted if it reports any. No
    /// notification is raised.
    /// </summary>
    public bool AddSymbol(Symbol symbol)
    {
      if (symbol != null && !HasSymbol(symbol))
      {
        if (symbol.MarketId != ID)
        {
          symbol.MarketId = ID;
          if (symbol.IsChanged)
            symbol.AcceptChanges();
        }
        current.Symbols.Add(symbol);
        return true;
      }
      else
      {
        return false;
      }
    }

    public bool RemoveSymbol(Symbol symbol)
    {
      if (symbol != null && HasSymbol(symbol))
      {
        current.Symbols.Remove(symbol);
        return true;
      }
      else
      {
        return false;
      }
    }

    public bool HasSymbol(Symbol symbol) => current.Symbols.Contains(symbol);
    public bool HasSymbolId(long symbolId) => current.Symbols.Any(s => s.Id == symbolId);

    /// <summary>
    /// The only symbol method that raises notifications, named Symbols, and only when the list had
    /// items. It clears in place, so a market sharing the list through DoCopy or SetSymbols sees it
    /// empty too.
    /// </summary>
    public bool ClearAllSymbols()
    {
      if (current.Symbols.Any())
      {
        NotifyPropertyChanging("Symbols");
        current.Symbols.Clear();
        NotifyPropertyChanged("Symbols");
        return true;
      }
      else
      {
        return false;
      }
    }

    #endregion

    #region Public Methods

    public override string ToString()
    {
      return StringHelper.FormatWith("{0} ({1})", base.ToString(), MarketName);
    }

    /// <summary>
    /// A cash market (stock, index, currency) trades one continuous contract.
    /// </summary>
    public bool IsCash => GetContractType() == ContractType.FutureCash;

    /// <summary>
    /// Market types not listed here, including Cancelled, give ContractType.None.
    /// </summary>
    public ContractType GetContractType()
    {
      var contractType = ContractType.None;
      // Example: Index gives FutureCash, so IsCash is true; Future gives FutureContract, and
      // Option gives None.
      switch (MarketType)
      {
        case MarketType.Future:
          contractType = ContractType.FutureContract;
          break;
        case MarketType.Option:
          contractType = ContractType.None;
          break;
        case MarketType.Stock:
        case MarketType.Index:
        case MarketType.Currency:
          contractType = ContractType.FutureCash;
          break;
      }
      return contractType;
    }

    #endregion

    #region MyData

    /// <summary>
    /// Members are plain fields so SetWithNotification can take them by ref. All but Symbols are
    /// value types or strings, so struct copies are independent apart from that list, which
    /// DoBackupInstanceData copies by hand.
    /// </summary>
    private struct MyData
    {
      public long MarketId;
      public string MarketName;
      public long CategoryId;
      public string CategoryName;
      public long MarketCategoryId;
      public long GroupId;
      public string GroupName;
      public GroupType GroupType;
      public string ExchangeSymbol;
      public long ExchangeId;
      public int Flags;
      public MarketType MarketType;
      public string LicenseCode;
      public string Signature;
      public long AltGroupId;
      public string AltGroupName;
      public List<Symbol> Symbols;
    }

    #endregion
  }
}
