/// <summary>
/// Look of the event button: Normal while the event is open, Wait until its next chapter.
/// </summary>
public enum eEventButtonState {
	Normal,
	Wait,
}
