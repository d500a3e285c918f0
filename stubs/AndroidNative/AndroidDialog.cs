// Android Native plugin stand-in (AndroidDialog): a yes/no dialog that answers on the next step with a chosen result.
using System;
using System.Collections.Generic;
using StandIns;

public enum AndroidDialogResult
{
	YES,
	NO
}

public class AndroidDialog
{
	// What every dialog answers; a test or the host may choose. By default the negative one.
	public static AndroidDialogResult Answer = AndroidDialogResult.NO;
	// Titles of the dialogs shown, in order.
	public static readonly List<string> Shown = new List<string>();

	public event Action<AndroidDialogResult> ActionComplete = delegate { };

	public static AndroidDialog Create(string title, string message, string yes, string no)
	{
		AndroidDialog dialog = new AndroidDialog();
		Shown.Add(title);
		AndroidDialogResult answer = Answer;
		StandInQueue.NextFrame(() => dialog.ActionComplete(answer));
		return dialog;
	}
}
