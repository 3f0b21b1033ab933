/*
 * Writes an XML-serializable T to a file and reads it back, with a main and an alternate
 * extension.
 */
using System.Xml.Serialization;

namespace Shared
{
	//
	//  Generic Hostory Container Serialization Strategy
	//
	public interface IFileSerializationStrategy<T>
		where T : IXmlSerializable
	{
		void Serialize(T serializable, string filePath);

		T Deserialize(string filePath);

		string FileExtension { get; set; }
        
        string AltFileExtension { get; set; }
    }
}
