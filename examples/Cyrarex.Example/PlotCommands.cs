using System;
using System.Linq;
using BRANELOR.Cyrarex.Controls;

namespace Cyrarex.Example
{
    /// <summary>
    /// plot &lt;file&gt; [csv|excel &lt;out&gt;]: loads a .plot file (007 Plot.Load) and prints its titles,
    /// axes and sets; with csv or excel it also exports the plot through the XSL files
    /// (PlotConverter.ToText / ToXDocument) to &lt;out&gt;.
    /// </summary>
    internal static class PlotCommands
    {
        public static int Run(string[] args)
        {
            if (args.Length != 2 && !(args.Length == 4 && (args[2] == "csv" || args[2] == "excel")))
            {
                Console.WriteLine("usage: Cyrarex.Example plot <file> [csv|excel <out>]");
                return 1;
            }

            Plot plot = Plot.Load(args[1]);
            var titles = plot.HeaderInfo?.Titles;
            Console.WriteLine("project: " + titles?.ProjectName);
            Console.WriteLine("plot: " + titles?.GraphName);
            Console.WriteLine("description: " + titles?.GraphDescription);
            var x = plot.Graph.Axes.XAxis[0];
            var y = plot.Graph.Axes.YAxis[0];
            Console.WriteLine("x axis: {0} ({1}), unit scale {2}", x.Title, x.Units, x.UnitScale);
            Console.WriteLine("y axis: {0} ({1}), unit scale {2}", y.Title, y.Units, y.UnitScale);
            foreach (var set in plot.Graph.Set ?? new Set[0])
            {
                Console.WriteLine("set {0}: {1} points, scales {2} / {3}", set.Name, set.PlotPoint?.Length ?? 0, set.XScale, set.YScale);
            }

            if (args.Length == 4)
            {
                // PlotConverter is internal (the Plotter's export commands call it); it is reached
                // by reflection, as Mono refuses friend assemblies of an assembly with WPF
                // attributes.
                var converter = typeof(Plot).Assembly.GetType("BRANELOR.Cyrarex.Controls.PlotConverter", true);
                if (args[2] == "csv")
                {
                    System.IO.File.WriteAllText(args[3], (string)converter.GetMethod("ToText").Invoke(null, new object[] { plot }));
                }
                else
                {
                    ((System.Xml.Linq.XDocument)converter.GetMethod("ToXDocument").Invoke(null, new object[] { plot })).Save(args[3]);
                }

                Console.WriteLine("written: " + args[3]);
            }

            return 0;
        }
    }
}
