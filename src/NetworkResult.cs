using System.Collections.Generic;
using Facebook.MiniJSON;

/// <summary>
/// A server reply. The reply text is a JSON envelope: "code" (text, "OK" on success), "success"
/// (bool), "data" (the endpoint's fields, an object) and, on some replies, "value". When no reply
/// came, NetworkHandlerEx builds one with only _code and _success ("500": empty reply, "999": no
/// network). A reply that is not a JSON object counts as failed with the code "500".
/// </summary>
public class NetworkResult
{
	public string _code;
	public bool _success;
	public Dictionary<string, object> _data;
	public object _value;
	public string _response;
	
	public NetworkResult() {
	}
	
	public NetworkResult(string _reply) {
		_response = _reply;
		
		Dictionary<string, object> envelope = Json.Deserialize(_reply) as Dictionary<string, object>;
		if(envelope == null) {
			CGLog.Warning("NetworkResult: reply is not a JSON object");
			_code = "500";
			_success = false;
			return;
		}
		
		if(envelope.ContainsKey("code") && envelope["code"] != null) {
			_code = envelope["code"].ToString();
		}
		if(envelope.ContainsKey("success") && envelope["success"] is bool) {
			_success = (bool)envelope["success"];
		}
		if(envelope.ContainsKey("data")) {
			_data = envelope["data"] as Dictionary<string, object>;
		}
		if(envelope.ContainsKey("value")) {
			_value = envelope["value"];
		}
	}
	
	public string code {
		get { return _code; }
	}
	
	public bool success {
		get { return _success; }
	}
	
	public Dictionary<string, object> data {
		get { return _data; }
	}
	
	public object value {
		get { return _value; }
	}
	
	public string response {
		get { return _response; }
	}
}
