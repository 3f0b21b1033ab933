using System.Collections;
using System.Collections.Generic;
using System.Windows;
using ModelView.Models;
using Shared;

namespace MarketView { internal sealed class PriceBarList : System.Collections.Generic.List<PriceBar> { public PriceBarList() {} public PriceBarList(int capacity) : base(capacity){} public PriceBarList(System.Collections.Generic.IEnumerable<PriceBar> collection) : base(collection){} } }
