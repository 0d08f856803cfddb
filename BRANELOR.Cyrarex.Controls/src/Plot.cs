#pragma warning disable 1591

namespace BRANELOR.Cyrarex.Controls
{
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Xml;
    using System.Xml.Linq;
    using System.Xml.Serialization;

    using BRANELOR.Cyrarex.Util;

    /// <summary>
    /// The plot.
    /// </summary>
    [Serializable]
    [XmlRoot("PlotData1", Namespace = "", IsNullable = false)]
    [XmlType(AnonymousType = true)]
    [GeneratedCode("xsd", "2.0.50727.3038")]
    public class Plot
    {
        private HeaderInfo headerInfoField;

        private Graph graphField;

        /// <summary>
        /// Initializes a new instance of the <see cref="Plot"/> class.
        /// </summary>
        public Plot()
        {
            // Do nothing.
            // The purpose of this constructor is to make it easier to initialize the object model
            // when marshalling-in the .plot files related to the latest version of Cyrarex.
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Plot"/> class.
        /// </summary>
        /// <param name="other">
        /// The other Plot object from which to copy.
        /// </param>
        public Plot(Plot other)
            : this(other, false)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Plot"/> class.
        /// </summary>
        /// <param name="other">
        /// The other Plot object from which to copy
        /// </param>
        /// <param name="makeScalingDirect">
        /// Forces the scaling to be direct
        /// </param>
        public Plot(Plot other, bool makeScalingDirect) : this()
        {
            this.Graph = new Graph(other.Graph, makeScalingDirect);
            this.HeaderInfo = new HeaderInfo(other.HeaderInfo);
        }

        public string PlotDescription
        {
            get { return this.HeaderInfo.Titles.GraphDescription; }
        }

        public static Plot Load(string path, bool safeLoading = true)
        {
            using (XmlReader reader = XmlReader.Create(path))
            {
                XmlSerializer deserializer = new XmlSerializer(typeof(XElement));
                return Deserialize((XElement)deserializer.Deserialize(reader));
            }
        }

        private void UpgradeFromRevision(int rev)
        {
            if (this.Graph == null)
            {
                return;
            }

            if (rev == 1)
            {
                if(this.Graph.Axes != null && this.Graph.Axes.XAxis != null && this.Graph.Axes.XAxis[0] != null)
                {
                    this.Graph.Axes.XAxis[0].BaseUnit = this.Graph.Axes.XAxis[0].Units;
                }
                
                if (this.Graph.Axes != null && this.Graph.Axes.YAxis != null && this.Graph.Axes.YAxis[0] != null)
                {
                    this.Graph.Axes.YAxis[0].BaseUnit = this.Graph.Axes.YAxis[0].Units;
                }
            }
        }

        public void Save(string FileName)
        {
            Serialize().Save(FileName);
        }

        public void Serialize(StreamWriter XMLStorageStream)
        {
            if (XMLStorageStream != null)
            {
                XmlSerializer ser = new XmlSerializer(typeof(Plot));

                ser.Serialize(XMLStorageStream, this);
            }
        }

        public XElement Serialize()
        {
            // BAD PRACTICE BUT TOO SIMPLE ONLY CONCERN
            // RETURN AN EMPTY PLOTDATA IF EXCEPTION
            try
            {
                MemoryStream TempMemoryStream = new MemoryStream();
                using (StreamWriter XMLStorageStream = new StreamWriter(TempMemoryStream))
                {
                    this.Serialize(XMLStorageStream);

                    TempMemoryStream.Seek(0, SeekOrigin.Begin);
                    XElement xr = XElement.Load(XmlReader.Create(TempMemoryStream));
                    xr.Name = "PlotData";
                    return xr;
                }
            }
            catch (Exception) { }

            return new XElement("PlotData");
        }

        public static Plot Deserialize(XElement element)
        {
            int resultPlotRev = 1;
            Normalize(element, out resultPlotRev);
            XmlSerializer deserializer = new XmlSerializer(typeof(Plot));
            Plot result = (Plot)deserializer.Deserialize(element.CreateReader());
            
            if (result != null && result.Graph != null && result.Graph.Axes != null)
            {
                if (result.Graph.Axes.XAxis != null && result.Graph.Axes.XAxis[0] != null)
                {
                    result.Graph.Axes.XAxis[0].DetermineUnitScale();
                }

                if (result.Graph.Axes.YAxis != null && result.Graph.Axes.YAxis[0] != null)
                {
                    result.Graph.Axes.YAxis[0].DetermineUnitScale();
                }
            }
            

            result.UpgradeFromRevision(resultPlotRev);
            return result;
        }

        #region Changed Event

        public delegate void PlotChangedEventHandler(bool layoutChanged);

        public event PlotChangedEventHandler Changed;

        internal void RaiseChangedEvent(bool layoutChanged = false)
        {
            if (this.Changed != null)
            {
                this.Changed(layoutChanged);
            }
        }

        #endregion

        #region Merging of plots

        public bool CanMerge(string fileToMerge)
        {
            try
            {
                double conversionFactorX = 1, conversionFactorY = 1, conversionFactorZ = 1;
                Plot p1 = Plot.Load(fileToMerge, true);
                return CanMerge(p1, out conversionFactorX, out conversionFactorY, out conversionFactorZ);
            }
            catch
            {
                return false;
            }
        }

        public bool CanMerge(Plot other, out double conversionFactorX, out double conversionFactorY, out double conversionFactorZ)
        {
            return CanMerge(this, other, out conversionFactorX, out conversionFactorY, out conversionFactorZ);
        }

        private static bool CanMerge(Plot p1, Plot p2, out double conversionFactorX, out double conversionFactorY, out double conversionFactorZ)
        {
            conversionFactorX = 1;
            conversionFactorY = 1;
            conversionFactorZ = 1;

            if (p1 == null || p2 == null)
            {
                return false;
            }

            #region Check Graphs - Axes

            if (p1.Graph == null || p2.Graph == null)
            {
                return false;
            }

            if (p1.Graph.Axes == null || p2.Graph.Axes == null ||
                p1.Graph.Axes.XAxis == null || p1.Graph.Axes.XAxis.Count() < 1 ||
                p2.Graph.Axes.XAxis == null || p2.Graph.Axes.XAxis.Count() < 1 ||
                p1.Graph.Axes.YAxis == null || p1.Graph.Axes.YAxis.Count() < 1 ||
                p2.Graph.Axes.YAxis == null || p2.Graph.Axes.YAxis.Count() < 1)
            {
                return false;
            }

            // both plot contains Z Axis or not
            if ((p1.Graph.Axes.ZAxis == null && p2.Graph.Axes.ZAxis != null && p2.Graph.Axes.ZAxis.Any())
               || (p2.Graph.Axes.ZAxis == null && p1.Graph.Axes.ZAxis != null && p1.Graph.Axes.ZAxis.Any()))
            {
                return false;
            }

            #endregion

            if (p1.Graph.Axes.XAxis[0] != null && !p1.Graph.Axes.XAxis[0].CanMerge(p2.Graph.Axes.XAxis[0], out conversionFactorX))
            {
                return false;
            }

            if (p1.Graph.Axes.YAxis[0] != null && !p1.Graph.Axes.YAxis[0].CanMerge(p2.Graph.Axes.YAxis[0], out conversionFactorY))
            {
                return false;
            }

            //both Z axis are specified in the plot then we need to check for
            //types compatibility
            if (p1.Graph.Axes.ZAxis != null && p1.Graph.Axes.ZAxis.Any()
                && p2.Graph.Axes.ZAxis != null && p2.Graph.Axes.ZAxis.Any()
                    && !p1.Graph.Axes.ZAxis[0].CanMerge(p2.Graph.Axes.ZAxis[0], out conversionFactorZ))
            {
                return false;
            }

            return true;
        }

        public bool Merge(string fileName)
        {
            Plot p;
            try
            {
                p = Load(fileName);
            }
            catch
            {
                return false;
            }

            double conversionFactorX = 1;
            double conversionFactorY = 1;
            double conversionFactorZ = 1;
            if (!this.CanMerge(p, out conversionFactorX, out conversionFactorY, out conversionFactorZ))
            {
                return false;
            }

            // update data titles when merge 
            if (p.HeaderInfo != null && p.HeaderInfo.Titles != null)
            { 
                if(string.IsNullOrEmpty(this.HeaderInfo.Titles.ProjectName))
                    this.HeaderInfo.Titles.ProjectName = p.HeaderInfo.Titles.ProjectName;
                if(string.IsNullOrEmpty(this.HeaderInfo.Titles.GraphName))
                    this.HeaderInfo.Titles.GraphName = p.HeaderInfo.Titles.GraphName;
                if(string.IsNullOrEmpty(this.HeaderInfo.Titles.GraphDescription))
                    this.HeaderInfo.Titles.GraphDescription = p.HeaderInfo.Titles.GraphDescription;                   
            }

            float FactorX = this.Graph.Axes.XAxis[0].UnitScale / p.Graph.Axes.XAxis[0].UnitScale / (float)conversionFactorX;
            float FactorY = this.Graph.Axes.YAxis[0].UnitScale / p.Graph.Axes.YAxis[0].UnitScale / (float)conversionFactorY;

            // update min and max values of x and y axes
            this.Graph.Axes.XAxis[0].MergeRanges(p.Graph.Axes.XAxis[0], FactorX);
            this.Graph.Axes.YAxis[0].MergeRanges(p.Graph.Axes.YAxis[0], FactorY);

            if (this.Graph.Axes.ZAxis != null && this.Graph.Axes.ZAxis.Any())
            {
                float FactorZ = this.Graph.Axes.ZAxis[0].UnitScale / p.Graph.Axes.ZAxis[0].UnitScale / (float)conversionFactorZ;
                this.Graph.Axes.ZAxis[0].MergeRanges(p.Graph.Axes.ZAxis[0], FactorZ);
            }

            // add new set to the current plot
            if (p.Graph.Set.Count() > 0)
            {
                List<Set> OldSetList = this.Graph.Set.ToList();
                foreach (Set ss in p.Graph.Set)
                {
                    // append the file name to the DataSet name
                    ss.Name += "_Merged_(" + Path.GetFileNameWithoutExtension(fileName) + ")";
                    ss.XScale /= (float)conversionFactorX;
                    ss.YScale /= (float)conversionFactorY;
                    ss.ZScale /= (float)conversionFactorZ;

                    OldSetList.Add(ss);
                }

                this.Graph.Set = OldSetList.ToArray();
            }

            // Fires changed event to redraw graph
            RaiseChangedEvent();

            return true;
        }

        #endregion

        #region Private helper methods

        private static void Normalize(XElement plotElement, out int plotRev)
        {
            plotRev = 1; // 1 = old, 2 = new.

            if (plotElement == null)
            {
                return;
            }

            if (plotElement.Name != "PlotData1" && plotElement.Name != "PlotData")
            {
                // don't need to normalize it, but could be invalid trace
                if (plotElement.Name.LocalName.StartsWith("PlotData"))
                {
                    throw new Exception("Invalid graph body.");
                }

                return;
            }

            if (plotElement.Element("Graph") == null || plotElement.Element("Graph").Element("Axes") == null)
            {
                return; // will throw later
            }

            if (plotElement.Name == "PlotData")
            {
                // it's the new one...
                plotRev = 2;
                plotElement.Name = "PlotData1"; // rename the element for the XmlSerializer.
            }

            // Ensure that the "isManualAutoScale" is set for the axes.
            foreach (XElement axis in plotElement.Element("Graph").Element("Axes").Elements("XAxis"))
            {
                if (axis.Attribute("isManualAutoScale") == null)
                {
                    axis.Add(new XAttribute("isManualAutoScale", "true"));
                }
            }

            foreach (XElement axis in plotElement.Element("Graph").Element("Axes").Elements("YAxis"))
            {
                if (axis.Attribute("isManualAutoScale") == null)
                {
                    axis.Add(new XAttribute("isManualAutoScale", "true"));
                }
            }

            // move the project's "OldName" field into the new place.
            XElement titles = GetTitleElement(plotElement);
            string projectName = string.Empty;
            string plotName = string.Empty;
            string description = null;
            if (titles != null && titles.Attribute("OldName") != null)
            {
                projectName = titles.Attribute("OldName").Value;
            }

            if (titles != null && titles.Attribute("OldName1") != null)
            {
                plotName = titles.Attribute("OldName1").Value;
            }

            if (titles != null && titles.Attribute("GraphDescription") != null)
            {
                description = titles.Attribute("GraphDescription").Value;
            }

            SetTitleElement(plotElement, projectName, plotName, description);
        }

        // Since the xsd in Cyrarex's assembly could signficantly change we can't use Xml(De)Serializer easily.
        private static XElement GetTitleElement(XElement plotData)
        {
            try
            {
                return plotData.Element("HeaderInfo").Element("Titles");
            }
            catch
            {
            }

            return null;
        }

        private static void SetTitleElement(XElement plotData, string projectName, string plotName, string description)
        {
            XElement oldTitles = plotData.Element("HeaderInfo");
            if (oldTitles != null)
            {
                oldTitles.Remove();
            }

            plotData.Add(new XElement("HeaderInfo",
                new XAttribute("Product", "Cyrarex"),
                new XAttribute("ProductVersion", "1.6.2.4132"),
                new XElement("Titles",
                    new XAttribute("OldName", projectName),
                    new XAttribute("OldName1", plotName),
                    description == null ? null : new XAttribute("GraphDescription", description))));
        }

        #endregion

        #region Update Axes

        public void UpdateAxisExtents(Point bottomLeft, Point topRight)
        {
            if (this.Graph == null || this.Graph.Axes == null || this.Graph.Axes.XAxis == null || this.Graph.Axes.XAxis.Count() < 1 || this.Graph.Axes.YAxis == null ||
                this.Graph.Axes.YAxis.Count() < 1)
            {
                return;
            }

            double xMin = bottomLeft.X;
            double xMax = topRight.X;
            double yMin = bottomLeft.Y;
            double yMax = topRight.Y;

            var xAx = this.Graph.Axes.XAxis[0];
            var yAx = this.Graph.Axes.YAxis[0];
            if (xAx.ViewMinSpecified && xAx.ViewMin.AlmostEquals(xMin)
                && xAx.ViewMaxSpecified && xAx.ViewMax.AlmostEquals(xMax)
                && yAx.ViewMinSpecified && yAx.ViewMin.AlmostEquals(yMin)
                && yAx.ViewMaxSpecified && yAx.ViewMax.AlmostEquals(yMax))
            {
                // The plot has already been updated:  don't trigger a loop
                return;
            }

            xAx.ViewMinSpecified = true;
            xAx.ViewMin = xMin;
            xAx.ViewMaxSpecified = true;
            xAx.ViewMax = xMax;
            yAx.ViewMinSpecified = true;
            yAx.ViewMin = yMin;
            yAx.ViewMaxSpecified = true;
            yAx.ViewMax = yMax;

            this.RaiseChangedEvent(true);
        }

        /// <summary>
        /// 1) Swap the "major" axes, X becomes Y and Y becomes X.
        /// 2) Swap the axis ids of the sets.
        /// 3) Swap the X and Y values of the sets' points.
        /// 4) Swap the Scales of the sets.
        /// </summary>
        public void SwapAxes()
        {
            if (this.Graph == null || this.Graph.Axes == null || this.Graph.Set == null)
            {
                return;
            }

            var newXAxes = new List<XAxis>();
            var newYAxes = new List<YAxis>();

            if (this.Graph.Axes.YAxis != null)
            {
                foreach (var ay in this.Graph.Axes.YAxis)
                {
                    newXAxes.Add(ay.ConvertAxis());
                }
            }

            if (this.Graph.Axes.XAxis != null)
            {
                foreach (var ax in this.Graph.Axes.XAxis)
                {
                    newYAxes.Add(ax.ConvertAxis());
                }
            }

            foreach (var s in this.Graph.Set.Where(e => e != null))
            {
                var oldAXID = s.XAxisID;

                s.XAxisID = s.YAxisID;
                s.YAxisID = oldAXID;

                var oldScale = s.XScale;
                s.XScale = s.YScale;
                s.YScale = oldScale;

                if (s.PlotPoint != null)
                {
                    foreach (var pp in s.PlotPoint)
                    {
                        var swapX = pp.X;
                        pp.X = pp.Y;
                        pp.Y = swapX;
                    }
                }
            }

            this.Graph.Axes.XAxis = newXAxes.ToArray();
            this.Graph.Axes.YAxis = newYAxes.ToArray();

            this.RaiseChangedEvent();
        }

        #endregion

        /// <remarks/>
        public HeaderInfo HeaderInfo
        {
            get
            {
                return this.headerInfoField;
            }

            set
            {
                this.headerInfoField = value;
            }
        }

        /// <remarks/>
        public Graph Graph
        {
            get
            {
                return this.graphField;
            }

            set
            {
                this.graphField = value;
            }
        }
    }

    internal sealed class PlotConverter
    {
        private static readonly System.Xml.Xsl.XslCompiledTransform _transformUnitConverter2;
        private static readonly System.Xml.Xsl.XslCompiledTransform _transformSerializeToString;

        static PlotConverter()
        {
            var assemb = System.Reflection.Assembly.GetExecutingAssembly();

            using (var stream = assemb.GetManifestResourceStream("BRANELOR.Cyrarex.Controls.UnitConverter2.xsl"))
            {
                if (stream != null)
                {
                    var xslReader = new System.Xml.XmlTextReader(stream);
                    _transformUnitConverter2 = new System.Xml.Xsl.XslCompiledTransform();
                    _transformUnitConverter2.Load(xslReader);
                }

                stream.Close();
            }

            using (var stream = assemb.GetManifestResourceStream("BRANELOR.Cyrarex.Controls.PlotSerializer.xsl"))
            {
                if (stream != null)
                {
                    var xslReader = new System.Xml.XmlTextReader(stream);
                    _transformSerializeToString = new System.Xml.Xsl.XslCompiledTransform();
                    _transformSerializeToString.Load(xslReader);
                }

                stream.Close();
            }
        }

        public static XDocument ToXDocument(Plot p)
        {
            if (p == null)
            {
                return null;
            }

            var source = Copy(p);
            if (source == null)
            {
                return null;
            }

            var destin = new XDocument();

            using (var outStream = new MemoryStream())
            {
                var tw = new StreamWriter(outStream);
                source.Serialize(tw);
                tw.Flush();

                outStream.Seek(0, SeekOrigin.Begin);

                var r = System.Xml.XmlReader.Create(outStream);
                var doc = destin.CreateWriter();
                _transformUnitConverter2.Transform(r, doc);
                doc.Close();
            }

            return destin;
        }

        public static string ToText(Plot p)
        {
            if (p == null)
                return string.Empty;

            var plot = Copy(p);
            if (plot == null)
                return string.Empty;

            var sb = new System.Text.StringBuilder();
            using (var outStream = new MemoryStream())
            {
                var tw = new StreamWriter(outStream);
                plot.Serialize(tw);
                tw.Flush();

                outStream.Seek(0, SeekOrigin.Begin);

                var r = System.Xml.XmlReader.Create(outStream);
                var doc = new System.Xml.XmlTextWriter(new StringWriter(sb));
                _transformSerializeToString.Transform(r, doc);
                doc.Close();
                r.Close();
            }
            return sb.ToString();
        }

        private static Plot Copy(Plot p)
        {
            Plot result = null;
            try
            {
                result = new Plot(p, true);

                result.Graph.Axes.XAxis.AsParallel().ForAll(a =>
                    {
                        if (String.IsNullOrWhiteSpace(a.BaseUnit))
                        {
                            a.BaseUnit = a.Units;
                        }
                    });
            }
            catch
            {
            }

            return result;
        }
    }
}
