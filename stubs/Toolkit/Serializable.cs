// Stands in for Serializable of the maker's Toolkit library, which can't be had; written from Config's calls.
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace Toolkit {
	/// <summary>
	/// Keeps an object as XML in a file beside the program, named by the program and the extension.
	/// </summary>
	public class Serializable {
		public void Serialize(string extension) {
			using (StreamWriter writer = new StreamWriter(GetPath(extension)))
				new XmlSerializer(GetType()).Serialize(writer, this);
		}

		public static T Deserialize<T>(string extension) {
			using (StreamReader reader = new StreamReader(GetPath(extension)))
				return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
		}

		private static string GetPath(string extension) {
			return Path.ChangeExtension(Application.ExecutablePath, extension);
		}
	}
}
