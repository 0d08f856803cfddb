using System;
using System.IO;
using System.IO.Packaging;
using System.Windows;
using System.Windows.Xps.Packaging;
using System.Windows.Controls;

namespace BRANELOR.Cyrarex.Controls
{
    /// <summary>
    /// Interaction logic for PrintPreview.xaml
    /// </summary>
    public partial class PrintPreview : Window
    {
        

        public PrintPreview()
        {
            InitializeComponent();
            
        }

        /// <summary>
        /// Does nothing for a null path. The package is opened read-only and stays open while the
        /// viewer shows its pages (they are read as they are displayed); it is closed with the window.
        /// </summary>
        public void LoadDocumentViewer(String FileToPrint)
        {
            if (FileToPrint == null)
                return;

            XpsDocument xpsDoc = new XpsDocument(FileToPrint, FileAccess.Read, CompressionOption.NotCompressed);
            
            this.LoadDocumentViewer(xpsDoc);
            this.Closed += (sender, e) => xpsDoc.Close();
        }
        /// <summary>
        /// Shows the package's fixed document sequence in the viewer. The caller keeps ownership of
        /// the package.
        /// </summary>
        public void LoadDocumentViewer(XpsDocument xpsPackage)
        {
            this.DocumentViewer.Document = xpsPackage.GetFixedDocumentSequence();
        }

        

        

    }
}
