/*
 * Popup that lets the user search a 3D view by node label, by element label or by a run of item
 * numbers. The constructor takes both label lists from the view and preselects the first entry of
 * each. Button handlers pass the current selection or number range to the view or to the native
 * interop layer. After each interop search, SyncPropsToViewOptions copies the view's state back.
 * Closing the popup tells the view that the find dialog is no longer open.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Controls.Primitives;
using BRANELOR.Cyrarex.Util;
using System.Windows.Markup;

namespace BRANELOR.Cyrarex.DynDispImage
   {
   /// <summary>
   /// Interaction logic for FindNodeElementDialog.xaml
   /// </summary>
   public partial class FindNodeElementDialog : Popup
      {
      #region Data
      /// <summary>
      /// The view every search acts on; each handler returns without action when it is null.
      /// </summary>
      private BRANELORDynDisp3DView m_dynDispCont;

      /// <summary>
      /// Start of the item-number range that m_numbersOfItems sizes; both default to 1.
      /// </summary>
      private int m_itemNumber;

      private int m_numbersOfItems;

      private List<string> m_nodeLabels;

      private string m_selectedNodeLabel;

      private List<string> m_elementLabels;

      private string m_selectedElementLabel;
      #endregion

      #region Constructor and properties
      /// <summary>
      /// All properties are set before InitializeComponent so the markup reads filled values; if a
      /// label list is null or empty, its selection stays null.
      /// </summary>
      public FindNodeElementDialog(BRANELORDynDisp3DView dynDispContent)
         {
         m_dynDispCont = dynDispContent;

         this.NodeLabels = m_dynDispCont.GetNodeLabels();
         this.ElementLabels = m_dynDispCont.GetElementLabels();

         if (NodeLabels != null && NodeLabels.Count > 0)
            {
            this.SelectedNodeLabel = NodeLabels[0];
            }
         if (ElementLabels != null && ElementLabels.Count > 0)
            {
            this.SelectedElementLabel = ElementLabels[0];
            }

         this.FirstItemNumber = 1;
         this.ItemCount = 1;

         this.InitializeComponent();
         }

      /// <summary>
      /// These properties raise no change notification, so values set after binding are not pushed
      /// to bound controls.
      /// </summary>
      public int FirstItemNumber
         {
         get { return m_itemNumber; }
         set { m_itemNumber = value; }
         }

      public int ItemCount
         {
         get { return m_numbersOfItems; }
         set { m_numbersOfItems = value; }
         }

      public List<string> NodeLabels
         {
         get { return m_nodeLabels; }
         set
            {
            m_nodeLabels = value;
            }
         }

      public string SelectedNodeLabel
         {
         get { return m_selectedNodeLabel; }
         set { m_selectedNodeLabel = value; }
         }

      public List<string> ElementLabels
         {
         get { return m_elementLabels; }
         set { m_elementLabels = value; }
         }

      public string SelectedElementLabel
         {
         get { return m_selectedElementLabel; }
         set { m_selectedElementLabel = value; }
         }
      #endregion

      #region Event handlers
      void OnFindElementsWithCurElementLabel( object sender, RoutedEventArgs e )
         {
         if (m_dynDispCont == null)
            return;

         // Passes the item range to SetPanOffset; no property sync follows, unlike the interop
         // searches.
         m_dynDispCont.SetPanOffset(
                           FirstItemNumber
                           , ItemCount
                           );
         }

      void OnNextClicked( object sender, RoutedEventArgs e )
         {
         if (m_dynDispCont == null)
            return;

         m_dynDispCont.SetZoomCentre(
                           FirstItemNumber
                           , ItemCount
                           );
         }

      void OnFindNodesWithCurNodeLabel( object sender, RoutedEventArgs e )
         {
         if (m_dynDispCont == null)
            return;

         // Sends the range with the view's id to the native search, then syncs the view's
         // properties to match the result.
         DynDispInterop.SafeFindPanel(
                              m_dynDispCont.GetModelViewId()
                              , FirstItemNumber
                              , ItemCount
                              );
         m_dynDispCont.SyncPropsToViewOptions();

         }

      protected override void OnClosed( EventArgs e )
         {
         base.OnClosed( e );
         
         // Tells the view its find dialog has closed, after the base Popup close handling has run.
         m_dynDispCont.SetFindDialogOpen( false);
         }

      private void OnFindElementsEndingAtSelectedNode( object sender, RoutedEventArgs e )
         {
         if (m_dynDispCont == null)
            return;

         // Searches by the selected element label, which is null when the view returned no element
         // labels.
         DynDispInterop.SafeFindElementLabel(
                              m_dynDispCont.GetModelViewId()
                              , SelectedElementLabel
                              );
         m_dynDispCont.SyncPropsToViewOptions();
         }

      private void OnFindNodesWithSelectedLabel( object sender, RoutedEventArgs e )
         {
         if (m_dynDispCont == null)
            return;

         DynDispInterop.SafeFindNodeLabel(
                        m_dynDispCont.GetModelViewId()
                        , SelectedNodeLabel
                        );

         m_dynDispCont.SyncPropsToViewOptions();
         }
      #endregion
      }
   }
