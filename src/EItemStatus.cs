/// <summary>
/// State of one item in GameManager's item list: NotThere is not in the list, Stocked is chosen,
/// Ready is asked for, Used is spent.
/// </summary>
public enum EItemStatus{
	NotThere,
	Stocked,
	Ready,
	Used,
};
