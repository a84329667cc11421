/*
 * Writes a GAFcontainer to a file as bar-delimited text or as XML. Each writer returns true on
 * success, or false when any exception is caught, so callers get no error detail.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Grassland.Business.MY.GST.Domains;

namespace Grassland.Business.MY.GST.Controllers
{
	public class GAFSerializer
	{
		public bool WriteBarDelimitedFile(GAFcontainer gafContainer, string FilePath)
		{
			try
			{
				// Opened in overwrite mode, so writing to an existing path replaces its old
				// content.
				using (StreamWriter writer = new StreamWriter(FilePath,false))
				{
					// Record order is fixed: company, purchase, supply, ledger, then footer lines,
					// one ToGAFString line per record. A null list throws, so the method returns
					// false.
					gafContainer.Companies.ForEach(x => writer.WriteLine(x.ToGAFString()));
					gafContainer.Purchases.ForEach(x => writer.WriteLine(x.ToGAFString()));
					gafContainer.Supplies.ForEach(x => writer.WriteLine(x.ToGAFString()));  
					gafContainer.Ledger.ForEach(x => writer.WriteLine(x.ToGAFString()));
					gafContainer.Footer.ForEach(x => writer.WriteLine(x.ToGAFString()));
				}
				return true;
			}
			catch(Exception)
			{
				return false;
			}

		}

		public bool WriteXMLFile(GAFcontainer gafContainer,string filePath)
		{
			try
			{
				// The XML layout comes from the serialization attributes on GAFcontainer and its
				// record types.
				XmlSerializer serializer = new XmlSerializer(typeof(GAFcontainer));
				// Like the bar-delimited writer, this overwrites an existing file.
				using (TextWriter writer = new StreamWriter(filePath))
				{
					serializer.Serialize(writer, gafContainer);
				}
				return true;
			}
			catch(Exception)
			{
				return false;
			}
		}
	}
}
