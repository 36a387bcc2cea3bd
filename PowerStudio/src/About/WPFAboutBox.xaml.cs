using System                         ;
using System.ComponentModel          ;
using System.Diagnostics             ;
using System.IO                      ;
using System.Reflection              ;
using System.Windows                 ;
using System.Windows.Controls        ;
using System.Windows.Data            ;
using System.Windows.Navigation      ;
using System.Windows.Shapes          ;
using System.Windows.Threading       ;
using System.Xml                     ;
using System.Xml.XPath               ;

using Prop = PowerStudio.Properties.Resources;

namespace PowerStudio.About {
  public partial class WPFAboutBox {
	#region Constants
	private const string propertyNameTitle			= "Title";
	private const string propertyNameDescription	= "Description";
	private const string propertyNameProduct		= "Product";
	private const string propertyNameCopyright		= "Copyright";
	private const string propertyNameCompany		= "Company";
	private const string xPathRoot					= "ApplicationInfo/";
	private const string xPathTitle					= "ApplicationInfo/Title";
	private const string xPathVersion				= "ApplicationInfo/Version";
	private const string xPathDescription			= "ApplicationInfo/Description";
	private const string xPathProduct				= "ApplicationInfo/Product";
	private const string xPathCopyright				= "ApplicationInfo/Copyright";
	private const string xPathCompany				= "ApplicationInfo/Company";
	private const string xPathLink					= "ApplicationInfo/Link";
	private const string xPathLinkUri				= "ApplicationInfo/Link/@Uri";
	#endregion

	#region Members
	private XmlDocument xmlDoc;
	#endregion

	#region Constructor(s)
	protected WPFAboutBox() { 
	  InitializeComponent();
	  hyperlink.NavigateUri = new Uri("http://" + Prop.ProgWebsite, UriKind.Absolute);
	}

	public WPFAboutBox(Window parent)	: this() { Owner = parent;	}
	#endregion

	#region Event Handling Methods
	/// <summary>
	/// Opens the link with the shell's default handler. The event is marked handled only for a
	/// non-empty URI.
	/// </summary>
	private void hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e) {
	  if(e.Uri != null && !string.IsNullOrEmpty(e.Uri.OriginalString)){
		var s = e.Uri.AbsoluteUri;
		Process.Start(new ProcessStartInfo(s) { UseShellExecute = true });
		e.Handled = true;
	  }
	}
	#endregion

	#region Properties
	/// <summary>
	/// Gets the application title.
	/// </summary>
	/// <value>The application title.</value>
	public string ProductTitle {
	  get	{
		var s = CalculatePropertyValue<AssemblyTitleAttribute>(propertyNameTitle, xPathTitle);
		// Without a title attribute, falls back to the assembly's file name without extension,
		// taken from its CodeBase URI.
		if(string.IsNullOrEmpty(s)) { s = System.IO.Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().CodeBase); }
		return s;
	  }
	}


	/// <summary>
	/// Gets the version.
	/// </summary>
	/// <value>The version.</value>
	public string Version {
	  get {
		var version = string.Empty;
		var v = Assembly.GetExecutingAssembly().GetName().Version;
		// The assembly version is used whenever present; the XML Version node only when it is
		// null.
		if(v != null)	{ version = v.ToString();   }
		else			{ version = GetLogicalResourceString(xPathVersion); }
		return version;
	  }
	}
	/// <summary>
	/// Gets the description about the application.
	/// </summary>
	/// <value>The description about the application.</value>
	public string Description {
	  get {
		return CalculatePropertyValue<AssemblyDescriptionAttribute>(propertyNameDescription, xPathDescription);
	  }
	}

	public string Product {
	  get {
		return CalculatePropertyValue<AssemblyProductAttribute>(propertyNameProduct, xPathProduct);
	  }
	}

	public string Copyright {
	  get {
		return CalculatePropertyValue<AssemblyCopyrightAttribute>(propertyNameCopyright, xPathCopyright);
	  }
	}

	public string Company {
	  get {
		return CalculatePropertyValue<AssemblyCompanyAttribute>(propertyNameCompany, xPathCompany);
	  }
	}

	public string LinkText {
	  get {
		return GetLogicalResourceString(xPathLink);
	  }
	}

	public string LinkUri {
	  get {
		return GetLogicalResourceString(xPathLinkUri);
	  }
	}
	#endregion

	#region Methods
	/// <summary>
	/// Re-usable method to look up the property nameand xpath query if the attribute is not found.
	/// </summary>
	/// <typeparam name="T">The attribute type.</typeparam>
	/// <param name="propertyName">Name of the property.</param>
	/// <param name="xpathQuery">The xpath query.</param>
	string CalculatePropertyValue<T>(string propertyName, string xpathQuery) {
	  // Reads the named string property from the first assembly attribute of type T. Only an
	  // exactly empty result falls back to the XML node, so a missing attribute gives the XML
	  // text.
	  string s		= string.Empty;
	  var	 attrib	= Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(T), false);
	  if(attrib.Length > 0) {
		var attribute= (T)attrib[0];
		var propInfo = attribute.GetType().GetProperty(propertyName , BindingFlags.Instance | BindingFlags.Public);
		if(propInfo != null)	{ s = propInfo.GetValue(attrib[0], null) as string; }
	  }
	  if(s == string.Empty)		{ s = GetLogicalResourceString(xpathQuery); }
	  return s;
	}

	/// <summary>
	/// Gets the xml document that contains all the resources.
	/// </summary>
	/// <value>The xml document.</value>
	protected virtual XmlDocument ResourceXmlDocument {
	  get {
		// Loaded lazily and cached; while no "aboutProvider" resource with a document is found,
		// the lookup is retried and every query yields empty text.
		if(xmlDoc == null) {
		  var xmlDataProvider= TryFindResource("aboutProvider") as XmlDataProvider;
		  if(xmlDataProvider != null) { xmlDoc = xmlDataProvider.Document; }
		}
		return xmlDoc;
	  }
	}

	/// <summary>
	/// Gets a xml node by applying the specified xpath query.
	/// </summary>
	/// <param name="xpathQuery">The xpath query to find a node with.</param>
	/// <returns>The node's text, or an empty string if not found.</returns>
	protected virtual string GetLogicalResourceString(string xpathQuery) {
	  string s = string.Empty;
	  var res  = ResourceXmlDocument;
	  if(res != null) {
		var n  = res.SelectSingleNode(xpathQuery);
		if(n != null) {
		  // An attribute query such as "ApplicationInfo/Link/@Uri" yields the attribute value; an
		  // element yields its inner text, nested text included.
		  if(n is XmlAttribute)	{ s = n.Value;     }
		  else					{ s = n.InnerText; }
		}
	  }
	  return s;
	}
	#endregion
  }
}
