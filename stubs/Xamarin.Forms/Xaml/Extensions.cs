// Stand-in for Xamarin.Forms.Xaml (not served here): the runtime XAML loader that the generated
// InitializeComponent() (stubs/Xamarin.Forms/Xamarin.Forms.targets) calls to build a page's tree onto the page.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Xamarin.Forms.Xaml
{
	public static class Extensions
	{
		// Reads the XAML embedded for callingType ("<x:Class>.xaml", or a resource named after the class) and builds it onto view.
		public static TXaml LoadFromXaml<TXaml>(this TXaml view, Type callingType)
		{
			Assembly assembly = callingType.Assembly;
			string name = callingType.FullName + ".xaml";
			if (assembly.GetManifestResourceInfo(name) == null)
				name = assembly.GetManifestResourceNames().FirstOrDefault(n => n == callingType.Name + ".xaml" || n.EndsWith("." + callingType.Name + ".xaml"))
					?? throw new XamlParseException("No embedded XAML for " + callingType.FullName);
			XDocument doc;
			using (Stream stream = assembly.GetManifestResourceStream(name))
				doc = XDocument.Load(stream, LoadOptions.SetLineInfo);
			new XamlLoader(view, name).LoadRoot(doc.Root);
			return view;
		}
	}

	public class XamlParseException : Exception
	{
		public XamlParseException(string message, Exception innerException = null) : base(message, innerException)
		{
		}
	}
}
