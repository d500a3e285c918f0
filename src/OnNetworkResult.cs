/// <summary>
/// Receives the reply of a request sent by NetworkHandlerEx.
/// </summary>
public delegate void OnNetworkResult(NetworkResult _result);
