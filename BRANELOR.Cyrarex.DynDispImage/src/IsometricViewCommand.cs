/*
 * Exposes a command that switches the image control's content to an isometric view. It is enabled
 * only while the control reports that its view image can be exported.
 */
using System.Windows.Input;
using BRANELOR.Cyrarex.Util.CommandSystem;

namespace BRANELOR.Cyrarex.DynDispImage
   {
   public class IsometricViewCommand : CommandModel
      {
      private BRANELORDynDispImage m_imageControl;

      public IsometricViewCommand(BRANELORDynDispImage control)
         {
         m_imageControl = control;
         this.Name = "Isometric";
         this.IconSource = "IsometricView";
         }

      protected override void OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
         {
         // Enabled only while the control reports that the view image can be exported.
         e.CanExecute = m_imageControl.CanExportViewImage();
         }

      /// <summary>
      /// Content is read when the command runs, so the view change applies to whatever content the
      /// control holds then.
      /// </summary>
      protected override void OnExecuted(object sender, ExecutedRoutedEventArgs e)
         {
         m_imageControl.Content.OnIsometricView();
         }
      }
   }
