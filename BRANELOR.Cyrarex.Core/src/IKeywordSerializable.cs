using System.IO;


using BRANELOR.Cyrarex.Util;

namespace BRANELOR.Cyrarex.Core
{
	/// <summary>
	/// Implementations cache their output: a writer that is not flagged dirty gets the previously
	/// generated canonical lines, so a change must mark the item dirty to be written.
	/// </summary>
	public interface IKeywordSerializable
	{

		/// <summary>
		/// generates the pre-formatted XML canonical lines. If this item isn't flagged as dirty, it just returns the current pre-generated canonical lines
		/// </summary>
		/// <param name="XMLStorageStream"></param>
		void SerializeToXML(StreamWriter XMLStorageStream);

		/// <summary>
		/// generates the pre-formatted canonical lines. If this item isn't flagged as dirty, it just returns the current pre-generated canonical lines
		/// </summary>
		/// <param name="TXTStorageStream"></param>
		void SerializeToText(StreamWriter TXTStorageStream, bool includeExternalContent, ref bool isNewStream);
	}
}
