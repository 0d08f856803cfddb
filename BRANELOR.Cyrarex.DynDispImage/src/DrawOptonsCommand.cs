/*
 * Opens the image control's draw settings dialog, offered only when a control was supplied and it
 * reports that its view image can be exported.
 */
using System.Windows.Input;
using System.Windows;
using System.Windows.Controls;
using BRANELOR.Cyrarex.Util.CommandSystem;

namespace BRANELOR.Cyrarex.DynDispImage
   {
   public class DrawOptonsCommand : CommandModel
      {
      private BRANELORDynDispImage m_imageControl;

      /// <summary>
      /// Uses the parameterless CommandModel constructor; no standard routed command is passed in
      /// as CopyDyndispImage does.
      /// </summary>
      public DrawOptonsCommand(BRANELORDynDispImage control)
         {
         m_imageControl = control;
         this.Name = "Draw Settings";
         this.IconSource = "EditSettings";
         }

      protected override void OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
         {
         e.CanExecute = m_imageControl != null && m_imageControl.CanExportViewImage();
         }

      protected override void OnExecuted(object sender, ExecutedRoutedEventArgs e)
         {
         m_imageControl.ShowDrawSettingsDialog();
         }

      }
   }
