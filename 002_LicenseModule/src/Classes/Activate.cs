using System;
using System.IO;
using System.Runtime.CompilerServices;
using LicenseServer;
using Newtonsoft.Json.Linq;

namespace LicenseModule.Classes
{
	/// <summary>
	/// Activation of the program: the activation code lives in a JSON file beside the program and
	/// every check goes to the licence server. A code is stored only when the server accepts it.
	/// </summary>
	public class Activate
	{
		#region Class Member Declarations

		private readonly LicenseServerClient m_ObjClient = new LicenseServerClient();

		/// <summary>The code the last read or check worked with.</summary>
		private string m_strActivationCode = "";

		#endregion

		/// <summary>Path of the JSON file that holds the activation code.</summary>
		public static string ActivationFilePath
		{
			get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Activation.json"); }
		}

		/// <summary>The server's message on the last request.</summary>
		public string Message { get; private set; } = "";

		/// <summary>The stored activation code, or "" when none is stored or the file cannot be read.</summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string ReadJsonFile()
		{
			try
			{
				m_strActivationCode = File.Exists(ActivationFilePath) ? (string)JObject.Parse(File.ReadAllText(ActivationFilePath))["ActivationCode"] ?? "" : "";
			}
			catch (Exception)
			{
				m_strActivationCode = "";
			}
			return m_strActivationCode;
		}

		/// <summary>Asks the server whether p_strActivationCode is valid; stores it when the server accepts it.</summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool CheckActivationKey(string p_strActivationCode)
		{
			m_strActivationCode = p_strActivationCode ?? "";
			LicenseServerReply f_Reply = m_ObjClient.CheckActivationKey(m_strActivationCode);
			Message = f_Reply.Message;
			if (f_Reply.Accepted) WriteJsonFile(m_strActivationCode, "Activated");
			return f_Reply.Accepted;
		}

		/// <summary>True when the server reports quota left for the current code.</summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool CheckQouta()
		{
			LicenseServerReply f_Reply = m_ObjClient.CheckQuota(m_strActivationCode);
			Message = f_Reply.Message;
			return f_Reply.Accepted && f_Reply.Remaining > 0;
		}

		/// <summary>Asks the server to activate the current code for p_strUserName.</summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public LicenseValidity ActivateUser(string p_strUserName)
		{
			LicenseServerReply f_Reply = m_ObjClient.ActivateUser(m_strActivationCode, p_strUserName);
			Message = f_Reply.Message;
			return new LicenseValidity
			{
				ActivationID = f_Reply.ActivationId,
				ActivationStatus = f_Reply.Accepted,
				Quota = f_Reply.Quota,
				Consumed = f_Reply.Consumed,
				Remaining = f_Reply.Remaining,
				Message = f_Reply.Message
			};
		}

		/// <summary>Reports p_strStatus for the current code to the server; stores it when the server accepts it.</summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool ChangeActivationStatus(string p_strStatus)
		{
			LicenseServerReply f_Reply = m_ObjClient.ChangeActivationStatus(m_strActivationCode, p_strStatus);
			Message = f_Reply.Message;
			if (f_Reply.Accepted) WriteJsonFile(m_strActivationCode, p_strStatus);
			return f_Reply.Accepted;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void WriteJsonFile(string p_strActivationCode, string p_strStatus)
		{
			JObject f_Json = new JObject { ["ActivationCode"] = p_strActivationCode, ["ActivationStatus"] = p_strStatus };
			File.WriteAllText(ActivationFilePath, f_Json.ToString());
		}
	}
}
