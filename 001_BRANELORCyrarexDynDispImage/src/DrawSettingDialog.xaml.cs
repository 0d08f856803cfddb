using System;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace BRANELOR.Cyrarex.DynDispImage
   {
   public class DrawSettingsDialog : Popup, IComponentConnector
      {
      EvleNia m_imageControl;

      public EvleNia ImageControl
         {
         get { return m_imageControl; }
         }

      private DrawSettingsDialog(EvleNia control)
         {
         m_imageControl = control;

         InitializeComponent();
         }

      public static void ShowDrawSettingsDialog(EvleNia imageCtrl)
         {
         DrawSettingsDialog dlg = new DrawSettingsDialog(imageCtrl);
         dlg.Placement = PlacementMode.Mouse;
         dlg.VerticalOffset = -8d;
         dlg.IsOpen = true;
         }

      bool _contentLoaded;
      [System.Diagnostics.DebuggerNonUserCode()]
      [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
      public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/MsNet.dll;component/dynamicdispimage/drawsettingdialog.xaml"
                , System.UriKind.Relative);


            System.Windows.Application.LoadComponent(this, resourceLocater);
        }

      [System.Diagnostics.DebuggerNonUserCode()]
      [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
      [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
      void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            this._contentLoaded = true;
        }
      }
   }
