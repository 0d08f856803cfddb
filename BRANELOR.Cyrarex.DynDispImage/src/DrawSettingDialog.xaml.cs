/*
 * Shows a settings popup tied to one image control, opened next to the mouse pointer.
 */
using System;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace BRANELOR.Cyrarex.DynDispImage
   {
   public partial class DrawSettingsDialog : Popup
      {
      BRANELORDynDispImage m_imageControl;

      public BRANELORDynDispImage ImageControl
         {
         get { return m_imageControl; }
         }

      /// <summary>
      /// Private, so the popup is only built through ShowDrawSettingsDialog; the control is stored
      /// before the markup loads.
      /// </summary>
      private DrawSettingsDialog(BRANELORDynDispImage control)
         {
         m_imageControl = control;

         InitializeComponent();
         }

      public static void ShowDrawSettingsDialog(BRANELORDynDispImage imageCtrl)
         {
         DrawSettingsDialog dlg = new DrawSettingsDialog(imageCtrl);
         dlg.Placement = PlacementMode.Mouse;
         // Negative, so the popup sits 8 units above the pointer.
         dlg.VerticalOffset = -8d;
         dlg.IsOpen = true;
         }
      }
   }
