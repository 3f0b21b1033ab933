using System;
using System.Linq;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using Shared;
using Utility.Helpers;


#pragma warning disable ERP022 // Unobserved exception in method

namespace DataModel
{
	/// <summary>
	/// Template Object.  View information that can be placed onto new Views
	/// Primary Data:
	///		Hidden
	///		TemplateView
	/// </summary>
	[Serializable]
	public class Template : TemplateBase
	{
		/// <summary>
		/// Backup holds its own copy of the dictionary, so changes made to the dictionary after a
		/// backup are undone by a restore.
		/// </summary>
		private Template.MyData current;
		private Nullable<Template.MyData> backup;

		/// <summary>
		/// Gets the type for a view.
		/// </summary>
		/// <typeparam name="T">Type to get for the view.</typeparam>
		/// <returns>Viewtype for the view.</returns>
		private ViewType GetViewType<T>()
			where T : ISerializableView
		{
			return this.GetViewType(typeof(T));
		}

		/// <summary>
		/// Gets the type for a view.
		/// </summary>
		/// <param name="type">Type to get for the view.</param>
		/// <returns>Viewtype for the view.</returns>
		private ViewType GetViewType(Type type)
		{
			if (type == typeof(Chart))
			{
                return ViewType.Chart;
			}
			if (type == typeof(HistoryGrid))
			{
                return ViewType.HistoryGrid;
			}

            if (type == typeof(IntelliScanGrid))
            {
                return ViewType.IntelliScanGrid;
            }

			// Only Chart, HistoryGrid and IntelliScanGrid map to a ViewType; any other view type
			// throws here.
			throw new Exception(StringHelper.FormatWith("Invalid view type {0}", type));
		}

		/// <summary>
		/// Gets the type for a view.
		/// </summary>
		/// <param name="templateView">Template view to get for the view.</param>
		/// <returns>Viewtype for the view.</returns>
		private ViewType GetViewType(ISerializableView templateView)
		{
			return this.GetViewType(templateView.GetType());
		}

		/// <summary>
		/// Gets the template view type matching the specified view.
		/// </summary>
		/// <param name="view">View to get template for.</param>
		/// <returns>Template type for the specified view.</returns>
		private ISerializableView GetTemplateViewFor(View view)
		{
			ViewType viewType = this.GetViewType(view.GetType());
			return this.GetTemplateViewFor(viewType);
		}

		/// <summary>
		/// Initializes a new instance of Template
		/// </summary>
		public Template()
			: base()
		{
		}
		
		/// <summary>
		/// Reads XML from file
		/// </summary>
		/// <param name="element">The element data.</param>
		protected override void DoReadXml(XElement element)
		{
			base.DoReadXml(element);
			// The Standard template can never be hidden, whatever the file says.
			this.IsHidden = XmlHelper.GetBoolValue(element, "Hidden", false) && CanHideTemplate;
			element.ForEachItem("TemplateViews", "Chart", chartElement =>
			{
				var templateView = new Chart();
				templateView.ReadXml(chartElement, this);
				// Add throws if a view type appears twice under TemplateViews.
				this.current.TemplateViews.Add(ViewType.Chart, templateView);
			});
			element.ForEachItem("TemplateViews", "HistoryGrid", gridElement =>
			{
				var templateView = new HistoryGrid();
				templateView.ReadXml(gridElement, this);
				this.current.TemplateViews.Add(ViewType.HistoryGrid, templateView);
			});
			element.ForEachItem("TemplateViews", "IntelliScanGrid", intelliScanElement =>
			{
				var templateView = new IntelliScanGrid();
				templateView.ReadXml(intelliScanElement, this);
				this.current.TemplateViews.Add(ViewType.IntelliScanGrid, templateView);
			});
		}

		/// <summary>
		/// Writes XML to file
		/// </summary>
		/// <param name="writer">A XmlWriter</param>
		protected override void DoWriteXml(XmlWriter writer)
		{
			base.DoWriteXml(writer);
			writer.WriteElementBool("Hidden", this.current.Hidden);

			writer.WriteStartElement("TemplateViews");

			writer.WriteStartElement("Chart");
			// Empty elements are still written for missing views, so reading will skip them.
			var chartTemplateView = this.current.TemplateViews.ItemWithKeyOrDefault(ViewType.Chart) as Chart;
			// BeforeSave must run before the chart is written, as it also does in ApplyFrom.
			chartTemplateView?.BeforeSave();
			chartTemplateView?.WriteXml(writer);
			writer.WriteEndElement();

			writer.WriteStartElement("HistoryGrid");
			(this.current.TemplateViews.ItemWithKeyOrDefault(ViewType.HistoryGrid) as HistoryGrid)?.WriteXml(writer);
			writer.WriteEndElement();

			writer.WriteStartElement("IntelliScanGrid");
			(this.current.TemplateViews.ItemWithKeyOrDefault(ViewType.IntelliScanGrid) as IntelliScanGrid)?.WriteXml(writer);
			writer.WriteEndElement();

			writer.WriteEndElement();
		}
		
		/// <summary>
		/// Copies one object's data to another.
		/// </summary>
		/// <param name="source">Source object</param>
		protected override void DoCopy(Entity source)
		{
			base.DoCopy(source);
			Template templateModel = source as Template;
			if (templateModel != null)
			{
				// Each source view is recreated through ApplyFrom, so this template holds its own
				// copies and points them at this RefID.
				this.current.TemplateViews = new Dictionary<ViewType, ISerializableView>();
				foreach (ISerializableView templateView in templateModel.GetTemplateViews())
				{
                    this.ApplyFrom(templateView, false);
				}
			}
		}

		/// <summary>
		/// Initialize instance to default values.
		/// </summary>
		protected override void InitializeData()
		{
			base.InitializeData();
			this.current.TemplateViews = new Dictionary<ViewType, ISerializableView>();
		}

		/// <summary>
		/// Backup instance data (this will be called some time before changing the objects data).
		/// </summary>
		protected override void DoBackupInstanceData()
		{
			base.DoBackupInstanceData();
			var data = this.current;
			data.TemplateViews = new Dictionary<ViewType, ISerializableView>(this.current.TemplateViews);
			this.backup = data;
		}

		/// <summary>
		/// Clear instance backup data.
		/// </summary>
		protected override void DoClearBackupData()
		{
			base.DoClearBackupData();
			this.backup = null;
		}

		/// <summary>
		/// Restore instance data (this will be called some time after changing the objects data).
		/// </summary>
		protected override void DoRestoreInstanceData()
		{
			base.DoRestoreInstanceData();
			this.current = this.backup.Value;
			this.backup = null;
		}

		/// <summary>
		/// Internal validation method.
		/// </summary>
		protected override void Validate()
		{
			base.Validate();
		}

		#region Model Properties
		public bool IsStandardTemplate => IsSystemTemplate && Name.IsSame("Standard");

		public bool IsSectorFlowTemplate => IsSystemTemplate && Name.IsSame("SectorFlow");

		public bool CanHideTemplate => !IsStandardTemplate;

		/// <summary>
		/// The template whose history grid settings a new history grid of this template takes;
		/// null for its own. Not saved.
		/// </summary>
		public Guid? History { get; set; }

		public bool IsVisible => !this.IsHidden;

		/// <summary>
		/// Gets or sets a value indicating whether the template is hidden.
		/// </summary>
		public bool IsHidden
		{
			get
			{
				return this.current.Hidden && CanHideTemplate;
			}

			set
			{
				// The stored flag can stay true for the Standard template, but the getter still
				// reports it as visible.
				this.SetWithNotification(ref this.current.Hidden, value, "IsHidden");
			}
		}
		#endregion

		protected override void RefIdChanged(Guid newRefId)
		{
			foreach (var templateView in this.GetTemplateViews())
			{
				// Keeps every view's TemplateRefID in line with the template's RefID.
				templateView.TemplateRefID = newRefId;
			}
		}

		/// <summary>
		/// Add or replace an existing view in the template.
		/// </summary>
		/// <param name="templateView">Template to add/replace with.</param>
		/// <returns>
		///   <c>true</c> if the view was successfully added or replaced; otherwise, <c>false</c>.
		/// </returns>
		public bool AddOrReplaceTemplateView(ISerializableView templateView)
		{
			if (templateView == null)
			{
				return false;
			}

			ViewType viewType = this.GetViewType(templateView);
			this.NotifyPropertyChanging("TemplateViews");
			templateView.TemplateRefID = this.RefID;
			// Each view type has one slot, so adding a view replaces any earlier view of the same
			// type.
			this.current.TemplateViews[viewType] = templateView;
			this.NotifyPropertyChanged("TemplateViews");

			return true;
		}

		/// <summary>
		/// Gets the template view matching the specified view type.
		/// </summary>
		/// <param name="viewType">ViewType to get a matching template for.</param>
		/// <returns>Template view matching the specified viewtype.</returns>
		public ISerializableView GetTemplateViewFor(ViewType? viewType)
		{
			if (viewType == null)
			{
				return null;
			}

			ISerializableView templateView = null;
			this.current.TemplateViews.TryGetValue(viewType.Value, out templateView);
			return templateView;
		}

		/// <summary>
		/// Gets the template view matching specified type of chart view.
		/// </summary>
		/// <typeparam name="T">Type of chart view to get the template for.</typeparam>
		/// <returns>Template view matching the specified chart type.</returns>
		public T GetTemplateView<T>()
			where T : ISerializableView
		{
			return (T)this.GetTemplateViewFor(this.GetViewType<T>());
		}

		/// <summary>
		/// Determines whether a view is contained in the template.
		/// </summary>
		/// <param name="viewType">The view type.</param>
		/// <returns>
		///   <c>true</c> if the specified view type has view; otherwise, <c>false</c>.
		/// </returns>
		public bool HasViewFor(ViewType viewType)
		{
			return this.GetTemplateViewFor(viewType) != null;
		}

		/// <summary>
		/// Remove a view from the template.
		/// </summary>
		/// <param name="viewType">View type that should be removed.</param>
		/// <returns>
		///   <c>true</c> if the view was successfully removed from the template; otherwise, <c>false</c>.
		/// </returns>
		public bool RemoveTemplateViewFor(ViewType viewType)
		{
			if (!this.current.TemplateViews.ContainsKey(viewType))
			{
				return false;
			}

			this.NotifyPropertyChanging("TemplateViews");
			var result = this.current.TemplateViews.Remove(viewType);
			this.NotifyPropertyChanged("TemplateViews");

			return result;
		}

		/// <summary>
		/// Clear all views from the template.
		/// </summary>
		public void ClearTemplateViews()
		{
			// No change notifications are raised here, unlike the add and remove methods.
			this.current.TemplateViews.Clear();
		}

		/// <summary>
		/// Gets the template views.
		/// </summary>
		/// <returns>All template views beloging to this template.</returns>
		public List<ISerializableView> GetTemplateViews()
		{
			return this.current.TemplateViews.Values.ToList();
		}

		/// <summary>
		/// Copies data from any kind of view.
		/// </summary>
		/// <param name="view">View from which to be copied.</param>
		/// <param name="preserveLineStyles">if set to <c>true</c> line styles that have been set in template should be preserved after referencing view.</param>
		public void ApplyFrom(IView view, bool preserveLineStyles = false)
		{
			if (view is not ICloneableView cloneableView)
			{
				return;
			}

			// The view's runtime type needs a public parameterless constructor.
			var templateView = (ISerializableView)Activator.CreateInstance(view.GetType());
			templateView.BeginConstructing();

			var prevSettings = this.GetTemplateViewFor(this.GetViewType(templateView));

			// Non-empty line styles are saved by ItemKey from the previous chart template, so they
			// can be put back on lines the copy leaves blank.
			Dictionary<string, string> lineStyles = preserveLineStyles switch
			{
				true when prevSettings is Chart prev => prev.Lines
					  .Where(l => l.Style.HasValue())
					  .ToDictionary(l => l.ItemKey, l => l.Style),
				_ => null
			};

			var chartView = cloneableView as Chart;

			chartView?.BeforeSave();
			var rms = chartView?.GetRiskManagementTools() ?? Array.Empty<RiskManagement>();
			// Risk management tools are taken off the source chart during the copy so they never
			// go into the template.
			chartView?.SetRiskManagementTools(Enumerable.Empty<RiskManagement>());

			cloneableView.CopyTo(templateView);

			templateView.EndConstructing();

			// They are put back only if there were any, which keeps the source chart as it was.
			if (rms.IsAny())
			{
				chartView?.SetRiskManagementTools(rms);
			}

			// restore line styles
			lineStyles?.ForEach(ls =>
			{
				if (templateView is Chart chart &&
					chart.Lines.FirstOrDefault(l => l.ItemKey == ls.Key) is Line line && line.Style.IsBlank())
					line.Style = ls.Value;
			});


			this.AddOrReplaceTemplateView(templateView);
		}

		/// <summary>
		/// Applies the template to view.
		/// </summary>
		/// <param name="view">View to which template should be applied.</param>
		public void ApplyTemplateToView(View view)
		{
			// A template without a RefID is left out, so views never get an empty TemplateRefID.
			if (this.RefID == Guid.Empty)
			{
				return;
			}

			view.TemplateRefID = this.RefID;

			if (this.GetTemplateViewFor(view) is ICloneableView templateModel)
			{
				templateModel.CopyTo(view);
			}
		}

		/// <summary>
		/// Creates a new chart with chart base settings.
		/// </summary>
		public Chart NewChart()
		{
			var chartSettings = this.GetTemplateView<Chart>();
			if (chartSettings == null)
			{
				return null;
			}

			Chart chartView = new Chart();
			chartView.BeginConstructing();
			chartView.Name = "New Chart";
			chartSettings.CopyTo(chartView);
			chartView.EndConstructing();
			return chartView;
		}


		/// <summary>
		/// Creates a new history grid with history grid base settings.
		/// </summary>
		public HistoryGrid NewHistoryGrid()
		{
			var gridSettings = this.GetTemplateView<HistoryGrid>();
			if (gridSettings == null)
			{
				return null;
			}

			HistoryGrid historyGridView = new HistoryGrid();
			historyGridView.BeginConstructing();
			historyGridView.Name = "New History Grid";
			gridSettings.CopyTo(historyGridView);
			historyGridView.EndConstructing();
			return historyGridView;
		}

        /// <summary>
        /// Creates a new intelliscan grid with intelliscan grid base settings.
        /// </summary>
        public IntelliScanGrid NewIntelliScanGrid()
        {
            var gridSettings = this.GetTemplateView<IntelliScanGrid>();
            if (gridSettings == null)
            {
                // IntelliScan throws when its template view is missing, while chart and history
                // grid return null.
                throw new Exception($"'{Name}' template for Intelliscan is corrupted");
            }

            IntelliScanGrid intelliScanView = new IntelliScanGrid();
            intelliScanView.BeginConstructing();
            intelliScanView.Name = "New IntelliScan Grid";
            gridSettings.CopyTo(intelliScanView);
            intelliScanView.EndConstructing();
            return intelliScanView;
        }

		private struct MyData
		{
			#region Model Data
			/// <summary>
			/// Gets a objects representing the Template Views.
			/// </summary>
			public Dictionary<ViewType, ISerializableView> TemplateViews
			{
				get;
				set;
			}

			/// <summary>
			/// Gets the Hidden state.
			/// </summary>
			public bool Hidden;
			#endregion
		}
	}
}
