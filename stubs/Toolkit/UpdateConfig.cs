// A plain stand-in for the updater settings of the maker's Toolkit library; there is no update server here.
namespace Toolkit.Updater.Data {
	public class UpdateConfig {
		public UpdateConfig Clone() {
			return (UpdateConfig)MemberwiseClone();
		}
	}
}
