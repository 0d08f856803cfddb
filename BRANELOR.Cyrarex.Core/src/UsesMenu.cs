using System;
using System.Xml.Serialization;

namespace BRANELOR.Cyrarex.Core
{
	/// <remarks/>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace = "http://www.branelor.com/2009/schemas/MenuKeywordMap")]
	[System.Xml.Serialization.XmlRootAttribute(Namespace= "http://www.branelor.com/2009/schemas/MenuKeywordMap", IsNullable=false)]
	public class UsesMenu {
    
	    private string nameField;
    
	    private byte menuIdField;
    
	    /// <remarks/>
	    [System.Xml.Serialization.XmlAttributeAttribute()]
	    public string Name {
		    get {
			    return this.nameField;
		    }
		    set {
			    this.nameField = value;
		    }
	    }
    
	    /// <remarks/>
	    [System.Xml.Serialization.XmlAttributeAttribute()]
	    public byte MenuId {
		    get {
			    return this.menuIdField;
		    }
		    set {
			    this.menuIdField = value;
		    }
	    }
    }
}
