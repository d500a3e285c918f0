using UnityEngine;

/// <summary>
/// Button that calls the method named functionName on its receiver when clicked.
/// </summary>
public class FunctionCallButton : MonoBehaviour
{
	public string functionName;

	private GameObject receiver;

	public void setReceiver(GameObject _receiver)
	{
		receiver = _receiver;
	}

	void OnClick()
	{
		if (receiver != null && !string.IsNullOrEmpty(functionName))
		{
			receiver.SendMessage(functionName);
		}
	}
}
