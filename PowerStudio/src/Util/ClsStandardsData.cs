using System;
using System.Linq;
using System.Collections.Generic;
using System.Xml.Linq;
using System.IO;
using System.Reflection;
using System.ComponentModel;
using System.Windows;

namespace PowerStudio.Util
	{
	/// <summary>
	/// Cascading selection over the standards XML: Test, then Authority, then Product, then Class.
	/// Changing one level refreshes the lists below it and WattsLimit.
	/// </summary>
	public class ClsStandardsData: INotifyPropertyChanged
		{
		private XDocument StandardsXml;

		/// <summary>
		/// The order matters. UpdateStandardsData compares with &lt;=, so each value refreshes
		/// every level below it. ALL refreshes everything.
		/// </summary>
		enum DataItem
			{
			ALL,
			Test,
			Authority,
			Product,
			Class
			}

		#region properties

		#region TestName
		private string _TestName;
		/// <summary>
		///   The name of the Test
		/// </summary>
		public string TestName
			{
			get { return _TestName; }
			set
				{
				// Null and unchanged values are ignored. This stops the setter from calling back
				// into UpdateStandardsData when the selection did not change.
				if (_TestName != value && value != null)
					{
					_TestName = value;
					onPropertyChanged(this, "TestName");

					UpdateStandardsData(DataItem.Test);
					}
				}
			}
		#endregion TestName

		#region AuthorityName
		private string _AuthorityName;
		/// <summary>
		///   The name of the Authority
		/// </summary>
		public string AuthorityName
			{
			get { return _AuthorityName; }
			set
				{
				if (_AuthorityName != value && value != null)
					{
					_AuthorityName = value;
					onPropertyChanged(this, "AuthorityName");

					UpdateStandardsData(DataItem.Authority);
					}
				}
			}
		#endregion AuthorityName

		#region ProductName
		private string _ProductName;
		/// <summary>
		///   The name of the Product
		/// </summary>
		public string ProductName
			{
			get { return _ProductName; }
			set
				{
				if (_ProductName != value && value != null)
					{
					_ProductName = value;
					onPropertyChanged(this, "ProductName");

					UpdateStandardsData(DataItem.Product);
					}
				}
			}
		#endregion ProductName

		#region ClassName
		private string _ClassName;
		/// <summary>
		///   The name of the Class
		/// </summary>
		public string ClassName
			{
			get { return _ClassName; }
			set
				{
				if (_ClassName != value && value != null)
					{
					_ClassName = value;
					onPropertyChanged(this, "ClassName");

					UpdateStandardsData(DataItem.Class);
					}
				}
			}
		#endregion ClassName

		#region Tests
		private List<string> _Tests;
		/// <summary>
		///   Tests
		/// </summary>
		public List<string> Tests
			{
			get { return _Tests; }
			private set
				{
				_Tests = value;
				onPropertyChanged(this, "Tests");
				}
			}
		#endregion Tests

		#region Authorities
		private List<string> _Authorities;
		/// <summary>
		/// List of Authorities
		/// </summary>
		public List<string> Authorities
			{
			get { return _Authorities; }
			private set
				{
				_Authorities = value;
				onPropertyChanged(this, "Authorities");
				}
			}
		#endregion Authorities

		#region Products
		private List<string> _Products;
		/// <summary>
		///  List of Products
		/// </summary>
		public List<string> Products
			{
			get { return _Products; }
			private set
				{
				_Products = value;
				onPropertyChanged(this, "Products");
				}
			}
		#endregion Products

		#region Classes
		private List<string> _Classes;
		/// <summary>
		///  List of Classes
		/// </summary>
		public List<string> Classes
			{
			get { return _Classes; }
			private set
				{
				_Classes = value;
				onPropertyChanged(this, "Classes");
				}
			}
		#endregion Classes

		#region WattsLimit
		private double _WattsLimit;
		/// <summary>
		/// Product watts limit
		/// </summary>
		public double WattsLimit
			{
			get { return _WattsLimit; }
			set
				{
				_WattsLimit = value;
				onPropertyChanged(this, "WattsLimit");
				}
			}
		#endregion WattsLimit
		#endregion properties

		#region constructors

		/// <summary>
		/// constructor used when used in C# code
		/// </summary>
		public ClsStandardsData()
			{
			// Skips loading the embedded resource when running inside the designer.
			if (!(Boolean)DependencyPropertyDescriptor.FromProperty(DesignerProperties.IsInDesignModeProperty, typeof(DependencyObject)).Metadata.DefaultValue)
				{
				var currentAssembly = Assembly.GetExecutingAssembly();
				// The name is the default namespace plus the file name of the embedded resource,
				// so renaming either breaks the load.
				ReadXML(currentAssembly.GetManifestResourceStream("PowerStudio.Standards.xml"));
				}
			}

		/// <summary>
		/// this constructor provided for when specified in XAML
		/// (we are actually using the route above for XAML, but
		/// you can also set the filename using this constructor
		/// when used in XAML.) 
		/// </summary>
		public ClsStandardsData(string fileName)
			{
			ReadXML(fileName);
			}

		public void ReadXML(string fileName)
			{
			StandardsXml = XDocument.Load(fileName);
			UpdateStandardsData(DataItem.ALL);
			}
		
		public void ReadXML(Stream fileName)
			{
			StandardsXml = XDocument.Load(fileName);
			UpdateStandardsData(DataItem.ALL);
			}

		/// <summary>
		/// Setting a name inside this method calls back into it for the next level down. A name
		/// still present in its new list is kept; otherwise the first entry is taken.
		/// </summary>
		private void UpdateStandardsData(DataItem Item)
			{
			var tests = StandardsXml.Descendants("Test");

			if (Item <= DataItem.ALL)
				Tests = tests.Select(x => x.Attribute("Name").Value).ToList();

			// When there are no Test elements, the names, the lower lists and WattsLimit all keep
			// their previous values.
			if (tests.Count() > 0)
				{
				if (Item <= DataItem.ALL && !Tests.Contains(TestName))
					TestName = Tests[0];

				var authorities = tests.Where(x => x.Attribute("Name").Value == TestName).Descendants("Authority");

				if (Item <= DataItem.Test)
					{

					Authorities = authorities.Select(x => x.Attribute("Name").Value).ToList();

					// Every Test needs at least one Authority, or indexing [0] throws. The same
					// holds for Product and Class below.
					if (!Authorities.Contains(AuthorityName))
						AuthorityName = Authorities[0];
					}
				// These queries run when enumerated, so they see any name just reset by the
				// recursive call above.
				var products = authorities.Where(x => x.Attribute("Name").Value == AuthorityName).Descendants("Product");

				if (Item <= DataItem.Authority)
					{
					Products = products.Select(x => x.Attribute("Name").Value).ToList();

					if (!Products.Contains(ProductName))
						ProductName = Products[0];
					}
				var classes = products.Where(x => x.Attribute("Name").Value == ProductName).Descendants("Class");

				if (Item <= DataItem.Product)
					{
					Classes = classes.Select(x => x.Attribute("Name").Value).ToList();

					if (!Classes.Contains(ClassName))
						ClassName = Classes[0];
					}
				var limits = classes.Where(x => x.Attribute("Name").Value == ClassName).Descendants("Limit");

				var PowerLimit = limits.Where(x => x.Attribute("Name").Value == "PowerLimit");

				// Each selected Class must hold a Limit named PowerLimit with a Value attribute.
				// The value is parsed with the invariant culture.
				WattsLimit = Convert.ToDouble(PowerLimit.FirstOrDefault().Attribute("Value").Value, System.Globalization.CultureInfo.InvariantCulture);
				}
			}
		#endregion constructors

		#region notification related
		//<summary>
		// Event raised when a property has changed on this collection or its subcollections
		// </summary> 
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Raise the PropertyChanged event 
		/// </summary>
		/// <param name="sender">The object raising the event</param>
		/// <param name="propertyName">The property name changed</param>
		private void onPropertyChanged(object sender, string propertyName)
			{
			if (PropertyChanged != null)
				{
				PropertyChanged(sender, new PropertyChangedEventArgs(propertyName));
				}
			}
		#endregion notification related
		}
	}
