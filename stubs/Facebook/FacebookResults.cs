// Facebook SDK stand-in (Facebook.Unity result types): the login, Graph and app request results the callers read.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public enum HttpMethod
	{
		GET,
		POST
	}

	/// <summary>
	/// The SDK's IResult also has ResultDictionary and ErrorDictionary, which this stub leaves out,
	/// so only the error text, raw text and cancel flag exist.
	/// </summary>
	public interface IResult
	{
		string Error { get; }
		string RawResult { get; }
		bool Cancelled { get; }
	}

	public interface ILoginResult : IResult
	{
	}

	public interface IGraphResult : IResult
	{
		Texture2D Texture { get; }
	}

	public interface IAppRequestResult : IResult
	{
		IEnumerable<string> To { get; }
	}

	public class ResultBase : IResult
	{
		public string Error { get; set; }
		public string RawResult { get; set; }
		public bool Cancelled { get; set; }
	}

	public class LoginResult : ResultBase, ILoginResult
	{
		public AccessToken AccessToken { get; set; }
	}

	public class GraphResult : ResultBase, IGraphResult
	{
		public Texture2D Texture { get; set; }
	}

	public class AppRequestResult : ResultBase, IAppRequestResult
	{
		public string RequestID { get; set; }
		public IEnumerable<string> To { get; set; }
	}

	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; internal set; }

		public string TokenString { get; private set; }
		public string UserId { get; private set; }
		public IEnumerable<string> Permissions { get; private set; }

		public AccessToken(string tokenString, string userId, IEnumerable<string> permissions)
		{
			TokenString = tokenString;
			UserId = userId;
			Permissions = permissions;
		}
	}

	public static class Utilities
	{
		public static string ToCommaSeparateList(IEnumerable<string> list)
		{
			if (list == null)
			{
				return string.Empty;
			}
			return string.Join(",", list);
		}
	}
}
