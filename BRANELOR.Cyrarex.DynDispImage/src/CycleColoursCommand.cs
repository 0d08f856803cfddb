/*
 * Exposes a command that asks the image control's content to redraw itself. It keeps the control
 * passed to its constructor and stays disabled until both that control and its Content exist.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using BRANELOR.Cyrarex.Util.CommandSystem;

namespace BRANELOR.Cyrarex.DynDispImage
   {
   public class CycleColoursCommand : CommandModel
      {
      private BRANELORDynDispImage m_imageControl;

      /// <summary>
      /// The control may be null, in which case OnCanExecute keeps the command disabled.
      /// </summary>
      public CycleColoursCommand(BRANELORDynDispImage control)
         {
         m_imageControl = control;
         this.Name = "Cycle background colours";
         this.IconSource = "CycleBackColours";
         }

      protected override void OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
         {
         // Both the control and its content must exist, because OnExecuted dereferences Content
         // without checking.
         e.CanExecute = m_imageControl != null && m_imageControl.Content != null; 
         }

      protected override void OnExecuted(object sender, ExecutedRoutedEventArgs e)
         {
         m_imageControl.Content.Redraw();
         }
      }
   }
