namespace MarketView {
    using DataProvider;
    using Infragistics.Controls.Charts;
    using Infragistics.DragDrop;
    using Infragistics.Windows.Controls;
    using Infragistics.Windows.DataPresenter;
    using Infragistics.Windows.Editors;
    using Infragistics.Windows.Reporting;
    using Infragistics.Windows.Themes;
    using Microsoft.VisualBasic.FileIO;
    using ModelView;
    using ModelView.Controls;
    using ModelView.Views.Controls;
    using Newtonsoft.Json;
    using System.ComponentModel;
    using System.Drawing.Imaging;
    using System.Timers;
    using System.Windows;
    using System.Windows.Automation.Peers;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Forms;
    using System.Windows.Input;
    using System.Windows.Interactivity;
    
    
    internal sealed partial class PortfolioControl : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector, System.Windows.Markup.IStyleConnector {
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
                
            #line 149 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CanExecuteAddToIntelliScanCommand);
                
            #line default
                #line hidden
                
            #line 150 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.AddToIntelliScanCommand_Executed);
                
            #line default
                #line hidden
                return;
            case 2:
                
            #line 151 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.AddToIntelliScanDirectCommand_Executed);
                
            #line default
                #line hidden
                return;
            case 3:
                
            #line 152 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CanExecuteAddToPortfolioCommand);
                
            #line default
                #line hidden
                
            #line 153 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.AddToPortfolioCommand_Executed);
                
            #line default
                #line hidden
                return;
            case 4:
                
            #line 154 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CanExecuteCloseAllRelatedCommand);
                
            #line default
                #line hidden
                
            #line 155 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CloseAllRelatedCommand_Executed);
                
            #line default
                #line hidden
                return;
            case 5:
                
            #line 156 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CanExecuteClearCommand);
                
            #line default
                #line hidden
                
            #line 157 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.ClearCommand_Executed);
                
            #line default
                #line hidden
                return;
            case 6:
                
            #line 158 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.OpenDefaultCommand_Executed);
                
            #line default
                #line hidden
                return;
            case 7:
                
            #line 159 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.MarketDetailsCommand_Executed);
                
            #line default
                #line hidden
                return;
            case 8:
                
            #line 160 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CanExecuteOpenCommand);
                
            #line default
                #line hidden
                
            #line 161 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.OpenAllCommand_Executed);
                
            #line default
                #line hidden
                return;
            case 9:
                
            #line 162 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CanExecuteOpenCommand);
                
            #line default
                #line hidden
                
            #line 163 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.OpenChartCommand_Executed);
                
            #line default
                #line hidden
                return;
            case 10:
                
            #line 164 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CanExecuteOpenCommand);
                
            #line default
                #line hidden
                
            #line 165 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.OpenDefaultViewCommand_Executed);
                
            #line default
                #line hidden
                return;
            case 11:
                
            #line 166 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CanExecuteOpenCommand);
                
            #line default
                #line hidden
                
            #line 167 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.OpenGridCommand_Executed);
                
            #line default
                #line hidden
                return;
            case 12:
                
            #line 169 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CanExecuteOfflineOptionsCommand);
                
            #line default
                #line hidden
                
            #line 170 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.OfflineOptionsCommand_Executed);
                
            #line default
                #line hidden
                return;
            case 13:
                
            #line 171 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CanExecuteMakePortfolioAvailableOffline);
                
            #line default
                #line hidden
                
            #line 172 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.ExecuteMakePortfolioAvailableOffline);
                
            #line default
                #line hidden
                return;
            case 14:
                
            #line 173 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CanExecuteUploadPortfolioToTODS);
                
            #line default
                #line hidden
                
            #line 174 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.ExecuteUploadPortfolioToTODS);
                
            #line default
                #line hidden
                return;
            case 15:
                
            #line 175 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CanExecuteListOfMobilePortfolioInTODS);
                
            #line default
                #line hidden
                
            #line 176 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.ExecuteListOfMobilePortfolioInTODS);
                
            #line default
                #line hidden
                return;
            case 16:
                
            #line 177 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CanExecutePropertiesCommand);
                
            #line default
                #line hidden
                
            #line 178 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.PropertiesCommand_Executed);
                
            #line default
                #line hidden
                return;
            case 17:
                
            #line 179 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CanExecuteRemoveFromPortfolioCommand);
                
            #line default
                #line hidden
                
            #line 180 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.RemoveFromPortfolioCommand_Executed);
                
            #line default
                #line hidden
                return;
            case 18:
                
            #line 181 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CanExecuteRemoveCategoryFromPortfolioCommand);
                
            #line default
                #line hidden
                
            #line 182 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.RemoveCategoryFromPortfolioCommand_Executed);
                
            #line default
                #line hidden
                return;
            case 19:
                
            #line 183 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CanExecuteCloseOpenViewCommand);
                
            #line default
                #line hidden
                
            #line 184 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CloseOpenViewCommand_Executed);
                
            #line default
                #line hidden
                return;
            case 20:
                
            #line 185 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CanExecuteRemoveCategoryFromOpenViewsCommand);
                
            #line default
                #line hidden
                
            #line 186 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.RemoveCategoryFromOpenViewsCommand_Executed);
                
            #line default
                #line hidden
                return;
            case 21:
                
            #line 187 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CanExecuteAddAllToIntelliScanCommand);
                
            #line default
                #line hidden
                
            #line 188 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.AddAllToIntelliScanCommand_Executed);
                
            #line default
                #line hidden
                return;
            case 22:
                
            #line 189 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CanExecuteAddAllToPortfolioCommand);
                
            #line default
                #line hidden
                
            #line 190 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.AddAllToPortfolioCommand_Executed);
                
            #line default
                #line hidden
                return;
            case 23:
                
            #line 191 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CanExecuteCloseAllOpenViewsCommand);
                
            #line default
                #line hidden
                
            #line 192 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CloseAllOpenViewsCommand_Executed);
                
            #line default
                #line hidden
                return;
            case 24:
                
            #line 193 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CanExecuteMovePortfolioItemToTopCommand);
                
            #line default
                #line hidden
                
            #line 194 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.MovePortfolioItemToTopCommand_Executed);
                
            #line default
                #line hidden
                return;
            case 25:
                
            #line 195 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CanExecuteMovePortfolioItemToBottomCommand);
                
            #line default
                #line hidden
                
            #line 196 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.MovePortfolioItemToBottomCommand_Executed);
                
            #line default
                #line hidden
                return;
            case 26:
                
            #line 197 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CanRolloverPortfolioMarketCommand);
                
            #line default
                #line hidden
                
            #line 198 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.RolloverPortfolioMarketCommand_Executed);
                
            #line default
                #line hidden
                return;
            case 27:
                
            #line 199 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CanAddToCorrelationCommand);
                
            #line default
                #line hidden
                
            #line 200 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.AddToCorrelationCommand_Executed);
                
            #line default
                #line hidden
                return;
            case 28:
                
            #line 201 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.CanExecutePropertiesCommand);
                
            #line default
                #line hidden
                
            #line 202 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                ((System.Windows.Input.CommandBinding)(target)).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.WebSearchCommand_Executed);
                
            #line default
                #line hidden
                return;
            case 29:
                
            #line 322 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                ((System.Windows.Controls.ContextMenu)(target)).Opened += new System.Windows.RoutedEventHandler(this.portfolioContextMenu_Opened);
                
            #line default
                #line hidden
                return;
            case 30:
                
            #line 348 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                ((System.Windows.Controls.ContextMenu)(target)).Opened += new System.Windows.RoutedEventHandler(this.portfolioContextMenu_Opened);
                
            #line default
                #line hidden
                return;
            case 47:
                this.RootGrid = ((System.Windows.Controls.Grid)(target));
                return;
            case 48:
                this.MainTabControl = ((Infragistics.Windows.Controls.XamTabControl)(target));
                
            #line 103 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                this.MainTabControl.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.tabControl_SelectionChanged);
                
            #line default
                #line hidden
                return;
            case 49:
                this.marketTab = ((Infragistics.Windows.Controls.TabItemEx)(target));
                
            #line 108 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                this.marketTab.MouseRightButtonUp += new System.Windows.Input.MouseButtonEventHandler(this.TabItemRightClick_Handler);
                
            #line default
                #line hidden

                
            #line 108 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                this.marketTab.ContextMenuOpening += new System.Windows.Controls.ContextMenuEventHandler(this.HandleContextMenuOpening);
                
            #line default
                #line hidden
                return;
            case 50:
                this.MarketSearchBox = ((ModelView.Controls.SearchBox)(target));
                return;
            case 51:
                this.MarketTree = ((ModelView.Views.Controls.MarketDataTree)(target));
                return;
            case 52:
                this.PortfolioTab = ((Infragistics.Windows.Controls.TabItemEx)(target));
                
            #line 115 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                this.PortfolioTab.MouseRightButtonUp += new System.Windows.Input.MouseButtonEventHandler(this.TabItemRightClick_Handler);
                
            #line default
                #line hidden
                
            #line 115 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                this.PortfolioTab.Drop += new System.Windows.DragEventHandler(this.portfolioTab_Drop);
                
            #line default
                #line hidden

                
            #line 115 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                this.PortfolioTab.ContextMenuOpening += new System.Windows.Controls.ContextMenuEventHandler(this.HandleContextMenuOpening);
                
            #line default
                #line hidden
                return;
            case 53:
                this.OpenViewsGrid2 = ((System.Windows.Controls.Grid)(target));
                return;
            case 54:
                this.PortfolioSearchBox = ((ModelView.Controls.SearchBox)(target));
                return;
            case 55:
                this.PortfolioBorder = ((System.Windows.Controls.Border)(target));
                return;
            case 56:
                this.portfolioList = ((System.Windows.Controls.ListView)(target));
                
            #line 154 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                this.portfolioList.ContextMenuOpening += new System.Windows.Controls.ContextMenuEventHandler(this.portfolioListView_ContextMenuOpening);
                
            #line default
                #line hidden

                
            #line 154 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                this.portfolioList.ContextMenuClosing += new System.Windows.Controls.ContextMenuEventHandler(this.portfolioListView_ContextMenuClosing);
                
            #line default
                #line hidden

                
            #line 154 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                this.portfolioList.SizeChanged += new System.Windows.SizeChangedEventHandler(this.portfolioListView_SizeChanged);
                
            #line default
                #line hidden

                
            #line 154 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                this.portfolioList.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.portfolioListView_SelectionChanged);
                
            #line default
                #line hidden

                
            #line 154 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                this.portfolioList.PreviewMouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(this.portfolioListView_MouseLeftButtonUp);
                
            #line default
                #line hidden

                
            #line 154 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                this.portfolioList.MouseMove += new System.Windows.Input.MouseEventHandler(this.HandleMouseOver);
                
            #line default
                #line hidden
                return;
            case 57:
                this.PortfolioDropTarget = ((Infragistics.DragDrop.DropTarget)(target));
                return;
            case 58:
                
            #line 519 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.portfolioHeaderContextMenuItem_Click);
                
            #line default
                #line hidden
                return;
            case 59:
                
            #line 525 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                ((System.Windows.Controls.CheckBox)(target)).Checked += new System.Windows.RoutedEventHandler(this.portfolioHeaderContextMenuItem_Check);
                
            #line default
                #line hidden

                
            #line 525 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                ((System.Windows.Controls.CheckBox)(target)).Unchecked += new System.Windows.RoutedEventHandler(this.portfolioHeaderContextMenuItem_Check);
                
            #line default
                #line hidden
                return;
            case 60:
                
            #line 527 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.portfolioHeaderContextMenuItem_Click);
                
            #line default
                #line hidden
                return;
            case 61:
                
            #line 533 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                ((System.Windows.Controls.CheckBox)(target)).Checked += new System.Windows.RoutedEventHandler(this.portfolioHeaderContextMenuItem_Check);
                
            #line default
                #line hidden

                
            #line 533 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                ((System.Windows.Controls.CheckBox)(target)).Unchecked += new System.Windows.RoutedEventHandler(this.portfolioHeaderContextMenuItem_Check);
                
            #line default
                #line hidden
                return;
            case 62:
                
            #line 535 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.portfolioHeaderContextMenuItem_Click);
                
            #line default
                #line hidden
                return;
            case 63:
                
            #line 541 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                ((System.Windows.Controls.CheckBox)(target)).Checked += new System.Windows.RoutedEventHandler(this.portfolioHeaderContextMenuItem_Check);
                
            #line default
                #line hidden

                
            #line 541 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                ((System.Windows.Controls.CheckBox)(target)).Unchecked += new System.Windows.RoutedEventHandler(this.portfolioHeaderContextMenuItem_Check);
                
            #line default
                #line hidden
                return;
            case 64:
                
            #line 550 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                ((System.Windows.Controls.GridViewColumnHeader)(target)).Click += new System.Windows.RoutedEventHandler(this.SortClick);
                
            #line default
                #line hidden
                return;
            case 65:
                this.PortfolioFirstColumn = ((System.Windows.Controls.GridViewColumn)(target));
                return;
            case 66:
                
            #line 554 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                ((System.Windows.Controls.GridViewColumnHeader)(target)).Click += new System.Windows.RoutedEventHandler(this.SortClick);
                
            #line default
                #line hidden
                return;
            case 67:
                this.PortfolioSecondColumn = ((System.Windows.Controls.GridViewColumn)(target));
                return;
            case 68:
                
            #line 557 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                ((System.Windows.Controls.GridViewColumnHeader)(target)).Click += new System.Windows.RoutedEventHandler(this.SortClick);
                
            #line default
                #line hidden
                return;
            case 69:
                this.PortfolioThirdColumn = ((System.Windows.Controls.GridViewColumn)(target));
                return;
            case 70:
                
            #line 560 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                ((System.Windows.Controls.GridViewColumnHeader)(target)).Click += new System.Windows.RoutedEventHandler(this.SortClick);
                
            #line default
                #line hidden
                return;
            case 71:
                this.OpenViewsTab = ((Infragistics.Windows.Controls.TabItemEx)(target));
                
            #line 571 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                this.OpenViewsTab.Drop += new System.Windows.DragEventHandler(this.openViewsTab_Drop);
                
            #line default
                #line hidden

                
            #line 571 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                this.OpenViewsTab.MouseRightButtonUp += new System.Windows.Input.MouseButtonEventHandler(this.TabItemRightClick_Handler);
                
            #line default
                #line hidden

                
            #line 571 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                this.OpenViewsTab.ContextMenuOpening += new System.Windows.Controls.ContextMenuEventHandler(this.HandleContextMenuOpening);
                
            #line default
                #line hidden
                return;
            case 72:
                this.OpenViewsGrid = ((System.Windows.Controls.Grid)(target));
                return;
            case 73:
                this.OpenViewsSearchBox = ((ModelView.Controls.SearchBox)(target));
                return;
            case 74:
                this.OpenViewsBorder = ((System.Windows.Controls.Border)(target));
                return;
            case 75:
                this.openViewsList = ((System.Windows.Controls.ListView)(target));
                
            #line 618 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                this.openViewsList.SizeChanged += new System.Windows.SizeChangedEventHandler(this.openViewsListView_SizeChanged);
                
            #line default
                #line hidden

                
            #line 618 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                this.openViewsList.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.openViewsListView_SelectionChanged);
                
            #line default
                #line hidden
                return;
            case 76:
                this.MarketDropTarget = ((Infragistics.DragDrop.DropTarget)(target));
                return;
            case 77:
                
            #line 698 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.openViewsHeaderContextMenuItem_Click);
                
            #line default
                #line hidden
                return;
            case 78:
                
            #line 704 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                ((System.Windows.Controls.CheckBox)(target)).Checked += new System.Windows.RoutedEventHandler(this.openViewsHeaderContextMenuItem_Check);
                
            #line default
                #line hidden

                
            #line 704 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                ((System.Windows.Controls.CheckBox)(target)).Unchecked += new System.Windows.RoutedEventHandler(this.openViewsHeaderContextMenuItem_Check);
                
            #line default
                #line hidden
                return;
            case 79:
                
            #line 706 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.openViewsHeaderContextMenuItem_Click);
                
            #line default
                #line hidden
                return;
            case 80:
                
            #line 712 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                ((System.Windows.Controls.CheckBox)(target)).Checked += new System.Windows.RoutedEventHandler(this.openViewsHeaderContextMenuItem_Check);
                
            #line default
                #line hidden

                
            #line 712 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                ((System.Windows.Controls.CheckBox)(target)).Unchecked += new System.Windows.RoutedEventHandler(this.openViewsHeaderContextMenuItem_Check);
                
            #line default
                #line hidden
                return;
            case 81:
                
            #line 714 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.openViewsHeaderContextMenuItem_Click);
                
            #line default
                #line hidden
                return;
            case 82:
                
            #line 720 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                ((System.Windows.Controls.CheckBox)(target)).Checked += new System.Windows.RoutedEventHandler(this.openViewsHeaderContextMenuItem_Check);
                
            #line default
                #line hidden

                
            #line 720 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                ((System.Windows.Controls.CheckBox)(target)).Unchecked += new System.Windows.RoutedEventHandler(this.openViewsHeaderContextMenuItem_Check);
                
            #line default
                #line hidden
                return;
            case 83:
                this.OpenViewsFirstColumn = ((System.Windows.Controls.GridViewColumn)(target));
                return;
            case 84:
                
            #line 732 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                ((System.Windows.Controls.GridViewColumnHeader)(target)).Click += new System.Windows.RoutedEventHandler(this.SortClick_OpenViews);
                
            #line default
                #line hidden
                return;
            case 85:
                this.OpenViewsSecondColumn = ((System.Windows.Controls.GridViewColumn)(target));
                return;
            case 86:
                
            #line 735 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                ((System.Windows.Controls.GridViewColumnHeader)(target)).Click += new System.Windows.RoutedEventHandler(this.SortClick_OpenViews);
                
            #line default
                #line hidden
                return;
            case 87:
                this.OpenViewsThirdColumn = ((System.Windows.Controls.GridViewColumn)(target));
                return;
            case 88:
                
            #line 738 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                ((System.Windows.Controls.GridViewColumnHeader)(target)).Click += new System.Windows.RoutedEventHandler(this.SortClick_OpenViews);
                
            #line default
                #line hidden
                return;
            case 89:
                this.OpenViewsFourthColumn = ((System.Windows.Controls.GridViewColumn)(target));
                return;
            case 90:
                
            #line 741 "..\..\..\..\..\..\Pages\View\SalesView.xaml"
                ((System.Windows.Controls.GridViewColumnHeader)(target)).Click += new System.Windows.RoutedEventHandler(this.SortClick_OpenViews);
                
            #line default
                #line hidden
                return;
            }
            this.connectionUnmatched = true;
        }
    }
}
