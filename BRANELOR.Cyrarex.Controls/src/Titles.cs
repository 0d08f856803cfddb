namespace BRANELOR.Cyrarex.Controls
{
    using System;
    using System.CodeDom.Compiler;
    using System.Xml.Serialization;

    /// <summary>
    /// The titles of a plot. The project and plot names are stored in the attributes OldName and
    /// OldName1, where Plot.Normalize puts them when a plot file is loaded.
    /// </summary>
    [Serializable]
    [GeneratedCode("xsd", "2.0.50727.3038")]
    [XmlRoot(Namespace = "", IsNullable = false)]
    [XmlType(AnonymousType = true)]
    public class Titles
    {
        private string projectNameField;

        private string graphNameField;

        private string graphDescriptionField;

        public Titles()
        {
        }

        public Titles(Titles other)
        {
            if (other == null)
            {
                return;
            }

            this.ProjectName = other.ProjectName;
            this.GraphName = other.GraphName;
            this.GraphDescription = other.GraphDescription;
        }

        /// <remarks/>
        [XmlAttribute("OldName")]
        public string ProjectName
        {
            get { return this.projectNameField; }
            set { this.projectNameField = value; }
        }

        /// <remarks/>
        [XmlAttribute("OldName1")]
        public string GraphName
        {
            get { return this.graphNameField; }
            set { this.graphNameField = value; }
        }

        /// <remarks/>
        [XmlAttribute]
        public string GraphDescription
        {
            get { return this.graphDescriptionField; }
            set { this.graphDescriptionField = value; }
        }
    }
}
