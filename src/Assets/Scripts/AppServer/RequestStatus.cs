/*
 * Holds the outcome of a server request: an HTTP status code, a PCubed error and a description. A
 * status can be built directly, copied, or read from a server error object. SetStatusFromHeader
 * later folds in the HTTP status line and turns a success into UnknownError for codes of 400 and
 * above.
 */
using System.Collections;
using System.Collections.Generic;
using MelriLor.PCubed;

namespace AppServer
{
	public class RequestStatus
	{
		public int HttpStatusCode;
		public Error Error;
		public string Description;

		static readonly char[] s_headerSplit = new char[]{' '};

		public RequestStatus(RequestStatus status)
		{
			this.Error = status.Error;
			this.HttpStatusCode = status.HttpStatusCode;
			this.Description = status.Description;
		}

		/// <summary>
		/// HttpStatusCode stays 0 until SetStatusFromHeader sets it.
		/// </summary>
		public RequestStatus(Error error, string description)
		{
			this.Error = error;
			this.Description = description;
		}

		public RequestStatus(string description)
			: this(Error.UnknownError, description)
		{
		}

		public RequestStatus(IDictionary<string, object> dict)
		{
			int code;
			// A code that is not defined in the Error enum maps to UnknownError rather than an
			// unnamed value.
			if (Helpers.TryGetTypedValue<int>(dict, "code", 1000, out code))
			{
				if (System.Enum.IsDefined(typeof(Error), code))
				{
					this.Error = (Error)code;
				}
				else
				{
					this.Error = Error.UnknownError;
				}
			}
			Helpers.TryGetTypedValue<string>(dict, "message", out this.Description);
		}

		public void SetStatusFromHeader(string header)
		{
			string[] headerSplit = header.Split(s_headerSplit);
			if(headerSplit.Length > 1)
			{
				// A failed parse leaves HttpStatusCode at 0, which keeps Error unchanged.
				int.TryParse(headerSplit[1], out this.HttpStatusCode);
				if(this.HttpStatusCode >= 400 && this.Error == Error.None)
				{
					this.Error = Error.UnknownError;
				}
			}
		}

		public override string ToString()
		{
			return string.Format("[RequestStatus: HttpStatusCode={0}, ServerErrorCode={1} {2}, Description={3}]", 
				this.HttpStatusCode, (int)this.Error, this.Error, this.Description);
		}
	}
}
