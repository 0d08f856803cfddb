/*
 * Shows a DataTable in a WPF DataGrid as a heat map with rectangular blocks marked on it. Float
 * cells are tinted by blending the ColorGradient stops across the range of all float values. Each
 * block in Blocks draws borders on the cells along its edges, and a block's reference cell shows
 * an adorner. Dependency property callbacks, DataTable events, the Blocks collection and grid
 * events all lead to updateDataGridBlocks or updateDataGridColors. Both methods return early while
 * the table is between BeginInit and EndInit; otherwise they queue their work through
 * ThreadingUtil.DelayRun. Throughout, grid column k is paired with table column k + 1 and grid
 * item i with table row i. A right-click records what was hit and rebuilds Commands for that
 * target, and row or column changes go to SourceUpdateHandler, gated by AllowResize or AllowEdit.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using Microsoft.Win32;
using System.Windows.Automation.Peers;
using Arction.Wpf.Charting;
using BRANELOR.Cyrarex.Util;
using BRANELOR.Cyrarex.Util.CommandSystem;
using Arction.Wpf.Charting.Axes;
using Arction.Wpf.Charting.Views;
using Arction.Wpf.Charting.SeriesXY;
using System.Data;

namespace BRANELOR.Cyrarex.Controls
{
    /// <summary>
    /// Interaction logic for ScatterDiagram.xaml
    /// </summary>
    public partial class ScatterDiagram : UserControl
    {
        /// <summary>
        /// Receives the row and column changes (resize, add, remove, rename). While it is null, the
        /// internal *Source methods below do nothing; nothing in this class changes the table's
        /// shape itself.
        /// </summary>
        public static readonly DependencyProperty SourceUpdateHandlerProperty = DependencyProperty.Register("SourceUpdateHandler", typeof(IScatterDiagramSourceUpdateHandler), typeof(ScatterDiagram), new FrameworkPropertyMetadata());

        /// <summary>
        /// initMonitor tracks open dataGridEditField brackets and loadDataMonitor tracks open
        /// dataTableEditField brackets. Each bracket begins its table operation only when its
        /// monitor is not already busy, and hands the monitor the matching end call.
        /// </summary>
        private AccessMonitor initMonitor = new(true), loadDataMonitor = new(true);

        /// <summary>
        /// Key under which block redraws are passed to ThreadingUtil.DelayRun. It is created per
        /// instance, so each control's redraw task has its own key.
        /// </summary>
        private Guid guidUpdateDataGridBlocks = Guid.NewGuid();

        /// <summary>
        /// Key under which recolor passes are passed to ThreadingUtil.DelayRun, separate from the
        /// block key so the two tasks are told apart.
        /// </summary>
        private Guid guidDataGridColorTask = Guid.NewGuid();

        /// <summary>
        /// Registered under the name ColorGradient but kept private; it is exposed through
        /// ColorGradientProperty. The default collection (Snow to DarkOrange) is built once in the
        /// metadata, so every control that never sets its own gradient shares that one instance.
        /// The callback moves the CollectionChanged handler from the old collection to the new one
        /// and then recolors, so both replacing the collection and editing its stops repaint the
        /// cells.
        /// </summary>
        private static readonly DependencyProperty gradientProperty = DependencyProperty.Register("ColorGradient",
            typeof(ScatterDiagramColorsCollection), typeof(ScatterDiagram),
            new FrameworkPropertyMetadata(new ScatterDiagramColorsCollection(new Color[] { Colors.Snow, Colors.DarkOrange }),
                (d, e) =>
                {
                    var fInstance = d as ScatterDiagram;

                    if (fInstance == null)
                    {
                        return;
                    }

                    // Unhooking the old collection means later edits to it no longer repaint this
                    // control.
                    if (e.OldValue != null)
                    {
                        (e.OldValue as ScatterDiagramColorsCollection).CollectionChanged -= fInstance.onColorGradientUpdated;
                    }

                    if (e.NewValue != null)
                    {
                        (e.NewValue as ScatterDiagramColorsCollection).CollectionChanged += fInstance.onColorGradientUpdated;
                    }

                    // A new collection can have any number of stops, so every cell is recolored.
                    // If the control is not loaded yet, updateDataGridColors returns without
                    // painting, and onDataGridLoaded asks again once the grid is loaded.
                    fInstance.onSourceUpdated(fInstance, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                }));

        /// <summary>
        /// Public accessor for the privately stored registration, so bindings and styles can refer
        /// to ColorGradientProperty.
        /// </summary>
        public static DependencyProperty ColorGradientProperty => gradientProperty;

        /// <summary>
        /// Shows or hides block borders; any change redraws all borders and reference adorners.
        /// </summary>
        public static readonly DependencyProperty ShowBlocksProperty = DependencyProperty.Register("ShowBlocks", typeof(bool),
            typeof(ScatterDiagram), new FrameworkPropertyMetadata(true, (d, e) =>
                                                                        {
                                                                            var fInstance = d as ScatterDiagram;

                                                                            if (fInstance == null)
                                                                            {
                                                                                return;
                                                                            }

                                                                            fInstance.onDataGridUpdated(fInstance, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                                                                        }));

        /// <summary>
        /// Affects only the reference adorner, not the borders; any change redraws.
        /// </summary>
        public static readonly DependencyProperty ShowReferenceProperty = DependencyProperty.Register("ShowReference", typeof(bool),
            typeof(ScatterDiagram), new FrameworkPropertyMetadata(true, (d, e) =>
                                                                        {
                                                                            var fInstance = d as ScatterDiagram;

                                                                            if (fInstance == null)
                                                                            {
                                                                                return;
                                                                            }

                                                                            fInstance.onDataGridUpdated(fInstance, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                                                                        }));

        /// <summary>
        /// Has no default, so Blocks starts null, and the block operations below return early,
        /// answer false or return null until a collection is set. The callback redraws at once and
        /// then moves the CollectionChanged handler, so adding or removing descriptors redraws.
        /// Changes made inside a descriptor raise nothing here, which is why MarkAsReference and
        /// ResetReferenceAt call updateDataGridBlocks themselves.
        /// </summary>
        public static readonly DependencyProperty BlocksProperty = DependencyProperty.Register("Blocks",
            typeof(ObservableCollectionEx<BlockDescriptor>), typeof(ScatterDiagram), new FrameworkPropertyMetadata((d, e) =>
                                                            {
                                                                var fInstance = d as ScatterDiagram;

                                                                if (fInstance == null)
                                                                {
                                                                    return;
                                                                }

                                                                fInstance.onDataGridUpdated(fInstance, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));

                                                                if (e.OldValue is INotifyCollectionChanged o)
                                                                {
                                                                    o.CollectionChanged -= fInstance.onBlocksUpdated;
                                                                }

                                                                if (e.NewValue is INotifyCollectionChanged n)
                                                                {
                                                                    n.CollectionChanged += fInstance.onBlocksUpdated;
                                                                }
                                                            }));

        /// <summary>
        /// Width, in device-independent units, given to each block edge a cell lies on. Adorners
        /// placed outside that edge are shifted by the same amount. The default is 1.
        /// </summary>
        public static readonly DependencyProperty BlockBorderThicknessProperty = DependencyProperty.Register("BlockBorderThickness",
            typeof(double), typeof(ScatterDiagram), new FrameworkPropertyMetadata(1.0, (d, e) =>
                                                                        {
                                                                            var fInstance = d as ScatterDiagram;

                                                                            if (fInstance == null)
                                                                            {
                                                                                return;
                                                                            }

                                                                            fInstance.onDataGridUpdated(fInstance, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                                                                        }));

        /// <summary>
        /// Has no default value. It stays null unless the owner supplies a collection, and
        /// dataGridSelectionChanged fills it only when one is present.
        /// </summary>
        public static readonly DependencyProperty SelectedElementsProperty = DependencyProperty.Register("SelectedElements",
            typeof(ObservableCollection<ElementDescriptor>), typeof(ScatterDiagram));

        /// <summary>
        /// Defaults to Extended; there is no change callback.
        /// </summary>
        public static readonly DependencyProperty SelectionModeProperty = DependencyProperty.Register("SelectionMode",
            typeof(DataGridSelectionMode), typeof(ScatterDiagram), new FrameworkPropertyMetadata(DataGridSelectionMode.Extended));

        /// <summary>
        /// Defaults to Cell; there is no change callback.
        /// </summary>
        public static readonly DependencyProperty SelectionUnitProperty = DependencyProperty.Register("SelectionUnit",
            typeof(DataGridSelectionUnit), typeof(ScatterDiagram), new FrameworkPropertyMetadata(DataGridSelectionUnit.Cell));

        /// <summary>
        /// Turning this off removes the block commands from the cell menu, so the callback rebuilds
        /// Commands as well as redrawing.
        /// </summary>
        public static readonly DependencyProperty AllowBlockSelectionProperty = DependencyProperty.Register("AllowBlockSelection",
            typeof(bool), typeof(ScatterDiagram), new FrameworkPropertyMetadata(true, (d, e) =>
                                                                        {
                                                                            var fInstance = d as ScatterDiagram;

                                                                            if (fInstance == null)
                                                                            {
                                                                                return;
                                                                            }

                                                                            fInstance.onDataGridUpdated(fInstance, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                                                                            fInstance.updateCommands();
                                                                        }));

        /// <summary>
        /// Reference commands are offered only when block selection is also allowed; a change
        /// redraws and rebuilds Commands.
        /// </summary>
        public static readonly DependencyProperty AllowReferenceSelectionProperty = DependencyProperty.Register("AllowReferenceSelection",
            typeof(bool), typeof(ScatterDiagram), new FrameworkPropertyMetadata(true, (d, e) =>
                                                                        {
                                                                            var fInstance = d as ScatterDiagram;

                                                                            if (fInstance == null)
                                                                            {
                                                                                return;
                                                                            }

                                                                            fInstance.onDataGridUpdated(fInstance, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                                                                            fInstance.updateCommands();
                                                                        }));

        /// <summary>
        /// Has no change callback. Its value is read when Data is assigned (copied into
        /// DefaultView.AllowEdit), on the Delete key, when the cell menu is built and by the rename
        /// methods, so a later change reaches each of these only the next time it runs.
        /// </summary>
        public static readonly DependencyProperty AllowEditProperty = DependencyProperty.Register("AllowEdit",
            typeof(bool), typeof(ScatterDiagram), new FrameworkPropertyMetadata(true));

        /// <summary>
        /// Defaults to false. With that default the resize, add and remove source methods do
        /// nothing, and the column and row header menus are empty.
        /// </summary>
        public static readonly DependencyProperty AllowResizeProperty = DependencyProperty.Register("AllowResize",
            typeof(bool), typeof(ScatterDiagram), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// ColumnsTitle and RowsTitle are plain string properties with no change callback.
        /// </summary>
        public static readonly DependencyProperty ColumnsTitleProperty = DependencyProperty.Register("ColumnsTitle",
            typeof(string), typeof(ScatterDiagram));

        public static readonly DependencyProperty RowsTitleProperty = DependencyProperty.Register("RowsTitle",
            typeof(string), typeof(ScatterDiagram));

        /// <summary>
        /// Rewires table events from the old table to the new one and sets view options on the new
        /// one. The callback paints nothing itself; the table events and the grid's Loaded handler
        /// do.
        /// </summary>
        public static readonly DependencyProperty DataProperty = DependencyProperty.Register("Data",
            typeof(DataTable), typeof(ScatterDiagram), new FrameworkPropertyMetadata(null, (d, e) =>
                                                        {
                                                            var fInstance = d as ScatterDiagram;

                                                            if (fInstance == null)
                                                            {
                                                                return;
                                                            }

                                                            // Detaching first means a replaced table no longer
                                                            // triggers refreshes on this control.
                                                            if (e.OldValue is DataTable o)
                                                            {
                                                                o.ColumnChanged -= fInstance.onTableColumnChanged;
                                                                o.Initialized -= fInstance.onTableInitialized;
                                                                o.Columns.CollectionChanged -= fInstance.onTableColumnsChanged;
                                                                o.RowDeleted -= fInstance.onRowDeleted;
                                                            }

                                                            if (e.NewValue is DataTable n)
                                                            {
                                                                // ColumnChanged fires after each cell value change,
                                                                // Initialized at EndInit, Columns.CollectionChanged
                                                                // when the schema changes and RowDeleted when a row
                                                                // is deleted. Each of these leads to a recolor, and
                                                                // all but ColumnChanged and Initialized also redraw
                                                                // borders.
                                                                n.ColumnChanged += fInstance.onTableColumnChanged;
                                                                n.Initialized += fInstance.onTableInitialized;
                                                                n.Columns.CollectionChanged += fInstance.onTableColumnsChanged;
                                                                n.RowDeleted += fInstance.onRowDeleted;
                                                                // With no Sort string set, ApplyDefaultSort orders
                                                                // the view by the table's primary key, if it has
                                                                // one.
                                                                n.DefaultView.ApplyDefaultSort = true;
                                                                // Copied once here. AllowEdit has no callback, so a
                                                                // later change does not reach a table that is
                                                                // already assigned.
                                                                n.DefaultView.AllowEdit = fInstance.AllowEdit;
                                                                // The view refuses new and deleted rows, so rows are
                                                                // added or removed only on the table itself.
                                                                n.DefaultView.AllowNew = false;
                                                                n.DefaultView.AllowDelete = false;
                                                            }
                                                        }));

        /// <summary>
        /// The default gradient comes from the property metadata, so the changed callback never
        /// fires for it; the subscription is made on load and dropped on unload.
        /// </summary>
        public ScatterDiagram()
        {
            // Loaded can fire more than once. Removing the handler before adding it keeps exactly
            // one, including for a gradient the property callback has already subscribed.
            this.Loaded += (s, e) =>
            {
                if (ColorGradient != null)
                {
                    ColorGradient.CollectionChanged -= this.onColorGradientUpdated;
                    ColorGradient.CollectionChanged += this.onColorGradientUpdated;
                }
            };
            // Dropping the handler on unload stops the shared default collection from holding a
            // handler for each control that ever used it; the next Loaded adds it back.
            this.Unloaded += (s, e) =>
            {
                if (ColorGradient != null)
                {
                    ColorGradient.CollectionChanged -= this.onColorGradientUpdated;
                }
            };
            InitializeComponent();
        }

        /// <summary>
        /// DataTable raises Initialized from EndInit, so closing a dataGridEditField bracket ends
        /// here. The recolor is queued through DelayRun without a key.
        /// </summary>
        private void onTableInitialized(object sender, EventArgs e)
        {
            ThreadingUtil.DelayRun(this, () =>
            {
                this.onSourceUpdated(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            });
        }

        /// <summary>
        /// Runs for every single value written, including each keystroke committed by the
        /// PropertyChanged bindings. Only colors are refreshed here; borders are left as they are.
        /// </summary>
        private void onTableColumnChanged(object sender, DataColumnChangeEventArgs e)
        {
            ThreadingUtil.DelayRun(this, () => this.onSourceUpdated(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset)));
        }

        #region Indication Attached Property Infrastructure

        /// <summary>
        /// Attached bool flags, false by default, that other elements can carry. The methods in
        /// this class never set them; borders and adorner visibility are set directly on the cells.
        /// </summary>
        public static readonly DependencyProperty IsBlockTopProperty = DependencyProperty.RegisterAttached("IsBlockTop", typeof(bool),
            typeof(ScatterDiagram), new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty IsBlockBottomProperty = DependencyProperty.RegisterAttached("IsBlockBottom", typeof(bool),
                    typeof(ScatterDiagram), new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty IsBlockLeftProperty = DependencyProperty.RegisterAttached("IsBlockLeft", typeof(bool),
            typeof(ScatterDiagram), new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty IsBlockRightProperty = DependencyProperty.RegisterAttached("IsBlockRight", typeof(bool),
            typeof(ScatterDiagram), new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty IsReferenceProperty = DependencyProperty.RegisterAttached("IsReference", typeof(bool),
            typeof(ScatterDiagram), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Registered without metadata; for a bool the default is still false, so
        /// GetIsCurrentCell's cast works on an element where it was never set.
        /// </summary>
        public static readonly DependencyProperty IsCurrentCellProperty = DependencyProperty.RegisterAttached("IsCurrentCell", typeof(bool),
            typeof(ScatterDiagram));

        /// <summary>
        /// Each getter unboxes the stored value and is paired with a Set method, the pattern WPF
        /// needs to use an attached property from XAML.
        /// </summary>
        public static bool GetIsBlockTop(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsBlockTopProperty);
        }

        public static void SetIsBlockTop(DependencyObject obj, bool value)
        {
            obj.SetValue(IsBlockTopProperty, value);
        }

        public static bool GetIsBlockBottom(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsBlockBottomProperty);
        }

        public static void SetIsBlockBottom(DependencyObject obj, bool value)
        {
            obj.SetValue(IsBlockBottomProperty, value);
        }

        public static bool GetIsBlockLeft(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsBlockLeftProperty);
        }

        public static void SetIsBlockLeft(DependencyObject obj, bool value)
        {
            obj.SetValue(IsBlockLeftProperty, value);
        }

        public static bool GetIsBlockRight(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsBlockRightProperty);
        }

        public static void SetIsBlockRight(DependencyObject obj, bool value)
        {
            obj.SetValue(IsBlockRightProperty, value);
        }

        public static bool GetIsReference(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsReferenceProperty);
        }

        public static void SetIsReference(DependencyObject obj, bool value)
        {
            obj.SetValue(IsReferenceProperty, value);
        }

        public static bool GetIsCurrentCell(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsCurrentCellProperty);
        }

        public static void SetIsCurrentCell(DependencyObject obj, bool value)
        {
            obj.SetValue(IsCurrentCellProperty, value);
        }

        #endregion

        /// <summary>
        /// Which part of the grid the last right-click landed on; it decides which commands
        /// updateCommands builds.
        /// </summary>
        private enum ClickTarget
        {
            None,
            AllData,
            Cell,
            Column,
            Row
        }

        /// <summary>
        /// Starts at None, for which updateCommands adds nothing, so Commands stays empty until the
        /// first right-click.
        /// </summary>
        private ClickTarget currentCommandType = ClickTarget.None;

        private ClickTarget getCurrentCommandType()
        {
            return this.currentCommandType;
        }

        /// <summary>
        /// Rebuilding only on a real change keeps the same command objects across clicks on two
        /// cells in a row. Changes to AllowEdit, AllowResize or Blocks are not picked up until the
        /// target changes or a selection flag changes.
        /// </summary>
        private void setCurrentCommandType(ClickTarget target)
        {
            if (this.currentCommandType != target)
            {
                this.currentCommandType = target;
                this.updateCommands();
            }
        }

        /// <summary>
        /// True between PreparingCellForEdit and CellEditEnding. Delete is ignored while it is
        /// true, and a selection change commits the pending edit.
        /// </summary>
        public bool IsEditing { get; private set; }

        /// <summary>
        /// Root of the context menu. Commands exposes its SubCommands read-only, so a bound menu
        /// sees each rebuild.
        /// </summary>
        private CommandList menuCommands = new();

        public ReadOnlyObservableCollection<CommandModel> Commands => this.menuCommands.SubCommands;

        /// <summary>
        /// Index into Data.Rows of the row under the last right-click, or -1 when the click hit no
        /// cell or row header.
        /// </summary>
        private int dataGridRowHeaderInside;

        /// <summary>
        /// Returns -1, not 0, when no table is set, so callers can tell no table from an empty one.
        /// </summary>
        internal int GetRowCount()
        {
            if (this.Data != null)
            {
                return this.Data.Rows.Count;
            }

            return -1;
        }

        /// <summary>
        /// Table column 0 holds each row's own value rather than a data cell, hence the minus one.
        /// A table with only that column gives 0, and no table gives -1.
        /// </summary>
        internal int GetDataColumnCount()
        {
            if (this.Data != null)
            {
                return this.Data.Columns.Count - 1;
            }

            return -1;
        }

        /// <summary>
        /// Grid display index of the last right-clicked column, or -1. Add one to get the table
        /// column index the block methods use.
        /// </summary>
        internal int GetColumnIndex()
        {
            return this.dataGridColumnHeaderInside;
        }

        private void setDataGridColumnHeaderInside(int index)
        {
            this.dataGridColumnHeaderInside = index;
        }

        /// <summary>
        /// Table row index recorded by the last right-click, or -1.
        /// </summary>
        internal int GetRowIndex()
        {
            return this.dataGridRowHeaderInside;
        }

        private void setDataGridRowHeaderInside(int index)
        {
            this.dataGridRowHeaderInside = index;
        }

        /// <summary>
        /// Display-index counterpart of dataGridRowHeaderInside, set together with it in
        /// dataGridPreviewMouseRightButtonDown.
        /// </summary>
        private int dataGridColumnHeaderInside;

        #region IScatterDiagramSource

        public IScatterDiagramSourceUpdateHandler SourceUpdateHandler
        {
            get { return (IScatterDiagramSourceUpdateHandler)GetValue(SourceUpdateHandlerProperty); }
            set { SetValue(SourceUpdateHandlerProperty, value); }
        }

        #endregion

        /// <summary>
        /// Setting a new collection moves the CollectionChanged handler. Setting null makes
        /// updateDataGridColors return early, so cells keep their last colors.
        /// </summary>
        public ScatterDiagramColorsCollection ColorGradient
        {
            get => (ScatterDiagramColorsCollection)GetValue(gradientProperty);
            set => SetValue(gradientProperty, value);
        }

        public bool ShowBlocks
        {
            get => (bool)GetValue(ShowBlocksProperty);
            set => SetValue(ShowBlocksProperty, value);
        }

        public bool ShowReference
        {
            get => (bool)GetValue(ShowReferenceProperty);
            set => SetValue(ShowReferenceProperty, value);
        }

        /// <summary>
        /// Block borders and reference adorners are computed from this collection; while it is null
        /// none are shown.
        /// </summary>
        public ObservableCollectionEx<BlockDescriptor> Blocks
        {
            get => (ObservableCollectionEx<BlockDescriptor>)GetValue(BlocksProperty);
            set => SetValue(BlocksProperty, value);
        }

        public double BlockBorderThickness
        {
            get => (double)GetValue(BlockBorderThicknessProperty);
            set => SetValue(BlockBorderThicknessProperty, value);
        }

        public ObservableCollection<ElementDescriptor> SelectedElements
        {
            get => (ObservableCollection<ElementDescriptor>)GetValue(SelectedElementsProperty);
            set => SetValue(SelectedElementsProperty, value);
        }

        public DataGridSelectionMode SelectionMode
        {
            get => (DataGridSelectionMode)GetValue(SelectionModeProperty);
            set => SetValue(SelectionModeProperty, value);
        }

        public DataGridSelectionUnit SelectionUnit
        {
            get => (DataGridSelectionUnit)GetValue(SelectionUnitProperty);
            set => SetValue(SelectionUnitProperty, value);
        }

        public bool AllowBlockSelection
        {
            get => (bool)GetValue(AllowBlockSelectionProperty);
            set => SetValue(AllowBlockSelectionProperty, value);
        }

        public bool AllowReferenceSelection
        {
            get => (bool)GetValue(AllowReferenceSelectionProperty);
            set => SetValue(AllowReferenceSelectionProperty, value);
        }

        public bool AllowEdit
        {
            get => (bool)GetValue(AllowEditProperty);
            set => SetValue(AllowEditProperty, value);
        }

        public bool AllowResize
        {
            get => (bool)GetValue(AllowResizeProperty);
            set => SetValue(AllowResizeProperty, value);
        }

        public string ColumnsTitle
        {
            get => (string)GetValue(ColumnsTitleProperty);
            set => SetValue(ColumnsTitleProperty, value);
        }

        public string RowsTitle
        {
            get => (string)GetValue(RowsTitleProperty);
            set => SetValue(RowsTitleProperty, value);
        }

        /// <summary>
        /// The table behind the grid. Only values stored as float are colored or counted as data;
        /// any other type gets a transparent background.
        /// </summary>
        public DataTable Data
        {
            get => (DataTable)GetValue(DataProperty);
            set => SetValue(DataProperty, value);
        }

        #region Events

        /// <summary>
        /// Any change, whatever its action, triggers a full redraw, since adding or removing one
        /// block can change the edges of many cells.
        /// </summary>
        private void onBlocksUpdated(object sender, NotifyCollectionChangedEventArgs e)
        {
            onDataGridUpdated(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// Both onDataGridUpdated and onSourceUpdated ignore their arguments; callers pass a Reset
        /// only to fit the handler signature.
        /// </summary>
        private void onDataGridUpdated(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.updateDataGridBlocks();
        }

        private void onSourceUpdated(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.updateDataGridColors();
        }

        /// <summary>
        /// Recomputes the border and reference adorner of every generated cell from scratch. The
        /// border comes from the block edges the cell lies on, and the adorner from whether the
        /// cell is a block's reference cell. Returns at once when there is no table or the table is
        /// between BeginInit and EndInit.
        /// </summary>
        private void updateDataGridBlocks()
        {
            if (Data == null || !Data.IsInitialized)
            {
                return;
            }

            // Queued through DelayRun under this control's block key. The guard is repeated
            // because the table may be replaced, or put into an init bracket, before the delegate
            // runs.
            ThreadingUtil.DelayRun(guidUpdateDataGridBlocks, this, () =>
                                                        {
                                                            if (Data == null || !Data.IsInitialized)
                                                            {
                                                                return;
                                                            }

                                                            // Borders are drawn only if the table holds at least
                                                            // one float value outside column 0; a table without
                                                            // one shows no blocks even when ShowBlocks is true.
                                                            var showBlocksEnabled = this.containsDataWithReference();

                                                            // i is the grid item index and j the table column
                                                            // index, starting at 1. getCell takes the grid
                                                            // column index, hence j - 1. This is the same
                                                            // numbering the block methods pass to
                                                            // BlockDescriptor.
                                                            for (var i = 0; i < dataGrid.Items.Count; i++)
                                                            {
                                                                var rowItem = dataGrid.Items[i];
                                                                for (var j = 1; j <= dataGrid.Columns.Count; j++)
                                                                {
                                                                    var cell = this.getCell(rowItem, j - 1);
                                                                    // Rows whose cells the grid has not generated come
                                                                    // back null and are skipped.
                                                                    if (cell == null)
                                                                    {
                                                                        continue;
                                                                    }

                                                                    // Every cell starts from zero, so a cell no longer
                                                                    // on a block edge loses its old border, and all
                                                                    // cells lose theirs when blocks are hidden.
                                                                    double leftThickness = 0, upThickness = 0, rightThickness = 0, downThickness = 0;

                                                                    if (ShowBlocks && showBlocksEnabled)
                                                                    {
                                                                        // Offsets are cleared before the edge checks, so an
                                                                        // adorner stays shifted only while its cell is still
                                                                        // on the matching edge.
                                                                        cell.SetValue(AdornerBehaviour.HorizontalOffsetProperty, 0.0);
                                                                        cell.SetValue(AdornerBehaviour.VerticalOffsetProperty, 0.0);

                                                                        // Any block that reports this cell as a top cell
                                                                        // gives the top edge the configured width. Several
                                                                        // blocks agreeing do not add their widths up.
                                                                        if (Blocks?.FirstOrDefault(e => e.IsTopCell(i, j)) != null)
                                                                        {
                                                                            upThickness = BlockBorderThickness;

                                                                            // An adorner placed outside the cell's top is moved
                                                                            // by the same width as the new border.
                                                                            if (AdornerBehaviour.GetVerticalPlacement(cell) == AdornerPlacement.Outside &&
                                                                                AdornerBehaviour.GetVerticalAlignment(cell) == VerticalAlignment.Top)
                                                                            {
                                                                                cell.SetValue(AdornerBehaviour.VerticalOffsetProperty, BlockBorderThickness);
                                                                            }
                                                                        }

                                                                        // The bottom, left and right checks below follow the
                                                                        // same rule for their edges and adorner alignments.
                                                                        if (Blocks?.FirstOrDefault(e => e.IsBottomCell(i, j)) != null)
                                                                        {
                                                                            downThickness = BlockBorderThickness;

                                                                            if (AdornerBehaviour.GetVerticalPlacement(cell) == AdornerPlacement.Outside &&
                                                                                AdornerBehaviour.GetVerticalAlignment(cell) == VerticalAlignment.Bottom)
                                                                            {
                                                                                cell.SetValue(AdornerBehaviour.VerticalOffsetProperty, BlockBorderThickness);
                                                                            }
                                                                        }

                                                                        if (Blocks?.FirstOrDefault(e => e.IsLeftCell(i, j)) != null)
                                                                        {
                                                                            leftThickness = BlockBorderThickness;

                                                                            if (AdornerBehaviour.GetHorizontalPlacement(cell) == AdornerPlacement.Outside &&
                                                                                AdornerBehaviour.GetHorizontalAlignment(cell) == HorizontalAlignment.Left)
                                                                            {
                                                                                cell.SetValue(AdornerBehaviour.HorizontalOffsetProperty, BlockBorderThickness);
                                                                            }
                                                                        }

                                                                        if (Blocks?.FirstOrDefault(e => e.IsRightCell(i, j)) != null)
                                                                        {
                                                                            rightThickness = BlockBorderThickness;

                                                                            if (AdornerBehaviour.GetHorizontalPlacement(cell) == AdornerPlacement.Outside &&
                                                                                AdornerBehaviour.GetHorizontalAlignment(cell) == HorizontalAlignment.Right)
                                                                            {
                                                                                cell.SetValue(AdornerBehaviour.HorizontalOffsetProperty, BlockBorderThickness);
                                                                            }
                                                                        }
                                                                    }

                                                                    // Thickness takes left, top, right, bottom. For
                                                                    // example, a cell that blocks report as both a top
                                                                    // and a left cell, with BlockBorderThickness 2, gets
                                                                    // (2, 2, 0, 0).
                                                                    cell.BorderThickness = new Thickness(leftThickness, upThickness, rightThickness, downThickness);

                                                                    // The adorner marks a block's reference cell, and
                                                                    // only when that cell holds a float. It does not
                                                                    // depend on ShowBlocks, so references can show while
                                                                    // borders are hidden.
                                                                    var isCorner = ShowReference && this.isDataCell(i, j) && Blocks?.FirstOrDefault(e => e.IsReference(i, j)) != null;

                                                                    cell.SetValue(AdornerBehaviour.IsAdornerVisibleProperty, isCorner);
                                                                }
                                                            }
                                                        });
        }

        /// <summary>
        /// Paints each generated data cell: selected cells SteelBlue, float cells a gradient color
        /// scaled by the table's value range, everything else transparent. It needs the control
        /// loaded, a table outside an init bracket and at least one gradient stop; otherwise
        /// nothing is repainted and cells keep their old backgrounds.
        /// </summary>
        private void updateDataGridColors()
        {
            if (!this.IsLoaded || Data == null || ColorGradient == null || ColorGradient.Count == 0 ||
                !Data.IsInitialized)
            {
                return;
            }

            // Queued under the color key. The guard is repeated because any of these values may
            // change before the delegate runs.
            ThreadingUtil.DelayRun(guidDataGridColorTask, this, () =>
                                                        {
                                                            if (!this.IsLoaded || Data == null || ColorGradient == null || ColorGradient.Count == 0 ||
                                                                !Data.IsInitialized)
                                                            {
                                                                return;
                                                            }

                                                            // Computed once per pass over all rows, so every
                                                            // cell is scaled against the same range.
                                                            var dataDifference = this.getDataDifference();

                                                            for (int x = 0; x < dataGrid.Items.Count; x++)
                                                            {
                                                                var rowItem = dataGrid.Items[x];

                                                                for (int y = 1; y <= dataGrid.Columns.Count; y++)
                                                                {
                                                                    var cell = this.getCell(rowItem, y - 1);

                                                                    if (cell == null)
                                                                    {
                                                                        continue;
                                                                    }

                                                                    // x indexes both the grid items and Data.Rows, and y
                                                                    // is the table column. The value is read from the
                                                                    // table, not from the cell's text.
                                                                    var dataValue = Data.Rows[x][y];

                                                                    // Selection overrides the gradient, and
                                                                    // dataGridSelectionChanged recolors, so the
                                                                    // highlight follows the selection.
                                                                    if (cell.IsSelected)
                                                                    {
                                                                        cell.Background = Brushes.SteelBlue;
                                                                    }
                                                                    else if (dataValue is float)
                                                                    {
                                                                        cell.Background = this.getPlateColor(dataDifference, (float)dataValue);
                                                                    }
                                                                    else
                                                                    {
                                                                        // DBNull and values of any non-float type get no
                                                                        // color.
                                                                        cell.Background = Brushes.Transparent;
                                                                    }
                                                                }
                                                            }
                                                        });
        }

        /// <summary>
        /// Finds the DataGridCell for a row item and a grid column index, or returns null when the
        /// row or its cells are not generated.
        /// </summary>
        private DataGridCell getCell(object rowItem, int columnIndex)
        {
            if (rowItem == null)
            {
                return null;
            }

            // ContainerFromItem gives null for rows the grid has not generated, and callers treat
            // that as nothing to style.
            var rowContainer = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromItem(rowItem);
            if (rowContainer == null)
            {
                return null;
            }

            var presenter = rowContainer.FindVisualChildOfType<DataGridCellsPresenter>();
            if (presenter == null)
            {
                // A row whose cells presenter is not yet in the visual tree is brought into view
                // once and searched again; this can scroll the grid.
                dataGrid.ScrollIntoView(rowContainer, dataGrid.Columns[columnIndex]);

                presenter = rowContainer.FindVisualChildOfType<DataGridCellsPresenter>();
            }

            if (presenter == null)
            {
                return null;
            }

            // Can still be null if the cell for that column has not been generated.
            return (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(columnIndex);
        }

        /// <summary>
        /// Whenever it fires with columns present, drops grid column 0. The rest of the class pairs
        /// grid column k with table column k + 1.
        /// </summary>
        private void labelItemsChanged(object sender, EventArgs e)
        {
            if (this.dataGrid.Columns.Count > 0)
            {
                this.dataGrid.Columns.RemoveAt(0);
            }
        }

        /// <summary>
        /// Each generated column is headed by its table column name and bound through the row
        /// view's indexer by that name. Header.ToString() later serves as the column key in the
        /// Delete, selection, paste and has-data code.
        /// </summary>
        private void dataGridAutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            var column = e.Column as DataGridTextColumn;
            column.Header = e.PropertyName;
            column.Binding = new Binding("[" + e.PropertyName + "]");

            var binding = column.Binding as Binding;
            // An entry must be blank or a number of at least 0 to pass. Input that fails stays in
            // the editor and is not written to the row.
            binding.ValidationRules.Add(new DoubleRangeValidationRule
            {
                AllowBlank = true,
                Min = 0.0,
                IncludeMin = true
            });
            // Exceptions from conversion and IDataErrorInfo errors from the row view are reported
            // as validation errors too.
            binding.ValidatesOnExceptions = true;
            binding.ValidatesOnDataErrors = true;
            binding.Converter = new DoubleOrNullToDBNullConverter();
            // Writes back on every accepted keystroke rather than on leaving the cell, so a
            // ColumnChanged and a recolor follow each change.
            binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
        }

        private void dataGridPreparingCellForEdit(object sender, DataGridPreparingCellForEditEventArgs e)
        {
            this.IsEditing = true;
        }

        /// <summary>
        /// The edited value may have changed the range, so all cells are recolored.
        /// </summary>
        private void dataGridCellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            this.IsEditing = false;
            this.updateDataGridColors();
        }

        /// <summary>
        /// Delete clears the selected cells to DBNull and Ctrl+V pastes; neither marks the key as
        /// handled.
        /// </summary>
        private void dataGridPreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Delete:
                    // Ignored while a cell editor is open, so Delete then works on the editor
                    // text, and ignored when editing is not allowed.
                    if (dataGrid.SelectedCells == null || IsEditing || !AllowEdit)
                    {
                        return;
                    }

                    // The clears run inside one BeginInit/EndInit bracket. Updates that run while
                    // it is open return early, and EndInit raises Initialized, which queues a
                    // recolor.
                    using (this.dataGridEditField())
                    {
                        foreach (var select in dataGrid.SelectedCells)
                        {
                            if ((select.Item as DataRowView)?.Row is { } r)
                            {
                                // The header text is the table column name set in
                                // dataGridAutoGeneratingColumn.
                                r[select.Column.Header.ToString()] = DBNull.Value;
                            }
                        }
                    }
                    break;
                case Key.V:
                    // The modifiers must be exactly Control, so Ctrl+Shift+V does nothing here.
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.Control && this.CanPasteFromClipboard())
                    {
                        this.PasteFromClipboard();
                    }
                    break;
            }
        }

        /// <summary>
        /// Records what the right-click hit (a cell, a column header, a row header or the empty
        /// area), stores the matching row and column indices and switches the menu to that target.
        /// </summary>
        private void dataGridPreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = false;
            // Both indices are reset first, so a click on a column header leaves the row index at
            // -1 and the reverse.
            this.setDataGridColumnHeaderInside(-1);
            this.setDataGridRowHeaderInside(-1);

            // Looks up the clicked element's ancestors. A cell is checked first, then the column
            // header, then the row header.
            var cell = VisualTreeHelperExtender.FindVisualParentOfType<DataGridCell>(e.OriginalSource as DependencyObject);
            var columnHeader = VisualTreeHelperExtender.FindVisualParentOfType<DataGridColumnHeader>(e.OriginalSource as DependencyObject);
            var rowHeader = VisualTreeHelperExtender.FindVisualParentOfType<DataGridRowHeader>(e.OriginalSource as DependencyObject);

            if (cell != null)
            {
                // Only a cell that is already selected yields cell info; otherwise this is the
                // default, invalid DataGridCellInfo.
                var cellInfo = dataGrid.SelectedCells
                    .Where(c => c.Column == cell.Column)
                    .FirstOrDefault(c => c.Item == cell.DataContext);

                if ((cell.DataContext as DataRowView)?.Row != null)
                {
                    // Stores the index into Data.Rows, not the grid item index.
                    this.setDataGridRowHeaderInside(Data.Rows.IndexOf((cell.DataContext as DataRowView).Row));
                }

                this.setDataGridColumnHeaderInside(cell.Column.DisplayIndex);
                // Right-clicking an unselected cell therefore sets an invalid CurrentCell, and the
                // current-cell block, reference and paste operations then do nothing.
                dataGrid.CurrentCell = cellInfo;
                this.setCurrentCommandType(ClickTarget.Cell);
                // Marking the event handled stops the grid from handling this right-click further.
                e.Handled = true;
                return;
            }

            if (columnHeader != null)
            {
                // Uses the header's display index, the same numbering stored for cell clicks.
                this.setDataGridColumnHeaderInside(columnHeader.DisplayIndex);
                this.setCurrentCommandType(ClickTarget.Column);
                return;
            }

            if (rowHeader != null)
            {
                if ((rowHeader.DataContext as DataRowView)?.Row != null)
                {
                    this.setDataGridRowHeaderInside(Data.Rows.IndexOf((rowHeader.DataContext as DataRowView).Row));
                }

                this.setCurrentCommandType(ClickTarget.Row);
                return;
            }

            // Reached when nothing specific to the grid was hit.
            this.setCurrentCommandType(ClickTarget.AllData);
        }

        /// <summary>
        /// Rebuilds SelectedElements from the selected cells and recolors, so the SteelBlue
        /// highlight follows the selection.
        /// </summary>
        private void dataGridSelectionChanged(object sender, EventArgs e)
        {
            if (SelectedElements != null)
            {
                //Stop editing current cell and force commit
                if (IsEditing && dataGrid.CommitEdit())
                {
                    this.IsEditing = false;
                }

                // Cleared and refilled on every change, so it always mirrors the whole current
                // selection rather than the delta.
                SelectedElements.Clear();

                foreach (var select in dataGrid.SelectedCells)
                {
                    if ((select.Item as DataRowView)?.Row is not { } r)
                    {
                        continue;
                    }

                    // Three numbers come from text: column 0 of the row, the column header and the
                    // cell value, all formatted and parsed with the current culture. For example,
                    // column 0 "100", header "2.5" and value 0.3 yield ElementDescriptor(100, 2.5,
                    // 0.3).
                    var frequency = r[0]?.ToString() ?? string.Empty;
                    var position = select.Column.Header.ToString();
                    var value = r[position]?.ToString() ?? string.Empty;
                    double valueDouble;

                    // A cell holding DBNull turns into an empty string and fails to parse, as does
                    // a non-numeric header; such cells are left out.
                    if (double.TryParse(value, out valueDouble) && double.TryParse(position, out double positionDouble) && double.TryParse(frequency, out double frequencyDouble))
                    {
                        SelectedElements.Add(new ElementDescriptor(frequencyDouble, positionDouble, valueDouble));
                    }
                }
            }

            // Runs even when SelectedElements is null, because the highlight colors depend only on
            // the grid's selection.
            onSourceUpdated(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// The first point at which cells exist to style, so both borders and colors are requested.
        /// </summary>
        private void onDataGridLoaded(object sender, RoutedEventArgs e)
        {
            onDataGridUpdated(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            onSourceUpdated(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        #endregion

        /// <summary>
        /// Editing the stops changes colors only; borders are unaffected.
        /// </summary>
        private void onColorGradientUpdated(object sender, NotifyCollectionChangedEventArgs e)
        {
            updateDataGridColors();
        }


        #region Source Update Setter Methods

        /// <summary>
        /// Each source method checks its permission flag and forwards to SourceUpdateHandler. With
        /// no handler or the flag off, nothing happens and no error is reported. Resize, add and
        /// remove need AllowResize; rename needs AllowEdit.
        /// </summary>
        internal void ResizeSource(double[] frequencys, double[] positions)
        {
            if (AllowResize)
            {
                this.SourceUpdateHandler?.Resize(frequencys, positions);
            }
        }

        internal void AddColumnSource(double columnHeader)
        {
            if (AllowResize)
            {
                this.SourceUpdateHandler?.AddColumn(columnHeader);
            }
        }

        internal void RemoveColumnSource(int columnIndex)
        {
            if (AllowResize)
            {
                this.SourceUpdateHandler?.RemoveColumn(columnIndex);
            }
        }

        internal void RenameColumnSource(int columnIndex, double value)
        {
            if (AllowEdit)
            {
                this.SourceUpdateHandler?.RenameColumn(columnIndex, value);
            }
        }

        internal void AddRowSource(double rowHeader)
        {
            if (AllowResize)
            {
                this.SourceUpdateHandler?.AddRow(rowHeader);
            }
        }

        internal void RemoveRowSource(int rowIndex)
        {
            if (AllowResize)
            {
                this.SourceUpdateHandler?.RemoveRow(rowIndex);
            }
        }

        internal void RenameRowSource(int rowIndex, double value)
        {
            if (AllowEdit)
            {
                this.SourceUpdateHandler?.RenameRow(rowIndex, value);
            }
        }

        #endregion

        #region Update Operations

        /// <summary>
        /// Handles a schema change. Setting AutoGenerateColumns to false removes the generated
        /// columns, setting it to true generates them again from the new column set, and then
        /// borders and colors are redone.
        /// </summary>
        private void onTableColumnsChanged(object sender, CollectionChangeEventArgs e)
        {
            this.dataGrid.AutoGenerateColumns = false;
            this.dataGrid.AutoGenerateColumns = true;

            this.onDataGridUpdated(sender, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            this.onSourceUpdated(sender, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// Borders and colors are redone after a row is deleted from the table.
        /// </summary>
        private void onRowDeleted(object sender, DataRowChangeEventArgs e)
        {
            this.onDataGridUpdated(sender, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            this.onSourceUpdated(sender, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        #endregion

        #region Cell Menu Operations

        /// <summary>
        /// Turns the selection into one rectangular block. Blocks that contain any selected cell
        /// are removed first, so the new block replaces them rather than overlapping them.
        /// </summary>
        internal void MarkSelectionAsBlock()
        {
            if (Blocks == null || dataGrid.SelectedCells.Count <= 0)
            {
                return;
            }

            // Row is the grid item index and Column the display index plus one, the numbering
            // BlockDescriptor is given. The query is lazy and is evaluated again by each call
            // below.
            var selectedIndices = dataGrid.SelectedCells.Select(e => new { Row = dataGrid.Items.IndexOf(e.Item), Column = e.Column.DisplayIndex + 1 });

            // ToList comes first because removing from Blocks while enumerating it would throw.
            // Each removal raises CollectionChanged and a redraw.
            Blocks.Where(e => selectedIndices.FirstOrDefault(s => e.ContainsCell(s.Row, s.Column)) != null)
                            .ToList()
                            .ForEach(e => Blocks.Remove(e));

            if (selectedIndices.Count() > 0)
            {
                // The rectangle bounds come from the extremes of the selection, so a
                // non-rectangular selection is widened to its bounding box. The constructor
                // receives the row bounds first, then the column bounds.
                var topRow = selectedIndices.Min(e => e.Row);
                var bottomRow = selectedIndices.Max(e => e.Row);
                // For example, selected cells at (row 2, display column 0) and (row 4, display
                // column 2) give rows 2 to 4 and columns 1 to 3.
                var leftColumn = selectedIndices.Min(e => e.Column);
                var rightColumn = selectedIndices.Max(e => e.Column);

                // The number is Blocks.Count + 1, taken after the removals: with three blocks of
                // which one overlapped the selection, the new block gets 3. Adding raises
                // CollectionChanged, which redraws.
                Blocks.Add(new BlockDescriptor(topRow, bottomRow, leftColumn, rightColumn, Blocks.Count + 1));
            }
        }

        internal void MarkCurrentCellAsReference()
        {
            MarkAsReference(dataGrid.CurrentCell);
        }

        /// <summary>
        /// A cell qualifies only if it lies in a block and is not already that block's reference.
        /// The block is changed in place, which raises no collection event, so the redraw is
        /// requested directly.
        /// </summary>
        internal void MarkAsReference(DataGridCellInfo cell)
        {
            if (Blocks != null && cell.IsValid && IsBlockCell(cell) && !this.IsReferenceCell(cell))
            {
                var block = GetBlockAt(cell);
                var index = cell.Column.DisplayIndex + 1;
                var record = dataGrid.Items.IndexOf(cell.Item);

                // Uses the same numbering as GetBlockAt: grid item index and display index plus
                // one.
                block.SetReferenceCell(record, index);
                this.updateDataGridBlocks();
            }
        }

        internal void RemoveCurrentCellBlock()
        {
            RemoveBlockAt(dataGrid.CurrentCell);
        }

        /// <summary>
        /// Removes every block that contains at least one valid selected cell; each removal redraws
        /// through CollectionChanged.
        /// </summary>
        internal void RemoveBlocksInSelection()
        {
            if (Blocks == null || dataGrid.SelectedCells.Count == 0)
            {
                return;
            }

            var selectedIndices = dataGrid.SelectedCells
                .Where(e => e.IsValid)
                .Select(e => new { Row = dataGrid.Items.IndexOf(e.Item), Column = e.Column.DisplayIndex + 1 });

            Blocks.Where(e => selectedIndices.FirstOrDefault(s => e.ContainsCell(s.Row, s.Column)) != null)
                            .ToList()
                            .ForEach(e => Blocks.Remove(e));
        }

        /// <summary>
        /// Removes only the first block that contains the cell; any other block covering it stays.
        /// </summary>
        internal void RemoveBlockAt(DataGridCellInfo cell)
        {
            if (Blocks != null && cell.IsValid && IsBlockCell(cell))
            {
                var block = GetBlockAt(cell);
                Blocks.Remove(block);
            }
        }

        internal void ResetCurrentReference()
        {
            ResetReferenceAt(dataGrid.CurrentCell);
        }

        /// <summary>
        /// Clears the reference of the first block containing the cell and then redraws, since a
        /// change to the descriptor raises nothing.
        /// </summary>
        internal void ResetReferenceAt(DataGridCellInfo cell)
        {
            if (Blocks != null && cell.IsValid && IsBlockCell(cell))
            {
                var block = GetBlockAt(cell);
                block.ResetReference();
                this.updateDataGridBlocks();
            }
        }

        internal bool IsCurrentCellReference()
        {
            return IsReferenceCell(dataGrid.CurrentCell);
        }

        /// <summary>
        /// True only when the first block containing the cell names it as its reference.
        /// </summary>
        internal bool IsReferenceCell(DataGridCellInfo cell)
        {
            if (Blocks != null && cell.IsValid)
            {
                var block = GetBlockAt(cell);
                if (block != null)
                {
                    var index = cell.Column.DisplayIndex + 1;
                    var record = dataGrid.Items.IndexOf(cell.Item);

                    if (block.IsReference(record, index))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        internal bool IsCurrentCellBlock()
        {
            return IsBlockCell(dataGrid.CurrentCell);
        }

        /// <summary>
        /// True when any selected cell lies in a block.
        /// </summary>
        internal bool HasBlockInSelection()
        {
            if (dataGrid.SelectedCells == null)
            {
                return false;
            }

            if (dataGrid.SelectedCells.Where(e => IsBlockCell(e)).Count() > 0)
            {
                return true;
            }

            return false;
        }

        internal bool IsBlockCell(DataGridCellInfo cell)
        {
            if (Blocks != null && cell.IsValid)
            {
                var block = GetBlockAt(cell);

                if (block != null)
                {
                    return true;
                }
            }

            return false;
        }

        #endregion

        #region Cell Value Content Operations

        public bool IsCurrentCellHasData()
        {
            return IsCellHasData(dataGrid.CurrentCell);
        }

        /// <summary>
        /// True when the cell's table value has non-blank text; DBNull gives empty text and counts
        /// as no data. Returns false whenever Blocks is null, even for a filled cell.
        /// </summary>
        public bool IsCellHasData(DataGridCellInfo cell)
        {
            if (Blocks != null && cell.IsValid)
            {
                if ((cell.Item as DataRowView)?.Row is { } r)
                {
                    var headerValue = r[cell.Column.Header.ToString()]?.ToString();
                    if (string.IsNullOrWhiteSpace(headerValue) == false)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        internal BlockDescriptor GetCurrentBlock()
        {
            return GetBlockAt(dataGrid.CurrentCell);
        }

        /// <summary>
        /// Converts the cell to (grid item index, display index + 1) and returns the first block
        /// containing it, or null. Where blocks overlap, only the earliest one in the collection is
        /// found.
        /// </summary>
        internal BlockDescriptor GetBlockAt(DataGridCellInfo cell)
        {
            if (Blocks != null && cell.IsValid)
            {
                var column = cell.Column.DisplayIndex + 1;
                var record = dataGrid.Items.IndexOf(cell.Item);

                return Blocks.FirstOrDefault(block => block.ContainsCell(record, column));
            }

            return null;
        }

        #endregion

        #region Cell Paste Value Operations

        /// <summary>
        /// Paste is offered only with a valid current cell, exactly one selected cell and CSV text
        /// on the clipboard. Clipboard calls can throw, and any exception here means paste is not
        /// offered.
        /// </summary>
        internal bool CanPasteFromClipboard()
        {
            try
            {
                return dataGrid?.CurrentCell.IsValid == true &&
                       dataGrid?.SelectedCells?.Count == 1 &&
                       Clipboard.ContainsText(TextDataFormat.CommaSeparatedValue);
            }
            catch (Exception)
            {
            }

            return false;
        }

        /// <summary>
        /// Pastes a grid of tab-separated values starting at the current cell, clipped at the last
        /// row and the last column. Returns false when pasting is not possible or anything throws;
        /// values written before an exception stay in the table.
        /// </summary>
        internal bool PasteFromClipboard()
        {
            try
            {
                if (!CanPasteFromClipboard())
                {
                    return false;
                }

                // One init bracket surrounds all the writes. Update work that runs while it is
                // open returns early, and the Initialized event raised by EndInit queues a
                // recolor.
                using (this.dataGridEditField())
                {
                    // Availability is checked on the CSV format, but the text form is read and
                    // split on newlines and tabs. CR and LF are trimmed from both ends of the
                    // whole text and of each line, and each field is trimmed of white space. For
                    // example, "1\t2\r\n3\t\r\n" gives the rows ["1","2"] and ["3",""].
                    var text = Clipboard.GetText(TextDataFormat.Text)
                        .Trim(new[] { '\r', '\n' })
                        .Split('\n')
                        .Select(e => e.Trim(new[] { '\r', '\n' }).Split('\t').Select(x => x.Trim()).ToArray())
                        .ToArray();

                    // The paste anchor is the current cell: its grid column display index and its
                    // grid item index.
                    var columnStartIndex = dataGrid.CurrentCell.Column.DisplayIndex;
                    var rowStartIndex = dataGrid.Items.IndexOf(dataGrid.CurrentCell.Item);

                    for (int y = 0; y < text.Length; y++)
                    {
                        var datas = text[y];
                        // Lines beyond the last grid item are dropped; no rows are added.
                        if (y + rowStartIndex >= dataGrid.Items.Count)
                        {
                            break;
                        }

                        if ((dataGrid.Items[y + rowStartIndex] as DataRowView)?.Row is { } r)
                        {
                            for (int x = 0; x < datas.Length; x++)
                            {
                                // Fields beyond the last grid column are likewise dropped.
                                if (x + columnStartIndex >= dataGrid.Columns.Count)
                                {
                                    break;
                                }

                                var column = dataGrid.Columns[x + columnStartIndex];
                                if (r is not { } dataRow)
                                {
                                    continue;
                                }

                                var value = datas[x];
                                double valueDouble;

                                // A number is written as a double, and a blank or unparsable field
                                // clears the cell to DBNull. Pasting the example above at item 5,
                                // display column 0 gives item 5 the values 1 and 2, and item 6 the
                                // value 3 followed by DBNull. The writes go straight to the
                                // DataRow, so the grid's binding validation does not run on them.
                                if (!string.IsNullOrWhiteSpace(value) && double.TryParse(value, out valueDouble))
                                {
                                    dataRow[column.Header.ToString()] = valueDouble;
                                }
                                else
                                {
                                    dataRow[column.Header.ToString()] = DBNull.Value;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Any exception during parsing or writing ends the paste with false; the using
                // block still closes the bracket.
                return false;
            }

            return true;
        }
        #endregion


        #region Data Grid Building Operations

        /// <summary>
        /// True as soon as any row holds a float in a column other than 0; DBNull and values of
        /// other types do not count.
        /// </summary>
        private bool containsDataWithReference()
        {
            if (Data != null)
            {
                foreach (var row in Data.Select())
                {
                    foreach (float value in row.ItemArray.Skip(1).OfType<float>())
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Tells whether the table value at row i, column j is a float; j is a table column index,
        /// as in updateDataGridBlocks.
        /// </summary>
        private bool isDataCell(int i, int j)
        {
            return Data?.Rows[i]?.ItemArray[j] is float;
        }

        /// <summary>
        /// Range of all float values outside column 0, measured from zero: min starts at 0, so for
        /// non-negative data the result is simply the maximum. Values 2, 5 and 8 give 8; values -3
        /// and 4 give 7. With no float values it returns double.MinValue, but then no cell reaches
        /// the gradient branch.
        /// </summary>
        private double getDataDifference()
        {
            double min = 0;
            double max = double.MinValue;


            foreach (var row in Data.Select())
            {
                foreach (float value in row.ItemArray.Skip(1).OfType<float>())
                {
                    max = Math.Max(max, value);
                    min = Math.Min(min, value);
                }
            }

            return max - min;
        }

        #endregion

        #region Indication Update Operations

        /// <summary>
        /// Rebuilds the menu for the current click target from scratch, with NoCommand entries
        /// placed between groups. With target None no case matches, and the menu stays empty.
        /// </summary>
        private void updateCommands()
        {
            menuCommands.ClearSubCommands(true);
            switch (getCurrentCommandType())
            {
                // The whole-grid menu: copy all, add a row or column, and resize. These are added
                // whatever AllowResize is set to.
                case ClickTarget.AllData:
                    menuCommands.AddSubCommand(new CopyAllCommand(this));
                    menuCommands.AddSubCommand(new NoCommand());
                    menuCommands.AddSubCommand(new AddRowCommand(this));
                    menuCommands.AddSubCommand(new AddColumnCommand(this));
                    menuCommands.AddSubCommand(new NoCommand());
                    menuCommands.AddSubCommand(new ResizeCommand(this));
                    break;
                // The cell menu: copy always, paste only with AllowEdit, block entries only with a
                // Blocks collection and AllowBlockSelection, and reference entries only when
                // AllowReferenceSelection is also set.
                case ClickTarget.Cell:
                    menuCommands.AddSubCommand(new CopyCommand(this));
                    if (AllowEdit)
                    {
                        menuCommands.AddSubCommand(new PasteCommand(this));
                    }
                    if (Blocks != null)
                    {
                        if (AllowBlockSelection)
                        {
                            menuCommands.AddSubCommand(new NoCommand(), new MarkSelectionAsBlockCommand(this), new RemoveBlockCommand(this));

                            if (AllowReferenceSelection)
                            {
                                menuCommands.AddSubCommand(new NoCommand(), new MarkAsReferenceCommand(this), new RemoveReferenceCommand(this));
                            }
                        }
                    }

                    menuCommands.AddSubCommand(new NoCommand());
                    menuCommands.AddSubCommand(new ResizeCommand(this));
                    break;
                // The header menus stay empty unless AllowResize is set.
                case ClickTarget.Column:
                    if (AllowResize)
                    {
                        menuCommands.AddSubCommand(new RenameColumnCommand(this));
                        menuCommands.AddSubCommand(new AddColumnCommand(this));
                        menuCommands.AddSubCommand(new RemoveColumnCommand(this));
                    }
                    break;
                case ClickTarget.Row:
                    if (AllowResize)
                    {
                        menuCommands.AddSubCommand(new RenameRowCommand(this));
                        menuCommands.AddSubCommand(new AddRowCommand(this));
                        menuCommands.AddSubCommand(new RemoveRowCommand(this));
                    }
                    break;
            }
        }

        #endregion

        #region Data Implementation

        /// <summary>
        /// Maps a value to a color. It splits 0..max into Count - 1 equal bands, one for each pair
        /// of adjacent stops, and blends the two stops of the band the value falls in. The max
        /// parameter receives the range from getDataDifference.
        /// </summary>
        private Brush getPlateColor(double max, double value)
        {
            // With a single gradient stop there are no bands, so that stop is used for every value.
            if (ColorGradient.Count == 1)
            {
                return new SolidColorBrush(ColorGradient[0].Color);
            }

            var differenceWidth = max / (ColorGradient.Count - 1);

            int index = 0;
            // Advances while the value lies above the current band's upper bound, stopping at the
            // last band, so values at or above max still use the last pair. For example, with
            // three stops and max 8 the width is 4; the value 6 is above 4, moves to band 1 and
            // stops there.
            while (index < ColorGradient.Count - 2 && value > differenceWidth * (index + 1))
            {
                index++;
            }

            var fromColor = ColorGradient[index].Color;
            var toColor = ColorGradient[index + 1].Color;
            // The fraction of the way through the band. In the example, (6 - 4) / 4 = 0.5 gives an
            // even mix of stops 1 and 2.
            var toColorPercent = (value - differenceWidth * index) / differenceWidth;
            var fromColorPercent = 1 - toColorPercent;

            Color c = default(Color);
            // The blend uses the ScA, ScR, ScG and ScB channels, the linear scRGB floats, rather
            // than the 8-bit sRGB bytes.
            c.ScA = (float)(fromColor.ScA * fromColorPercent + toColor.ScA * toColorPercent);
            c.ScR = (float)(fromColor.ScR * fromColorPercent + toColor.ScR * toColorPercent);
            c.ScG = (float)(fromColor.ScG * fromColorPercent + toColor.ScG * toColorPercent);
            c.ScB = (float)(fromColor.ScB * fromColorPercent + toColor.ScB * toColorPercent);

            return new SolidColorBrush(c);
        }

        /// <summary>
        /// Opens a BeginInit/EndInit bracket on Data. BeginInit is called only when initMonitor is
        /// not already busy, so nested brackets begin once, and the monitor is given EndInit as the
        /// call that ends access. While the bracket is open, Data.IsInitialized is false and the
        /// update methods return early.
        /// </summary>
        private IDisposable dataGridEditField()
        {
            if (!initMonitor.IsBusy)
            {
                Data.BeginInit();
            }

            return initMonitor.StartAccess(Data.EndInit);
        }

        /// <summary>
        /// Follows the same pattern with BeginLoadData and EndLoadData under loadDataMonitor.
        /// BeginLoadData suspends notifications, index maintenance and constraints on the table
        /// until EndLoadData.
        /// </summary>
        private IDisposable dataTableEditField()
        {
            if (!loadDataMonitor.IsBusy)
            {
                Data.BeginLoadData();
            }

            return loadDataMonitor.StartAccess(Data.EndLoadData);
        }


        #endregion
    }
}
