/*
 * Binds the standard Copy command to one image control and copies its content to the clipboard
 * when the view can be exported.
 */
using System.Windows.Input;
using BRANELOR.Cyrarex.Util.CommandSystem;

namespace BRANELOR.Cyrarex.DynDispImage
   {
   public class CopyDyndispImage : CommandModel
      {
      BRANELORDynDispImage img;
      public CopyDyndispImage(BRANELORDynDispImage control) : base(ApplicationCommands.Copy)
         {
         img = control;
         this.Name = "Copy Image";
         this.IconSource = "Copy";
         }

      protected override void OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
         {
         // The int casts truncate, so an ActualWidth of 0.6 counts as zero and disables copying.
         e.CanExecute = img.CanExportViewImage() && (int)img.ActualWidth != 0 && (int)img.ActualHeight != 0;
         }

      protected override void OnExecuted(object sender, ExecutedRoutedEventArgs e)
         {
         img.Content.CopyToClipBoard();
         }
      }
   }
