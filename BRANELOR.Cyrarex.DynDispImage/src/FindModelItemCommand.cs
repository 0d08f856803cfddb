/*
 * Exposes a command that asks the image control's content to find a model item. It is enabled only
 * while the control reports that its view image can be exported.
 */
using System.Windows.Input;
using BRANELOR.Cyrarex.Util.CommandSystem;

namespace BRANELOR.Cyrarex.DynDispImage
   {
   public class FindModelItemCommand : CommandModel
      {
      private BRANELORDynDispImage m_imageControl;

      public FindModelItemCommand( BRANELORDynDispImage control )
         {
         m_imageControl = control;
         this.Name = "Find Model Item";
         this.IconSource = "FindItem";
         }

      protected override void OnCanExecute( object sender, CanExecuteRoutedEventArgs e )
         {
         // Enabled only while the control reports that the view image can be exported.
         e.CanExecute = m_imageControl.CanExportViewImage();
         }

      /// <summary>
      /// Content is read at run time, not at construction, so this follows whatever content the
      /// control holds when the command runs.
      /// </summary>
      protected override void OnExecuted(object sender, ExecutedRoutedEventArgs e)
         {
         m_imageControl.Content.FindModelItem();
         }

      }
   }
