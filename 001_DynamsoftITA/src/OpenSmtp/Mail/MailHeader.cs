namespace OpenSmtp.Mail
{
	/// <summary>
	/// A MailHeader contains a header name and a header body. 
	/// <p>The structure of a MailHeader is:</p>
	/// <p>Name: Body</p>
	/// </summary>
	public class MailHeader
	{
		/// <summary>
		/// Internal fields so other classes in the assembly can read and set them directly.
		/// </summary>
		internal string name;
		internal string body;     

		/// <summary>
		/// This constructor will take as its arguments a string for the header name and a string 
		/// for the body, and then create a basic MailHeader.
		/// </summary>
		public MailHeader (string headerName, string headerBody)
		{
			name=headerName;
			body=headerBody;
		}

		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				name = value;
			}
		}


		public string Body
		{
			get
			{
				return body;
			}
			set
			{
				body = value;
			}
		}
	}
}
