// Stands in for the mail types of the maker's Toolkit library, which can't be had; written from Account's fields.
namespace Toolkit.Net {
	public enum Protocol {
		POP3,
		IMAP
	}

	public class MailReceiver {
		public enum SSL {
			None,
			SSL
		}
	}
}

namespace Toolkit.Net.Mail.POP3 {
	public enum APOP {
		Auto,
		Enable,
		Disable
	}
}
