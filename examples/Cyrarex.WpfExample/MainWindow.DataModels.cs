using System;
using BRANELOR.Cyrarex.DataModels;

namespace Cyrarex.WpfExample
{
    public partial class MainWindow
    {
        private KeywordFileDM keywordFile;

        /// <summary>
        /// The data models that feed the image: with a keyword file on the command line, its file
        /// model (KeywordFileDM, whose issues the title shows) and the element force source reading
        /// the analysis results stored beside it.
        /// </summary>
        private ModelForceValuesSource CreateForceSource()
        {
            var source = new ModelForceValuesSource();
            string[] args = Environment.GetCommandLineArgs();
            if (args.Length > 1)
            {
                keywordFile = new KeywordFileDM(args[1]);
                keywordFile.Activate();
                source.SetDatabase(args[1]);
                Title += " - " + args[1] + " (" + keywordFile.OutputMessages.Count + " issues)";
            }
            return source;
        }
    }
}
