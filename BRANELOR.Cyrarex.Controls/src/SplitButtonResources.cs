using System.Windows;

namespace BRANELOR.Cyrarex.Controls
{
    public class SplitButtonResources
    {
        #region ToolbarSplitButton Styles

        /// <summary>
        /// This key references the style used by the System controls for ToolBarSplitButton, when it is located in a ToolBar.
        /// </summary>
        public static ComponentResourceKey ToolBarSplitButtonStyleKey
        {
            // A new key is built on each call. ComponentResourceKey compares by type and id, so
            // every instance finds the same style.
            get { return new ComponentResourceKey(typeof(SplitButtonResources), "ToolBarSplitButtonStyleKey"); }
        }
        #endregion

    }
}
