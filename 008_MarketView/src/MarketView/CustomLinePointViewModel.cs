/*
 * An observable price bar holding a timestamp and four value holders. Each setter goes through
 * SetProperty so that bound views are notified, with property names fetched through
 * ResourceStrings.Lookup. Create builds a bar collapsed to a single price.
 */
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Windows;

namespace MarketView { internal sealed class PriceBar : ObservableViewModel { private ModelView.Models.ValueHolder pMax; private ModelView.Models.ValueHolder pMin; private ModelView.Models.ValueHolder aMax; private ModelView.Models.ValueHolder aMin; private System.DateTime timeStamp;
	public PriceBar(){}
	public System.DateTime TimeStamp { get { return timeStamp; } set { this.SetProperty<System.DateTime>(ref timeStamp, value, ResourceStrings.Lookup(127566)); } }
	public ModelView.Models.ValueHolder PMax { get { return pMax; } set { this.SetProperty<ModelView.Models.ValueHolder>(ref pMax, value, ResourceStrings.Lookup(127585)); } }
	public ModelView.Models.ValueHolder PMin { get { return pMin; } set { this.SetProperty<ModelView.Models.ValueHolder>(ref pMin, value, ResourceStrings.Lookup(127594)); } }
	public ModelView.Models.ValueHolder AMax { get { return aMax; } set { this.SetProperty<ModelView.Models.ValueHolder>(ref aMax, value, ResourceStrings.Lookup(127603)); } }
	public ModelView.Models.ValueHolder AMin { get { return aMin; } set { this.SetProperty<ModelView.Models.ValueHolder>(ref aMin, value, ResourceStrings.Lookup(127612)); } }
	/// <summary>
	/// Each of the four fields gets its own ValueHolder, so changing one later leaves the others at
	/// the starting price.
	/// </summary>
	public static PriceBar Create(System.DateTime time, float price){return new PriceBar{TimeStamp = time, PMax = new ModelView.Models.ValueHolder{Value = price}, PMin = new ModelView.Models.ValueHolder{Value = price}, AMax = new ModelView.Models.ValueHolder{Value = price}, AMin = new ModelView.Models.ValueHolder{Value = price}};}
} }
