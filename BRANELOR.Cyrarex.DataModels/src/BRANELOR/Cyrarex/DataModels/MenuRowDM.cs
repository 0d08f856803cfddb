namespace BRANELOR.Cyrarex.DataModels
{
    #region using

    using System.Linq;
    using System.Text;
    using BRANELOR.Cyrarex.Core;

    #endregion

    /// <summary>
    /// A view model for a menu row.
    /// </summary>
    public class MenuRowDM : HierarchicalDataModel<MenuDM, MenuCellDM>
    {
        private MenuStorageRow storage;

        #region Constructors and Destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="MenuRowDM" /> class.
        /// </summary>
        /// <param name="storage">The storage.</param>
        /// <param name="parent">The parent.</param>
        public MenuRowDM(MenuStorageRow storage = null, MenuDM parent = null)
        {
            // Without a storage argument the row gets a fresh empty MenuStorageRow, so GetStorage
            // never returns null.
            this.storage = storage ?? new MenuStorageRow();
            
            if (parent != null)
            {
                Parent = parent;
            }

            State = ModelStates.Valid;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the storage.
        /// </summary>
        /// <returns>The storage.</returns>
        internal MenuStorageRow GetStorage()
        {
            return this.storage;
        }

        /// <summary>
        /// Gets or sets the parent.
        /// </summary>
        public sealed override MenuDM Parent
        {
            get
            {
                return base.Parent;
            }

            internal set
            {
                // Parent can be set only once; later assignments are ignored while a parent is
                // present, and it is cleared only through base.Parent in OnDispose.
                if (Parent == null)
                {
                    base.Parent = value;

                    // A fresh storage row takes the parent menu's storage as its own parent, but
                    // an existing storage parent is kept.
                    if (this.GetStorage().Parent == null)
                    {
                        this.GetStorage().Parent = base.Parent.Storage;
                    }

                    // Cells are built when the parent is first assigned and only if none exist
                    // yet.
                    if (this.Children.Count == 0)
                    {
                        this.InitialiseCells();
                    }

                    this.State = ModelStates.Valid;
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Called when this item should activate.
        /// </summary>
        protected override void OnActivating()
        {
            foreach (MenuCellDM menuCellModel in this.Children)
            {
                if (menuCellModel != null)
                {
                    // Every cell is re-pointed to this row before activation so it refers to the
                    // current row.
                    menuCellModel.AssignParentRow(this);
                    menuCellModel.Activate();
                }
            }
        }

        /// <summary>
        /// Called when [deactivate].
        /// </summary>
        protected override void OnDeactivated()
        {
            foreach (var menuCellModel in this.Children)
            {
                if (menuCellModel != null)
                {
                    menuCellModel.Deactivate();
                }
            }
        }

        /// <summary>
        /// Called when set dirty flag.
        /// </summary>
        protected override void OnSetDirtyFlag()
        {
            base.OnSetDirtyFlag();
            // The row itself never stays dirty: the base call runs its own handling first, and
            // then the flag is reset.
            this.IsDirty = false;
        }

        /// <summary>
        /// Called when [clear dirty flag].
        /// </summary>
        protected override void OnClearDirtyFlag()
        {
        }

        /// <summary>
        /// Called when on cleanup.
        /// </summary>
        protected override void OnDispose()
        {
            EnableChangeDetection = false;

            Deactivate();

            this.Children.ForEach(e => e.Dispose());

            base.Parent = null;

            State = ModelStates.Invalid;
        }

        /// <summary>
        /// Converts the current row to a tab delimited text.
        /// </summary>
        /// <param name="useEvaluatedValues">if set to <c>true</c> [use evaluated values].</param>
        /// <returns>Tab delimited <see cref="string"/>.</returns>
        public string ToText(bool useEvaluatedValues)
        {
            var text = this.Children.Aggregate(
                new StringBuilder(),
                (sb, cell) =>
                {
                    // DisplayValue takes priority over both the evaluated and the raw value
                    // whenever it is not null.
                    string displayValue = cell.DisplayValue ?? (useEvaluatedValues ? cell.EvaluatedValue : cell.Value);
                    sb.AppendFormat("{0}\t", displayValue);
                    return sb;
                }).ToString().TrimEnd('\t');

            return text;
        }

        /// <summary>
        /// Converts the current row to a comma separated text.
        /// </summary>
        /// <param name="useEvaluatedValues">if set to <c>true</c> [use evaluated values].</param>
        /// <returns>Comma separated <see cref="string"/>.</returns>
        public string ToCSVText(bool useEvaluatedValues)
        {
            var text = this.Children.Aggregate(
                new StringBuilder(),
                (sb, cell) =>
                {
                    // A null DisplayValue together with a null chosen value is written as an
                    // empty field.
                    string displayValue = cell.DisplayValue ?? (useEvaluatedValues ? cell.EvaluatedValue : cell.Value);
                    // Values containing a comma are wrapped in double quotes, e.g. 1,5 becomes
                    // "1,5"; inner quotes are left as they are.
                    string quote = displayValue != null && displayValue.Contains(',') ? "\"" : string.Empty;
                    sb.AppendFormat("{0}{1}{0},", quote, displayValue);
                    return sb;
                }).ToString().TrimEnd(',');
            return text;
        }

        /// <summary>
        /// Initialises the cells from the underlying storage.
        /// </summary>
        private void InitialiseCells()
        {
            // The storage row is read-locked while its cells are copied, and the bulk operation
            // groups the additions.
            using (this.GetStorage().WaitToReadLock())
            {
                using (this.Children.BeginBulkOperation())
                {
                    foreach (var item in this.GetStorage().Content)
                    {
                        MenuCellDM menuCellModel = new MenuCellDM(item);
                        menuCellModel.AssignParentRow(this);
                        this.Children.Add(menuCellModel);
                    }
                }
            }
        }

        #endregion
    }
}
