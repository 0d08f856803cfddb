namespace BRANELOR.Cyrarex.Controls
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Lays out the four view panes of a <see cref="ModelViewUC"/> two by two, or one of them alone
    /// when <see cref="MaximisedPane"/> names it (as chosen in <see cref="PaneSelectionPopup"/>).
    /// </summary>
    public class FourWayMultiPane : Grid
    {
        public static readonly DependencyProperty Pane0Property = RegisterPane("Pane0");
        public static readonly DependencyProperty Pane1Property = RegisterPane("Pane1");
        public static readonly DependencyProperty Pane2Property = RegisterPane("Pane2");
        public static readonly DependencyProperty Pane3Property = RegisterPane("Pane3");

        /// <summary>
        /// The pane shown alone, 0 to 3; -1 shows all four.
        /// </summary>
        public static readonly DependencyProperty MaximisedPaneProperty =
            DependencyProperty.Register("MaximisedPane", typeof(int), typeof(FourWayMultiPane),
                new FrameworkPropertyMetadata(-1, OnLayoutChanged));

        public FourWayMultiPane()
        {
            RowDefinitions.Add(new RowDefinition());
            RowDefinitions.Add(new RowDefinition());
            ColumnDefinitions.Add(new ColumnDefinition());
            ColumnDefinitions.Add(new ColumnDefinition());
        }

        public UIElement Pane0
        {
            get { return (UIElement)GetValue(Pane0Property); }
            set { SetValue(Pane0Property, value); }
        }

        public UIElement Pane1
        {
            get { return (UIElement)GetValue(Pane1Property); }
            set { SetValue(Pane1Property, value); }
        }

        public UIElement Pane2
        {
            get { return (UIElement)GetValue(Pane2Property); }
            set { SetValue(Pane2Property, value); }
        }

        public UIElement Pane3
        {
            get { return (UIElement)GetValue(Pane3Property); }
            set { SetValue(Pane3Property, value); }
        }

        public int MaximisedPane
        {
            get { return (int)GetValue(MaximisedPaneProperty); }
            set { SetValue(MaximisedPaneProperty, value); }
        }

        private static DependencyProperty RegisterPane(string name)
        {
            return DependencyProperty.Register(name, typeof(UIElement), typeof(FourWayMultiPane),
                new FrameworkPropertyMetadata(null, OnLayoutChanged));
        }

        private static void OnLayoutChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as FourWayMultiPane).UpdateLayoutOfPanes();
        }

        /// <summary>
        /// Places each pane in its own bordered cell: pane 0 top left, 1 top right, 2 bottom left,
        /// 3 bottom right; a maximised pane spans the whole grid and the others are left out.
        /// </summary>
        private void UpdateLayoutOfPanes()
        {
            foreach (UIElement child in Children)
            {
                Border cell = child as Border;
                if (cell != null)
                {
                    cell.Child = null;
                }
            }
            Children.Clear();

            UIElement[] panes = { Pane0, Pane1, Pane2, Pane3 };
            for (int i = 0; i < panes.Length; i++)
            {
                if (panes[i] == null || (MaximisedPane >= 0 && MaximisedPane != i))
                {
                    continue;
                }

                Border cell = new Border { Margin = new Thickness(1), Child = panes[i] };
                if (MaximisedPane == i)
                {
                    SetRowSpan(cell, 2);
                    SetColumnSpan(cell, 2);
                }
                else
                {
                    SetRow(cell, i / 2);
                    SetColumn(cell, i % 2);
                }
                Children.Add(cell);
            }
        }
    }
}
